// Stand-in for the GarviNix library: reads the activity log (record files and session log files).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using GarviNix.Utility;

namespace GarviNix.Log
{
    /// <summary>
    /// Record files (IBCOMMON\&lt;profile&gt;\Session\LOGXML\*, any file name) hold one record per
    /// operation:
    ///   &lt;records&gt;
    ///     &lt;record&gt;
    ///       &lt;DateTime&gt;03-21-2026 9:05:00&lt;/DateTime&gt;   (MM-dd-yyyy H:mm:ss)
    ///       &lt;optype&gt;1&lt;/optype&gt;                      (operation index, the list icon)
    ///       &lt;logfile&gt;full path of the session log&lt;/logfile&gt;
    ///       &lt;operation&gt;Backup&lt;/operation&gt; &lt;backupset&gt;Default&lt;/backupset&gt;
    ///       &lt;duration&gt;00:01:10&lt;/duration&gt; &lt;status&gt;Success&lt;/status&gt;
    ///       &lt;files&gt;12&lt;/files&gt; &lt;username&gt;account name&lt;/username&gt;
    ///     &lt;/record&gt;
    ///   &lt;/records&gt;
    /// Session log files are text. A line holding only "[NAME:]" starts a section that runs to the
    /// next such line:
    ///   header lines of the session
    ///   [DETAILS:]
    ///   one line per file or step
    ///   [SUMMARY:]
    ///   summary lines
    /// A CDP log (file name ending "00-00-00") holds the sessions of a day one after another; each
    /// later session starts with a "[HEADER:]" line.
    /// </summary>
    public class LogManager
    {
        private const string RecordDateFormat = "MM-dd-yyyy H:mm:ss";
        private static readonly Regex SectionMarker = new Regex(@"^\s*\[([^\[\]]+):\]\s*$");

        public static LogManager Instance { get; } = new LogManager();

        private LogManager()
        {
        }

        #region Records
        /// <summary>
        /// One row per record dated from fromDate on, taken from every file in logFolder. Columns:
        /// 0 LogFilePath, 1 Operation, 2 BackupSetName, 3 DateTime (DateTime), 4 Duration, 5 Status,
        /// 6 Files (int), 7 OperationIndex (int), 8 RecordFile, 9 LogFileName, 10 LogFileExists
        /// (bool), 11 IsCDP (bool), 12 DateText (as stored), 13 UserName.
        /// skipUnreadableFiles: a file that is not a record file is traced and skipped, else its
        /// error is thrown. newestFirst: rows newest first, else in file order. Records whose date
        /// does not parse are left out.
        /// </summary>
        public DataTable GetLogDetails(string logFolder, DateTime fromDate, bool skipUnreadableFiles, bool newestFirst)
        {
            DataTable table = new DataTable("Logs");
            table.Columns.Add("LogFilePath", typeof(string));
            table.Columns.Add("Operation", typeof(string));
            table.Columns.Add("BackupSetName", typeof(string));
            table.Columns.Add("DateTime", typeof(DateTime));
            table.Columns.Add("Duration", typeof(string));
            table.Columns.Add("Status", typeof(string));
            table.Columns.Add("Files", typeof(int));
            table.Columns.Add("OperationIndex", typeof(int));
            table.Columns.Add("RecordFile", typeof(string));
            table.Columns.Add("LogFileName", typeof(string));
            table.Columns.Add("LogFileExists", typeof(bool));
            table.Columns.Add("IsCDP", typeof(bool));
            table.Columns.Add("DateText", typeof(string));
            table.Columns.Add("UserName", typeof(string));

            List<object[]> rows = new List<object[]>();
            foreach (string recordFile in Directory.GetFiles(logFolder))
            {
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                try
                {
                    document.Load(recordFile);
                }
                catch (Exception ex)
                {
                    if (!skipUnreadableFiles)
                    {
                        throw;
                    }
                    new Util().Write_Trace("LogManager.GetLogDetails: skipped " + recordFile + ": " + ex.Message);
                    continue;
                }
                foreach (XmlNode record in document.SelectNodes("/records/record"))
                {
                    string dateText = Text(record, "DateTime");
                    if (!DateTime.TryParseExact(dateText, RecordDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date) || date < fromDate)
                    {
                        continue;
                    }
                    string logFile = Text(record, "logfile");
                    rows.Add(new object[]
                    {
                        logFile, Text(record, "operation"), Text(record, "backupset"), date, Text(record, "duration"), Text(record, "status"),
                        Number(record, "files"), Number(record, "optype"), recordFile, Path.GetFileName(logFile), File.Exists(logFile),
                        logFile.EndsWith("00-00-00"), dateText, Text(record, "username")
                    });
                }
            }
            foreach (object[] row in newestFirst ? rows.OrderByDescending(r => (DateTime)r[3]).ToList() : rows)
            {
                table.Rows.Add(row);
            }
            return table;
        }

        private static string Text(XmlNode record, string name)
        {
            return record[name]?.InnerText.Trim() ?? string.Empty;
        }

        private static int Number(XmlNode record, string name)
        {
            return int.TryParse(Text(record, name), out int value) ? value : 0;
        }
        #endregion

        #region Log file sections
        /// <summary>
        /// The text of the last [SUMMARY:] section; empty when there is none.
        /// </summary>
        public string GetLogSummarySection(string logFilePath)
        {
            return ReadSections(logFilePath).LastOrDefault(s => s.Name == "SUMMARY")?.Text ?? string.Empty;
        }

        /// <summary>
        /// The text of every [SUMMARY:] section of a CDP log, one session after another.
        /// </summary>
        public string GetCDPSummarySection(string logFilePath)
        {
            return string.Join(Environment.NewLine + Environment.NewLine, ReadSections(logFilePath).Where(s => s.Name == "SUMMARY").Select(s => s.Text.Trim()));
        }

        /// <summary>
        /// The text of the [DETAILS:] section(s).
        /// </summary>
        public string GetLogDetailsSection(string logFilePath)
        {
            return string.Join(Environment.NewLine, ReadSections(logFilePath).Where(s => s.Name == "DETAILS").Select(s => s.Text));
        }

        /// <summary>
        /// The log without its summaries: the header lines and every other section under its own
        /// "[NAME:]" line, in file order. maxLength above 0 keeps only the whole lines within that
        /// many characters.
        /// </summary>
        public string GetAllHeaderSections(string logFilePath, int maxLength = 0)
        {
            List<string> parts = new List<string>();
            foreach (LogSection section in ReadSections(logFilePath).Where(s => s.Name != "SUMMARY"))
            {
                parts.Add(section.Name == null ? section.Text : "[" + section.Name + ":]" + Environment.NewLine + section.Text);
            }
            string text = string.Join(Environment.NewLine, parts);
            if (maxLength > 0 && text.Length > maxLength)
            {
                text = text.Substring(0, maxLength);
                int lineEnd = text.LastIndexOf('\n');
                if (lineEnd > 0)
                {
                    text = text.Substring(0, lineEnd + 1);
                }
            }
            return text;
        }

        private static List<LogSection> ReadSections(string logFilePath)
        {
            List<LogSection> sections = new List<LogSection>();
            LogSection current = new LogSection(null);
            foreach (string line in File.ReadAllText(logFilePath).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None))
            {
                Match marker = SectionMarker.Match(line);
                if (marker.Success)
                {
                    sections.Add(current);
                    current = new LogSection(marker.Groups[1].Value.Trim().ToUpperInvariant());
                }
                else
                {
                    current.Lines.Add(line);
                }
            }
            sections.Add(current);
            return sections.Where(s => s.Name != null || s.Lines.Any(l => l.Trim().Length > 0)).ToList();
        }

        private class LogSection
        {
            public LogSection(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public List<string> Lines { get; } = new List<string>();

            public string Text
            {
                get { return string.Join(Environment.NewLine, Lines); }
            }
        }
        #endregion

        #region Files
        public void CopyLogFile(string sourcePath, string destinationPath)
        {
            File.Copy(sourcePath, destinationPath, true);
        }

        /// <summary>
        /// Deletes the session log of a removed record.
        /// </summary>
        public void DeleteSessionFile(string logFilePath)
        {
            SecureFile.Delete(logFilePath);
        }
        #endregion
    }
}
