/*
 * Classifies file names by pattern and picks the highest-numbered version of a file from a model
 * history's pipe-separated file list. It also reads rows of the modelhistory table from a SQLite
 * database into ModelHistoryInfo objects. The name tests are independent regex or suffix checks.
 * getLastModelHistory takes a database path directly, while getModelHistorySince builds the path
 * from a folder. The ListOfFiles string of either result can be fed to getLatestFileVersion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using SQLiteConnection = Microsoft.Data.Sqlite.SqliteConnection;
using SQLiteCommand = Microsoft.Data.Sqlite.SqliteCommand;
using SQLiteDataReader = Microsoft.Data.Sqlite.SqliteDataReader;
using System.IO;
using System.Text.RegularExpressions;

namespace Telsavia.Tasks.ProjectMonitors
{
    class RSCheckFiles
    {
        /// <summary>
        /// True when the name has some text, a dot, two dot-separated digit runs and .dat, in any
        /// case, e.g. "model.3.12.dat". The pattern is not anchored, so it can also match inside a
        /// longer name.
        /// </summary>
        internal static bool fileIsAnOddName(string file)
        {
            Regex reg = new Regex(@".+\.[0-9]+\.[0-9]+\.dat", RegexOptions.IgnoreCase);

            return reg.IsMatch(file);
        }

        /// <summary>
        /// Same two-number shape as fileIsAnOddName but with the literal contents prefix, so
        /// "Contents.0.5.dat" matches while "model.0.5.dat" does not.
        /// </summary>
        internal static bool isAContentsFile(string file)
        {
            Regex reg = new Regex(@"contents\.[0-9]+\.[0-9]+\.dat", RegexOptions.IgnoreCase);

            return reg.IsMatch(file);
        }

        /// <summary>
        /// Case-insensitive suffix test done by upper-casing the name, so "a.chk" and "A.CHK" both
        /// count.
        /// </summary>
        internal static bool isACheckFile(string file)
        {
            if (file.ToUpper().EndsWith(".CHK"))
                return true;

            return false;
        }

        /// <summary>
        /// Returns the entry of info.ListOfFiles that has the same prefix and the highest 4 or 5
        /// digit version. It returns file itself when nothing is higher or file has no such number.
        /// E.g. file "model.0010.dat" with list "model.0011.dat|model.0012.dat|other.0099.dat"
        /// gives "model.0012.dat", and "other" is skipped by the prefix test. On equal versions the
        /// earlier pick is kept.
        /// </summary>
        internal static string getLatestFileVersion( string file, ModelHistoryInfo info)
        {
            Regex reg = new Regex(@"(.+\.)([0-9]{4,5})\.dat", RegexOptions.IgnoreCase);

            if (!reg.IsMatch(file))
                return file;

            MatchCollection matches = reg.Matches(file);

            string mainFile = matches[0].Groups[1].Value;
            string verStr = matches[0].Groups[2].Value;
            int curVer = -1;
            if (!int.TryParse(verStr, out curVer))
                return file;


            string newFile = file;

            string[] files = info.ListOfFiles.Split('|');
            foreach( string f in files)
            {
                if (f.Trim() == string.Empty)
                    continue;

                // The prefix comes from regex group 1 and includes its trailing dot, and the
                // comparison ignores case.
                if (f.ToUpper().StartsWith(mainFile.ToUpper()))
                {
                    MatchCollection fileMatches = reg.Matches(f);
                    if( fileMatches != null && fileMatches.Count > 0)
                    {
                        string fverStr = fileMatches[0].Groups[2].Value;
                        int fCurVer = -1;
                        if (int.TryParse(fverStr, out fCurVer))
                        {
                            if (fCurVer > curVer)
                            {
                                newFile = f;
                                curVer = fCurVer;
                            }
                        }
                    }
                }
            }

            return newFile;
        }

        /// <summary>
        /// Returns the one row with the greatest VersionNumber, or null when the table is empty.
        /// Time is stored as text and parsed with DateTime.Parse, which throws on an unreadable
        /// value.
        /// </summary>
        internal static ModelHistoryInfo getLastModelHistory(string filedb)
        {
            string sCon = "Data Source=" + filedb + ";";

            ModelHistoryInfo ret = null;

            using (SQLiteConnection cnn = new SQLiteConnection(sCon))
            {
                cnn.Open();

                SQLiteCommand cmd = new SQLiteCommand("select VersionNumber,UserName,Time,Comment,ListOfFiles,ModelSize from modelhistory ORDER BY VersionNumber DESC" + " LIMIT 1", cnn);

                SQLiteDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    ret = new ModelHistoryInfo();
                    ret.VersionNumber = dr.GetInt32(0);
                    ret.UserName = dr.GetString(1);
                    string t = dr.GetString(2);

                    DateTime d = DateTime.Parse(dr.GetString(2));

                    ret.Date = d;
                    ret.Comment = dr.GetString(3);
                    ret.ListOfFiles = dr.GetString(4);
                    ret.Size = dr.GetInt32(5);
                }
                cnn.Close();
            }

            return ret;
        }

        /// <summary>
        /// Looks for Data\Model.db3 under folder, and a missing database gives an empty list rather
        /// than null. Rows with VersionNumber strictly above minVersion are returned newest first.
        /// </summary>
        internal static IList<ModelHistoryInfo> getModelHistorySince( string folder, int minVersion)
        {
            string path = Path.Combine(folder,@"Data\Model.db3");

            if (!File.Exists(path))
                 return new List<ModelHistoryInfo>();   // return empty list

            string sCon = "Data Source=" + path + ";";

            List<ModelHistoryInfo> ret = new List<ModelHistoryInfo>();

            using (SQLiteConnection cnn = new SQLiteConnection(sCon))
            {
                cnn.Open();

                SQLiteCommand cmd = new SQLiteCommand("select VersionNumber,UserName,Time,Comment,ListOfFiles,ModelSize from modelhistory Where VersionNumber > @minVersion ORDER BY VersionNumber DESC", cnn);
                // minVersion is bound as a command parameter instead of being pasted into the SQL
                // text.
                cmd.Parameters.AddWithValue("@minVersion", minVersion);

                SQLiteDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    ModelHistoryInfo hi = null;

                    hi = new ModelHistoryInfo();
                    hi.VersionNumber = dr.GetInt32(0);
                    hi.UserName = dr.GetString(1);
                    string t = dr.GetString(2);

                    DateTime d = DateTime.Parse(dr.GetString(2));

                    hi.Date = d;
                    hi.Comment = dr.GetString(3);
                    hi.ListOfFiles = dr.GetString(4);
                    hi.Size = dr.GetInt32(5);

                    ret.Add(hi);
                }
                cnn.Close();
            }

            return ret;
        }
    }
}
