/*
 * Classifies file names by pattern and reads model-history rows from a SQLite database.
 * getLatestFileVersion uses the pipe-separated ListOfFiles of a ModelHistoryInfo, which can come
 * from getLastModelHistory, to find the highest-numbered version of a file. getModelHistorySince
 * reads Data\Model.db3 under a folder and returns the rows newer than a given version, newest
 * first.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Text.RegularExpressions;

namespace Telsavia.Tasks.ProjectMonitors
{
	class RSCheckFiles
	{
		internal static bool fileIsAnOddName(string file)
		{
			// The pattern is not anchored, so it matches anywhere in the name: "model.12.3.dat"
			// matches, but "model.12.dat" does not, because it has only one numeric segment.
			Regex re = new Regex(@".+\.[0-9]+\.[0-9]+\.dat",
				RegexOptions.IgnoreCase);
			return re.IsMatch(file);
		}

		internal static bool isAContentsFile(string file)
		{
			// Also unanchored, so a name such as "mycontents.1.2.dat" matches too.
			Regex re = new Regex(@"contents\.[0-9]+\.[0-9]+\.dat",
				RegexOptions.IgnoreCase);
			return re.IsMatch(file);
		}

		internal static bool isACheckFile(string file)
		{
			return file.ToUpper().EndsWith(".CHK");
		}

		// Parse the file name to return the latest version, e.g. given contents.1276.dat
		// it will look for contents.*.dat version files in the model history's file list.
		internal static string getLatestFileVersion(string file, ModelHistoryInfo info)
		{
			// Group 1 keeps the base with its trailing dot and group 2 keeps a 4- or 5-digit
			// version, so "contents.1276.dat" gives "contents." and 1276.
			Regex re = new Regex(@"(.+\.)([0-9]{4,5})\.dat",
			RegexOptions.IgnoreCase);
			// The given file does not follow the naming convention, just return it
			if (!re.IsMatch(file))
				return file;

			MatchCollection mc = re.Matches(file);
			string baseFileName = mc[0].Groups[1].Value;
			string sVer = mc[0].Groups[2].Value;
			int ver = -1;
			if (!Int32.TryParse(sVer, out ver))
				return file;

			string latest = file;
			// For example, with list "contents.1276.dat|contents.1301.dat|other.1400.dat" and
			// input "contents.1276.dat", only the first two entries pass the case-insensitive
			// prefix test, and 1301 wins.
			foreach (string iter in info.ListOfFiles.Split('|'))
			{
				if (iter.Trim() == String.Empty)
					continue;
				if (!iter.ToUpper().StartsWith(baseFileName.ToUpper()))
					continue;

				MatchCollection mc2 = re.Matches(iter);
				if (mc2 == null)
					continue;
				if (mc2.Count == 0)
					continue;

				string sVer2 = mc2[0].Groups[2].Value;
				int ver2 = -1;
				if (!Int32.TryParse(sVer2, out ver2))
					continue;

				// The comparison is strictly greater, so the first of equal versions is kept, and
				// the input name is returned when no entry is higher.
				if (ver2 > ver)
				{
					latest = iter;
					ver = ver2;
				}
			}
			return latest;
		}

		internal static ModelHistoryInfo getLastModelHistory(string filedb)
		{
			string source = "Data Source=" + filedb + ";Version=3;";
			ModelHistoryInfo info = null;
			using (SQLiteConnection conn = new SQLiteConnection(source))
			{
				// Time, Comment, ListOfFiles, ModelSize
				conn.Open();
				// With descending order and LIMIT 1, the loop runs at most once, so info stays
				// null when the table is empty.
				SQLiteCommand command = new SQLiteCommand(
					@"select VersionNumber,UserName,Time,Comment,ListOfFiles,ModelSize from modelhistory ORDER BY VersionNumber DESC LIMIT 1",
					conn);
				SQLiteDataReader reader = command.ExecuteReader();
				while (reader.Read())
				{
					info = new ModelHistoryInfo();
					info.VersionNumber = reader.GetInt32(0);
					info.UserName = reader.GetString(1);
					string sTime = reader.GetString(2);
					// The Time column is stored as text and parsed with the current culture, so an
					// unparseable value throws here.
					DateTime time = DateTime.Parse(sTime);
					info.Date = time;
					info.Comment= reader.GetString(3);
					info.ListOfFiles = reader.GetString(4);
					info.Size = reader.GetInt32(5);
				}
				conn.Close();
			}
			return info;
		}

		internal static System.Collections.Generic.IList<ModelHistoryInfo> getModelHistorySince(string folder, int minVersion)
		{
			string db = System.IO.Path.Combine(folder, "Data\\Model.db3");
			// When the database file is missing, the method returns an empty list without opening
			// a connection.
			if (!File.Exists(db))
				return new System.Collections.Generic.List<ModelHistoryInfo>();

			string source = "Data Source=" + db + ";Version=3;";
			System.Collections.Generic.List<ModelHistoryInfo> files = new System.Collections.Generic.List<ModelHistoryInfo>();
			using (SQLiteConnection conn = new SQLiteConnection(source))
			{
				// Time, Comment, ListOfFiles, ModelSize
				conn.Open();
				SQLiteCommand command = new SQLiteCommand(
					@"select VersionNumber,UserName,Time,Comment,ListOfFiles,ModelSize from modelhistory Where VersionNumber > @minVersion ORDER BY VersionNumber DESC",
					conn);
				// The filter is strictly greater, so minVersion itself is excluded: with rows 4 to
				// 7 and minVersion 5, it returns 7 and then 6.
				command.Parameters.AddWithValue("@minVersion", minVersion);
				SQLiteDataReader reader = command.ExecuteReader();
				while (reader.Read())
				{
					ModelHistoryInfo info = null;
					info = new ModelHistoryInfo();
					info.VersionNumber = reader.GetInt32(0);
					info.UserName = reader.GetString(1);
					string sTime = reader.GetString(2);
					DateTime time = DateTime.Parse(sTime);
					info.Date = time;
					info.Comment = reader.GetString(3);
					info.ListOfFiles = reader.GetString(4);
					info.Size = reader.GetInt32(5);
					files.Add(info);
				}
				conn.Close();
			}
			return files;
		}
	}
}
