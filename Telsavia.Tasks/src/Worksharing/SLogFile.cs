using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace Telsavia.Tasks.Worksharing
{
    /// <summary>
    /// One entry of a model's worksharing log: an operation's start (">") or end ("&lt;") in a
    /// session, with the session's user.
    /// </summary>
    public class SLogRecord
    {
        public string Session { get; set; }
        public DateTime Time { get; set; }
        public string Direction { get; set; }
        public string Operation { get; set; }
        public string User { get; set; }

        public override string ToString()
        {
            return Session + " " + Time.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + Direction + Operation + " " + User;
        }
    }

    /// <summary>
    /// A model's worksharing log, "&lt;model&gt;_backup\&lt;model&gt;.slog" beside a central model.
    /// Records are lines "$&lt;session&gt; &lt;yyyy-MM-dd HH:mm:ss.fff&gt; &lt;direction&gt;&lt;operation&gt;"; a session's
    /// ">Session" record is followed by indented lines such as user="name".
    /// </summary>
    public class SLogFile
    {
        private static readonly Regex _record = new Regex(@"^\$(\w+)\s+(\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}(?:\.\d+)?)\s+([<>])(\w+)");
        private static readonly Regex _user = new Regex("^\\s+user=\"([^\"]*)\"");

        private readonly string _path;
        private readonly List<SLogRecord> _records = new List<SLogRecord>();

        public DateTime LastReadTime { get; private set; }

        public SLogFile(string path)
        {
            _path = path;
        }

        public static string GetSLOGFilePath(string modelPath)
        {
            string name = Path.GetFileNameWithoutExtension(modelPath);
            return Path.Combine(Path.GetDirectoryName(modelPath), name + "_backup", name + ".slog");
        }

        private string modelPath()
        {
            string backupFolder = Path.GetDirectoryName(_path);
            return Path.Combine(Path.GetDirectoryName(backupFolder), Path.GetFileNameWithoutExtension(_path) + ".rvt");
        }

        /// <summary>
        /// Reads the log without locking it (Revit keeps it open). False when it can't be read.
        /// </summary>
        public bool ReadFile()
        {
            try
            {
                var users = new Dictionary<string, string>();
                var records = new List<SLogRecord>();
                string lastSession = null;
                using (var stream = new FileStream(_path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                using (var reader = new StreamReader(stream))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        Match m = _record.Match(line);
                        if (m.Success)
                        {
                            lastSession = m.Groups[1].Value;
                            records.Add(new SLogRecord
                            {
                                Session = lastSession,
                                Time = DateTime.ParseExact(m.Groups[2].Value.Length > 19 ? m.Groups[2].Value.Substring(0, 19) : m.Groups[2].Value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                                Direction = m.Groups[3].Value,
                                Operation = m.Groups[4].Value
                            });
                            continue;
                        }
                        Match u = _user.Match(line);
                        if (u.Success && lastSession != null)
                            users[lastSession] = u.Groups[1].Value;
                    }
                }
                foreach (var r in records)
                {
                    string user;
                    r.User = users.TryGetValue(r.Session, out user) ? user : "";
                }
                _records.Clear();
                _records.AddRange(records);
                LastReadTime = DateTime.Now;
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// The last record of the operation and direction at or before the model's last save
        /// (slog times are UTC); the last one of all when none is that early. Null when there is none.
        /// </summary>
        public SLogRecord FindLastClosestRecord(string direction, string operation)
        {
            string model = modelPath();
            DateTime saved = File.Exists(model) ? File.GetLastWriteTimeUtc(model) : DateTime.MaxValue;
            SLogRecord closest = null, last = null;
            foreach (var r in _records)
            {
                if (r.Direction != direction || !r.Operation.Equals(operation, StringComparison.OrdinalIgnoreCase)) continue;
                if (last == null || r.Time >= last.Time) last = r;
                if (r.Time <= saved && (closest == null || r.Time >= closest.Time)) closest = r;
            }
            return closest ?? last;
        }
    }
}
