/*
 * Tests ActivityLogWindowViewModel against files written under TestData.AppData. WriteLogs writes
 * a profile that names the user, replaces the LOGXML folder with record files, and writes one
 * session log for each record, which that record points to. The view model is then constructed and
 * is expected to have listed the records already. The tests check filtering by user and period,
 * newest-first order, summary and details taken from the selected entry's log, truncation of large
 * logs, sorting, deletion of records and archiving. Because every test rebuilds the LOGXML folder,
 * records never carry over between tests, while session logs are only overwritten by name.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using BriveDorModels.ActivityLog;
using LanvaRen.ViewModels.ActivityLog;
using LanvaRen.ViewModels.Utility;

namespace LanvaRen.Tests
{
    /// <summary>
    /// ActivityLogWindowViewModel on LOGXML record files and session logs in the test data folder.
    /// </summary>
    public class ActivityLogTests
    {
        /// <summary>
        /// Records whose username differs from this value are expected to be left out of the list.
        /// </summary>
        private const string User = "loguser";
        private static readonly string LogXml = TestData.AppData + "IBCOMMON\\" + User + "\\Session\\LOGXML\\";

        /// <summary>
        /// Writes the profile (UserName), an empty LOGXML folder and a session log per record (Log,
        /// else a short log with a summary). Operation "C" goes to second.xml, the rest to first.xml.
        /// </summary>
        private static void WriteLogs(params (string Op, double DaysAgo, string User, int OpType, int Files, string Log)[] records)
        {
            // The whole folder is deleted first, so record files from an earlier test cannot add
            // entries.
            if (Directory.Exists(LogXml))
            {
                Directory.Delete(LogXml, true);
            }
            Directory.CreateDirectory(LogXml);
            File.WriteAllText(TestData.AppData + "IBCOMMON\\BriveDor.ini", "[BriveDor]\r\nUserName=" + User + "\r\n");
            // The current time is read once, so records with equal DaysAgo get exactly the same
            // timestamp text; the delete test relies on this.
            DateTime now = DateTime.Now;
            // Operation C goes to its own file, which lets tests cover reading two record files
            // and removing a file once it is emptied.
            foreach (var group in records.GroupBy(r => r.Op == "C" ? "second.xml" : "first.xml"))
            {
                StringBuilder xml = new StringBuilder("<records>");
                foreach (var r in group)
                {
                    string when = now.AddDays(-r.DaysAgo).ToString("MM-dd-yyyy H:mm:ss", CultureInfo.InvariantCulture);
                    // A record without a Log gets a short log whose summary line is "Files: N",
                    // and that line is what Summary is expected to show.
                    File.WriteAllText(LogPath(r.Op), r.Log ?? "Backup of Set\n[DETAILS:]\nfile\n[SUMMARY:]\nFiles: " + r.Files + "\n");
                    // Values are concatenated without XML escaping, so test values must not
                    // contain markup characters.
                    xml.Append("<record><DateTime>" + when + "</DateTime><optype>" + r.OpType + "</optype><logfile>" + LogPath(r.Op)
                        + "</logfile><operation>" + r.Op + "</operation><backupset>Set</backupset><duration>00:00:10</duration><status>Success</status><files>"
                        + r.Files + "</files><username>" + r.User + "</username></record>");
                }
                File.WriteAllText(Path.Combine(LogXml, group.Key), xml.Append("</records>").ToString());
            }
        }

        /// <summary>
        /// Each operation name maps to one log file, so operation names must be unique within a
        /// test or their logs overwrite each other.
        /// </summary>
        private static string LogPath(string op)
        {
            return TestData.AppData + "actlog-" + op + ".log";
        }

        private static string[] Ops(ActivityLogWindowViewModel vm)
        {
            return vm.LogItems.Select(i => i.Operation).ToArray();
        }

        [Fact]
        public void ListsTheCurrentUsersEntriesOfThePeriodNewestFirst()
        {
            // Under the default period the records from 1 and 3 days ago are listed newest first.
            // C is excluded because it belongs to another user, and D because it is 10 days old.
            // Summary comes from A, the newest entry. Period 1 is expected to reach back far
            // enough to include D.
            WriteLogs(("B", 3, User, 1, 1, null), ("A", 1, User, 1, 1, null), ("C", 2, "other", 1, 1, null), ("D", 10, User, 1, 1, null));

            var vm = new ActivityLogWindowViewModel();
            Assert.Equal(new[] { "A", "B" }, Ops(vm));
            Assert.Equal("Files: 1", vm.Summary);

            vm.SelectedLogPeriod = 1;
            Assert.Equal(new[] { "A", "B", "D" }, Ops(vm));
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, false)]
        [InlineData(true, true)]
        public void SelectingAnEntryFillsSummaryAndDetailsFromItsLog(bool hasSummary, bool cutoff)
        {
            string cutoffText = GarviNix.Localization.LocalizationResourceManager.GetLocalizedMessage("MSG_CUTOFFTIME_LOG");
            // There are three cases: a summary, no summary, and a summary carrying the localized
            // cutoff text, which must switch on DisplayEditCutoffTime.
            string summary = hasSummary ? "Files: 2" + (cutoff ? " " + cutoffText : string.Empty) : string.Empty;
            string log = "Backup of Set\n[DETAILS:]\nC:\\a.txt\nC:\\b.txt\n" + (hasSummary ? "[SUMMARY:]\n" + summary + "\n" : string.Empty);
            WriteLogs(("A", 1, User, 1, 1, null), ("T", 2, User, 1, 2, log));
            var vm = new ActivityLogWindowViewModel();

            // A, the newer entry, is shown by default, so selecting T is a real change that must
            // reload the summary and details from T's log.
            vm.SelectedLogItem = vm.LogItems.Single(i => i.Operation == "T");

            Assert.Equal(summary, vm.Summary);
            // The lines between the markers are expected to be joined with Environment.NewLine,
            // with no trailing newline.
            Assert.Equal("C:\\a.txt" + Environment.NewLine + "C:\\b.txt", vm.Details);
            Assert.Equal(hasSummary, vm.DisplaySummary);
            // Without a summary section, the details view is expected to be the one selected.
            Assert.Equal(!hasSummary, vm.IsDetailsSelected);
            Assert.Equal(cutoff, vm.DisplayEditCutoffTime);
            Assert.False(vm.ShouldDisplayEntireLogs);
        }

        [Fact]
        public void ARowValueThatCannotBeReadAsItsTypeGivesTheDefault()
        {
            var table = new DataTable();
            table.Columns.Add("DateTime", typeof(string));
            DataRow row = table.Rows.Add("not a date");

            // A string that cannot be read as a DateTime must give the default value instead of
            // throwing.
            Assert.Equal(default(DateTime), row.ValueOrDefault<DateTime>("DateTime"));
        }

        [Fact]
        public void ALargeLogShowsItsFirstPartAndOffersTheEntireLog()
        {
            // Each line is 25 characters including its newline, so the 30000 lines make 750000
            // characters, far above the limit checked below.
            string files = string.Concat(Enumerable.Range(0, 30000).Select(i => "C:\\folder\\file" + i.ToString("D6") + ".txt\n"));
            WriteLogs(("A", 1, User, 1, 30000, "Backup of Set\n[DETAILS:]\n" + files + "[SUMMARY:]\nFiles: 30000\n"));

            var vm = new ActivityLogWindowViewModel();

            Assert.Equal("Files: 30000", vm.Summary);
            Assert.True(vm.ShouldDisplayEntireLogs);
            // For a large log the text is expected to begin with the log's first line and a
            // [FILES] line, rather than with parsed details.
            Assert.StartsWith("Backup of Set\n[FILES]\nC:\\folder\\file000000.txt", vm.Details);
            // The cut must fall between 100000 and 102400 characters, plus one newline, and must
            // end on a whole line.
            Assert.InRange(vm.Details.Length, 100000, 102400 + Environment.NewLine.Length);
            Assert.EndsWith(".txt" + Environment.NewLine, vm.Details);
        }

        [Theory]
        [InlineData("Ascending", "DateTime", new[] { "C", "B", "A" })]
        [InlineData("Descending", "Files", new[] { "B", "A", "C" })]
        public void SortsByTheChosenColumnAndARefreshKeepsThatSort(string direction, string column, string[] expected)
        {
            WriteLogs(("A", 1, User, 1, 5, null), ("B", 2, User, 1, 9, null), ("C", 3, User, 1, 1, null));
            var vm = new ActivityLogWindowViewModel();

            vm.SortLogItems(direction, column);
            Assert.Equal(expected, Ops(vm));

            // SortLogItems alone does not set these properties; the refresh must reapply the sort
            // from them.
            vm.SelectedSortDirection = direction;
            vm.SelectedSortMemberPath = column;
            vm.ActivityLogRefreshCommand.Execute(null);
            Assert.Equal(expected, Ops(vm));
        }

        [Fact]
        public void DeleteFromXMLFileRemovesTheMatchingRecordAndAnEmptyRecordFile()
        {
            // A and B share date and time and differ in their operation type only.
            WriteLogs(("B", 1, User, 2, 1, null), ("A", 1, User, 1, 1, null), ("C", 2, User, 1, 1, null));
            // Because A and B share a timestamp, deleting A must match on more than the date, and
            // must leave B and its log in place.
            var vm = new ActivityLogWindowViewModel();
            ActivityLogWindowDetails a = vm.LogItems.Single(i => i.Operation == "A");
            ActivityLogWindowDetails c = vm.LogItems.Single(i => i.Operation == "C");

            Assert.True(vm.DeleteFromXMLFile(LogXml, a));
            Assert.True(vm.DeleteFromXMLFile(LogXml, c));

            Assert.False(File.Exists(LogPath("A")));
            Assert.True(File.Exists(LogPath("B")));
            // C was the only record in second.xml, so deleting it must also remove that file.
            Assert.False(File.Exists(Path.Combine(LogXml, "second.xml")));
            vm.ActivityLogRefreshCommand.Execute(null);
            Assert.Equal(new[] { "B" }, Ops(vm));
        }

        [Fact]
        public void ArchiveCopiesTheCheckedEntriesLogs()
        {
            WriteLogs(("A", 1, User, 1, 1, null), ("B", 2, User, 1, 1, null));
            string folder = TestData.AppData + "Archive";
            Directory.CreateDirectory(folder);
            string copyA = folder + "\\" + Path.GetFileName(LogPath("A"));
            string copyB = folder + "\\" + Path.GetFileName(LogPath("B"));
            // Stale copies from an earlier run are removed first; File.Delete does not throw when
            // a file is missing.
            File.Delete(copyA);
            File.Delete(copyB);
            var vm = new ActivityLogWindowViewModel();
            vm.LogItems.Single(i => i.Operation == "B").IsSelected = true;

            vm.Archive(folder);

            // The copy may finish after Archive returns, so the test polls for up to 100 × 50 ms
            // before it compares contents.
            for (int i = 0; i < 100 && !File.Exists(copyB); i++)
            {
                Thread.Sleep(50);
            }
            Assert.Equal(File.ReadAllText(LogPath("B")), File.ReadAllText(copyB));
            Assert.False(File.Exists(copyA));
        }
    }
}
