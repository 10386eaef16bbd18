using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using LanvaRen.ViewModels.FolderSelection;
using LanvaRen.ViewModels.Utility;

namespace LanvaRen.Tests
{
    /// <summary>
    /// The folder tree's rules on real folders: check states, the selected and unselected lists,
    /// the new-folder name rules and the removal of a saved network path.
    /// </summary>
    public class FolderTreeTests
    {
        private DirectoryNodeViewModel root, a, a1, a2, b;

        /// <summary>
        /// Makes base/A/A1, base/A/A2 and base/B and builds their nodes under a "This PC" root the
        /// way the tree builds listed folders: the child constructor, then AddChildNode.
        /// </summary>
        private void BuildTree()
        {
            string baseDir = TestData.AppData + "tree-" + Guid.NewGuid().ToString("N") + "/";
            foreach (string dir in new[] { "A/A1", "A/A2", "B" })
            {
                Directory.CreateDirectory(baseDir + dir);
            }
            root = new DirectoryNodeViewModel(true, true, false);
            a = AddFolder(root, baseDir + "A/");
            a1 = AddFolder(a, a.FullPath + "A1/");
            a2 = AddFolder(a, a.FullPath + "A2/");
            b = AddFolder(root, baseDir + "B/");
        }

        private static DirectoryNodeViewModel AddFolder(DirectoryNodeViewModel parent, string path)
        {
            Assert.True(Directory.Exists(path));
            var node = new DirectoryNodeViewModel(Path.GetFileName(path.TrimEnd('/')), path, DirectoryNodeType.Folder, parent);
            parent.AddChildNode(node);
            return node;
        }

        private Task<IList<string>> Selected() => root.GetAllSelectedItems();

        [Fact]
        public async Task CheckingAFolderChecksItsChildrenAndHandsBackOnlyThatFolder()
        {
            BuildTree();

            a.IsChecked = true;

            Assert.True(a1.IsChecked && a2.IsChecked);
            Assert.Equal(CheckedState.Checked, a2.NodeCheckedState);
            Assert.Equal(CheckedState.Indeterminate, root.NodeCheckedState);
            Assert.Equal(new[] { a.FullPath }, await Selected());
            Assert.Equal(new[] { b.FullPath }, root.GetAllUnSelectedItems());

            // A folder listed later under a checked folder starts checked.
            Directory.CreateDirectory(a.FullPath + "A3");
            var a3 = AddFolder(a, a.FullPath + "A3/");
            Assert.Equal(CheckedState.Checked, a3.NodeCheckedState);
            Assert.Equal(new[] { a.FullPath }, await Selected());
        }

        [Fact]
        public async Task ParentFollowsItsChildrenThroughCheckedIndeterminateAndUnchecked()
        {
            BuildTree();

            a1.IsChecked = true;
            Assert.Equal(CheckedState.Indeterminate, a.NodeCheckedState);
            Assert.Equal(CheckedState.Indeterminate, root.NodeCheckedState);
            Assert.Equal(new[] { a1.FullPath }, await Selected());
            Assert.Equal(new[] { a2.FullPath, b.FullPath }, root.GetAllUnSelectedItems());

            a2.IsChecked = true;
            b.IsChecked = true;
            Assert.Equal(CheckedState.Checked, a.NodeCheckedState);
            Assert.Equal(CheckedState.Checked, root.NodeCheckedState);
            Assert.Equal(new[] { a.FullPath, b.FullPath }, await Selected());
            Assert.Empty(root.GetAllUnSelectedItems());

            a1.IsChecked = false;
            Assert.Equal(CheckedState.Indeterminate, a.NodeCheckedState);
            Assert.Equal(CheckedState.Indeterminate, root.NodeCheckedState);
            Assert.Equal(new[] { a2.FullPath, b.FullPath }, await Selected());

            // Unchecking a partly checked folder clears it and its children.
            a.IsChecked = false;
            Assert.Equal(CheckedState.UnChecked, a2.NodeCheckedState);
            Assert.Equal(new[] { b.FullPath }, await Selected());

            b.IsChecked = false;
            Assert.Equal(CheckedState.UnChecked, root.NodeCheckedState);
            Assert.Empty(await Selected());
        }

        /// <summary>
        /// The saved selection follows the check boxes: an uncheck drops that path and what lies
        /// under it, not a sibling whose name only starts the same, and never adds a path.
        /// </summary>
        [Fact]
        public void UncheckingDropsOnlyThatPathFromTheSavedSelection()
        {
            BuildTree();
            var files = new[] { "x.txt", "x.txt.bak", "y.txt" }.Select(name =>
            {
                File.WriteAllText(b.FullPath + name, name);
                var node = new DirectoryNodeViewModel(name, b.FullPath + name, DirectoryNodeType.File, b);
                b.AddChildNode(node);
                return node;
            }).ToArray();
            DirectoryNodeViewModel.SelectedList = new List<string>();

            files[0].IsChecked = true;
            files[1].IsChecked = true;
            files[0].IsChecked = false;
            Assert.Equal(new[] { files[1].FullPath }, DirectoryNodeViewModel.SelectedList);

            DirectoryNodeViewModel.SelectedList = new List<string>();
            files[1].IsChecked = false;
            Assert.Empty(DirectoryNodeViewModel.SelectedList);
        }

        /// <summary>
        /// A new folder's name may not hold a file-name character the system rejects, and the
        /// parent path plus the name must stay within 247 characters: a longer name is cut to the
        /// room left; the root, having no path, leaves no room.
        /// </summary>
        [Theory]
        [InlineData(false, "Reports", 0, null)]
        [InlineData(false, "Reports", 1, "MSG_FOLDER_PATH_LONG")]
        [InlineData(false, "a/b", null, "MSG_INVALID_FOLDER_NAME")]
        [InlineData(true, "Reports", null, "MSG_FOLDER_PATH_LONG")]
        public void FolderNameKeepsToTheNameRulesAndTheLengthBudget(bool onRoot, string name, int? overBudget, string errorKey)
        {
            BuildTree();
            DirectoryNodeViewModel node = onRoot ? root : a;
            int room = onRoot ? 0 : 247 - a.FullPath.Length;
            string typed = overBudget.HasValue ? name.PadRight(room + overBudget.Value, 'x') : name;

            node.FolderName = typed;

            Assert.Equal(typed.Substring(0, Math.Min(typed.Length, room)), node.FolderName);
            Assert.Equal(errorKey == null ? string.Empty : LocalizationUtility.GetLocalizedMessage(errorKey), node.FolderCreateErrorMsg);
        }

        /// <summary>
        /// Choosing a backup destination, with or without the network, a local folder is shown but
        /// not opened; a network share can be opened.
        /// </summary>
        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void BackupDestinationTreeOpensOnlyNetworkFolders(bool isShare, bool restricted)
        {
            string local = TestData.AppData + "dest-" + Guid.NewGuid().ToString("N") + "/";
            Directory.CreateDirectory(local);
            var destRoot = new DirectoryNodeViewModel(false, false, false, true, false, FolderSelectionType.NetworkComputer,
                false, null, FileSelectionType.BackupDestinationWithoutNetwork);

            var node = new DirectoryNodeViewModel("dest", isShare ? @"\\srv\share\" : local, DirectoryNodeType.Folder, destRoot);

            Assert.Equal(restricted, node.IsExpandRestricted);
            Assert.Equal(!restricted, node.IsExpandable);
        }

        [Fact]
        public void RemoveNetworkPathDropsTheShareFromBothSavedLists()
        {
            string common = TestData.AppData + "IBCOMMON\\";
            File.WriteAllText(common + "UncPath.txt", @"\\srv\data\;\\srv\other\;\\srv2\docs\", Encoding.Unicode);
            // The last entry was saved without a user name: it is kept, and so is the rest.
            File.WriteAllText(common + "UNCIMDet.txt", string.Join(Environment.NewLine,
                Item(@"\\srv\data"), Item(@"\\srv\other"), Item(@"\\srv2\docs").Replace(" username=\"user\"", "")), Encoding.Unicode);

            DirectoryHelper.RemoveNetworkPath(@"\\srv\data\");

            Assert.Equal(@"\\srv\other\;\\srv2\docs\", File.ReadAllText(common + "UncPath.txt"));
            string[] kept = File.ReadAllLines(common + "UNCIMDet.txt").Where(l => l.Length > 0).ToArray();
            Assert.Equal(new[] { Item(@"\\srv\other", "0"), Item(@"\\srv2\docs", "0").Replace("username=\"user\"", "username=\"\"") }, kept);
        }

        private static string Item(string unc, string currentUse = "1")
        {
            return "<item drive=\"\\\\\" unc=\"" + unc + "\" username=\"user\" password=\"secret\" currentuse=\"" + currentUse + "\"/>";
        }
    }
}
