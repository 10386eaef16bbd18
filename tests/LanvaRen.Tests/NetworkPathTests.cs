using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using LanvaRen.ViewModels.Folder_Selection;
using LanvaRen.ViewModels.FolderSelection;
using LanvaRen.ViewModels.Utility;

namespace LanvaRen.Tests
{
    /// <summary>
    /// Saved network credentials (UNCIMDet.txt, UncPath.txt) written and found again by the
    /// network dialogs' view models. VerifyNetworkPathWindowViewModel cannot be built on this
    /// runtime (its constructor reads System.Windows.Forms.Application.StartupPath), and
    /// MapDriveAuthWindowViewModel.AuthenticateCommandExecute takes a PasswordBox, so their
    /// validation rules get no test here.
    /// </summary>
    public class NetworkPathTests
    {
        private static readonly string Common = TestData.AppData + "IBCOMMON\\";

        public NetworkPathTests()
        {
            File.Delete(Common + "UNCIMDet.txt");
            File.Delete(Common + "UncPath.txt");
        }

        /// <summary>
        /// NetworkWindowViewModel keeps what SelectCommandExecute found in private fields only.
        /// </summary>
        private static (string user, string password) Select(string path)
        {
            var vm = new NetworkWindowViewModel();
            vm.SelectCommandExecute(path);
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            return ((string)typeof(NetworkWindowViewModel).GetField("usrNme", flags).GetValue(vm),
                    (string)typeof(NetworkWindowViewModel).GetField("paswrd", flags).GetValue(vm));
        }

        [Theory]
        [InlineData(@"\\srv\share\dir", @"\\srv\share", true)]  // share item, drive \\
        [InlineData(@"\\host", @"\\host\data", true)]           // server-only item, drive *
        [InlineData(@"\\srv\backup.img", @"\\srv\backup.img", false)] // image files are not saved
        public void SavedCredentialsAreFoundAgainForThePathsServer(string saved, string selected, bool found)
        {
            new NetworkWindowViewModel().SaveMapDetails(saved, @"dom\user", "p&ss'word", "Network");

            var (user, password) = Select(selected);

            Assert.Equal(found ? @"dom\user" : null, user);
            Assert.Equal(found ? "p&ss'word" : null, password);
        }

        [Theory]
        [InlineData(false, @"\\srv\share\")]
        [InlineData(true, "")]
        public void OnlyANewlyAddedPathJoinsTheTreesPathList(bool isOpen, string expectedList)
        {
            new NetworkWindowViewModel().SaveMapDetails(@"\\srv\share\dir", "user", "pw", "Network", isOpen);

            Assert.Equal(expectedList, File.ReadAllText(Common + "UncPath.txt"));
        }

        /// <summary>
        /// A user name with a double quote, and an earlier entry saved without a user name, must
        /// not stop a save or lose the entries already saved.
        /// </summary>
        [Fact]
        public void SavingAgainKeepsOtherEntriesIntactAndReplacesTheSameShare()
        {
            File.WriteAllText(Common + "UNCIMDet.txt", @"<item drive=""\\"" unc=""\\old\share"" password=""pw"" currentuse=""1""/>", Encoding.Unicode);
            var vm = new NetworkWindowViewModel();
            vm.SaveMapDetails(@"\\srv\a&b's", "x&\"y", "one", "Network");
            vm.SaveMapDetails(@"\\other\share", "u2", "two", "Network");
            vm.SaveMapDetails(@"\\other\share", "u3", "three", "Network");

            Assert.Equal(("x&\"y", "one"), Select(@"\\srv\a&b's"));
            Assert.Equal(("u3", "three"), Select(@"\\other\share"));
            string[] lines = File.ReadAllLines(Common + "UNCIMDet.txt");
            Assert.Equal(3, lines.Length);
            Assert.Contains(@"unc=""\\srv\a&amp;b&apos;s"" username=""x&amp;&quot;y""", lines[1]);
            Assert.Contains(@"unc=""\\old\share"" username=""""", lines[2]);
            Assert.Equal(@"\\srv\a&b's\;\\other\share\", File.ReadAllText(Common + "UncPath.txt"));
        }

        /// <summary>
        /// The network path window's own save (type IP), reached without its constructor, which
        /// needs Windows Forms: entries saved earlier are written back escaped once.
        /// </summary>
        [Fact]
        public void NetworkPathWindowSaveKeepsEarlierEntriesReadable()
        {
            var vm = (VerifyNetworkPathWindowViewModel)RuntimeHelpers.GetUninitializedObject(typeof(VerifyNetworkPathWindowViewModel));
            vm.IBCOMMON = "IBCOMMON";
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(VerifyNetworkPathWindowViewModel).GetField("objUtil", flags).SetValue(vm, new IDComponent.Utility.Util(TestData.AppData, ""));
            MethodInfo save = typeof(VerifyNetworkPathWindowViewModel).GetMethod("SaveMapDetails", flags);

            save.Invoke(vm, new object[] { @"\\srv\a&b", "x&\"y", "one", "IP" });
            save.Invoke(vm, new object[] { @"\\other\share", "u2", "two", "IP" });

            Assert.Equal(("x&\"y", "one"), Select(@"\\srv\a&b"));
            Assert.Equal(("u2", "two"), Select(@"\\other\share"));
        }

        [Theory]
        [InlineData(@"\\srv\share\dir", false, true)]  // found by the path
        [InlineData(@"\\srv\share", true, true)]       // the share's own login, not its server's newer System one
        [InlineData(@"\\srv\other", false, true)]      // found by the server alone
        [InlineData(@"\\elsewhere\share", false, false)]
        public void MapDriveLoginComesBackWithTheSavedUserAndPassword(string uncPath, bool serverSavedAfter, bool found)
        {
            new NetworkWindowViewModel().SaveMapDetails(@"\\srv\share", @"dom\user", "pw", "Network");
            if (serverSavedAfter)
            {
                new NetworkWindowViewModel().SaveMapDetails(@"\\srv", "System", "System", "Network");
            }
            var vm = new MapDriveAuthWindowViewModel("Z:", uncPath, false);
            string password = null;
            vm.UpdatePassword += p => password = p;

            vm.DiskImageMapDetails_Load();

            Assert.Equal(found ? @"dom\user" : null, vm.Username);
            Assert.Equal(found ? "pw" : null, password);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async System.Threading.Tasks.Task CheckDirectoryExistsAnswersForAFolder(bool exists)
        {
            string folder = TestData.AppData + (exists ? "" : "missing-" + Guid.NewGuid().ToString("N"));

            var result = await CheckMapDrive.CheckDirectoryExistsAsync(folder, 5000);

            Assert.Equal((exists, false), result);
        }
    }
}
