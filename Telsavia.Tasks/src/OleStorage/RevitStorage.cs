using log4net;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using System.Data.Linq;
using System.IO;
using System.Timers;
using System.Reflection;
using System.IO.Packaging;

namespace Telsavia.Tasks.OleStorage
{
    // RevitStorage code necessary to read Structured storage revit files (.rvt/.rfa/.rte) efficiently

    // Partial Reference - Structured Storage API
    // https://learn.microsoft.com/en-us/windows/win32/stg/structured-storage-api

    // https://web.archive.org/web/20110720063200/https://sites.google.com/site/revitapi/what-revit-api-can-and-cannot-do


    // The basic file information is stored in a Stream named “BasicFileInfo” that 
    // gives detailed information about the source Revit session that created
    // the file (Revit version and build number, …), plus some other information 
    // about when the file was created the last time it was saved, its modified status, which Revit
    // product was used to save it, etc. This is the same information displayed in the Title Bar of Revit.

    // The file information is Unicode-based and UTF16 encoded.
    internal class RevitStorage
    {
        /// <summary>
        /// GetVersionString strips the "V" from these names, so V2022 gives "2022". Only years
        /// listed here can be recognised.
        /// </summary>
        public enum RevitVersionEnum { Unknown, V2011, V2012, V2013, V2014, V2015, V2016, V2017, V2018, V2019, V2020, V2021, V2022, V2023, V2024, V2025, V2026 }
        RevitVersionEnum _version = RevitVersionEnum.Unknown;
        internal RevitVersionEnum RevitVersion { get { return _version; } }
        internal string RevitBuild { get; private set; }

        StorageInfo _storage;
        string _unicodeData;
        string[] _dataParts;

        // version string without the V prefix
        internal string GetVersionString()
        {
            if (RevitVersion == RevitVersionEnum.Unknown) return "UNKNOWN";
            return RevitVersion.ToString().Replace("V", "");
        }

        readonly string _filename;
        bool _isOpen;

        /// <summary>
        /// Only a missing file throws. Any other open or parse failure is logged, leaving
        /// RevitVersion Unknown and RevitBuild null.
        /// </summary>
        internal RevitStorage(string filename)
        {
            _filename = filename;
            if (!File.Exists(filename)) { throw new FileNotFoundException(filename); }

            readData();
        }

        void readData()

        {
            try
            {
                // These operatione need to read the first portion of the file, as the 7zip reader needs to parse the FULL file to do its basic setup reading.
                // this takes far too long (about 10mb / second) on a 40-60mb rvt - and this is the only data needed for upload, and gets wastefully locked all too often.
                // the .NET binary open streams are tight on synch, so this works well and quickly with very large files and no lock collisions.
                // For whole file setup and teardown of the Storage root, we need to use Reflection to invoke private methods.

                // Open is a private, static in the StorageRoot, so BindingFlags Static and NonPublic needed to call it
                _storage = (StorageInfo)InvokeStorageRootMethod(null, "Open", new object[] { _filename, FileMode.Open, FileAccess.Read, FileShare.Read });
                // Set before the null check so the finally block attempts a close whenever Open
                // returned. A successful close clears it, so the finally block does not close
                // twice.
                _isOpen = true;
                if (_storage == null)
                {
                    throw new ApplicationException("Unable to open Revit Structured Storage File: " + _filename);
                }

                // Stream names are matched case-insensitively. More than one match makes
                // SingleOrDefault throw, which is logged as a read error.
                var sis = _storage.GetStreams().SingleOrDefault(s => s.Name.ToUpperInvariant() == "BASICFILEINFO");
                if (sis != null)
                {
                    _unicodeData = readUnicodeFromStream(sis);
                }
                // That's all we need - close it down cleanly
                closeStorage(_storage);

                // Parsing runs after the close so the file is released before the regex work.
                // Without a BASICFILEINFO stream _unicodeData stays null, parse throws and the
                // version stays Unknown.
                parse();          // look for an 'Autodesk Revit 2022 (Build: 20042523_1200) pattern in the data
                if (RevitVersion == RevitVersionEnum.Unknown)
                {
                    parse2019();  // the old way doesn't always work - Look for 20dd dd_dd?_ 'Autodesk Revit' pattern
                }
            }
            catch (Exception ex)
            {
                log.Warn("Error reading Revit File contents: " + _filename + ": " + ex.GetType().Name + ": " + getExceptionMessage(ex));
            }
            finally
            {
                // failsafe close and release the file. Not cleanup after other errors
                if (_isOpen) { closeStorage(_storage); }
            }
        }
        string getExceptionMessage(Exception ex)
        {
            string mess = ex.Message;
            if (ex.InnerException != null)
            {
                mess += "--->" + ex.InnerException.Message;
                if (ex.InnerException.InnerException != null)
                {
                    mess += "--->" + ex.InnerException.InnerException.Message;
                }
            }
            return mess;
        }
        // parse data for version information - this way worked until 2018 (or so)
        void parse()
        {
            // Each NUL-separated segment of the UTF-16 text is matched on its own.
            _dataParts = _unicodeData.Split(((char)0));
            // look for build inforamation for the version of the Revit file
            Regex bRegex = new Regex(".*Autodesk Revit.+(20[0-9][0-9]).+\\(Build:(.+)\\)", RegexOptions.IgnoreCase);
            // A later matching segment overwrites an earlier one. A year with no case below leaves
            // the version unchanged but still sets RevitBuild.
            foreach (var d in _dataParts)
            {
                Match match = bRegex.Match(d);
                if (match.Success)
                {
                    switch (match.Groups[1].Value)
                    {
                        case "2011": _version = RevitVersionEnum.V2011; break;
                        case "2012": _version = RevitVersionEnum.V2012; break;
                        case "2013": _version = RevitVersionEnum.V2013; break;
                        case "2014": _version = RevitVersionEnum.V2014; break;
                        case "2015": _version = RevitVersionEnum.V2015; break;
                        case "2016": _version = RevitVersionEnum.V2016; break;
                        case "2017": _version = RevitVersionEnum.V2017; break;
                        case "2018": _version = RevitVersionEnum.V2018; break;
                        case "2019": _version = RevitVersionEnum.V2019; break;
                        case "2020": _version = RevitVersionEnum.V2020; break;
                        case "2021": _version = RevitVersionEnum.V2021; break;
                        case "2022": _version = RevitVersionEnum.V2022; break;
                        case "2023": _version = RevitVersionEnum.V2023; break;
                        case "2024": _version = RevitVersionEnum.V2024; break;
                        case "2025": _version = RevitVersionEnum.V2025; break;
                        case "2026": _version = RevitVersionEnum.V2026; break;
                    }
                    RevitBuild = match.Groups[2].Value;
                }
            }
        }
        // Only return list of characters from original string
        public static string RemoveSpecialCharacters(string str)
        {
            StringBuilder sb = new StringBuilder();

            foreach (char c in str)
            {
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '.' || c == '_')
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }
        // parse data for version information - fallback matching on sanitized data parts
        void parse2019()
        {
            _dataParts = _unicodeData.Split(((char)0));
            // Look for build inforamation for the version of the Revit file
            var yearBuildVer = new Regex("^20[0-9][0-9]$", RegexOptions.IgnoreCase);             // a 4-digit decade, starting at 2000 The matching pattern is 2011-2026 (potentially 2099)
            // Unanchored and greedy, so "Build20180806_1515x64" yields "20180806_1515x64", running
            // to the end of the segment.
            var buildReg = new Regex("20[0-9][0-9]+_[0-9]+.+", RegexOptions.IgnoreCase); // like 20230508_1332 to something real - though the values are not used today.
            // Version and build are set independently and the last matching segment wins for each,
            // so they can come from different segments.
            foreach (var d in _dataParts)
            {
                //Revit may contain special characters that need to be sanitized to make regexp work.
                var sanitizedString = RemoveSpecialCharacters(d);

                // The straight match pattern worked until 2019, the files were written with non ConVert signatures?
                Match yearBuildMatch = yearBuildVer.Match(sanitizedString);
                Match build = buildReg.Match(sanitizedString, 0);
                if (yearBuildMatch.Success)
                {
                    switch (yearBuildMatch.Groups[0].Value)
                    {
                        case "2011": _version = RevitVersionEnum.V2011; break;
                        case "2012": _version = RevitVersionEnum.V2012; break;
                        case "2013": _version = RevitVersionEnum.V2013; break;
                        case "2014": _version = RevitVersionEnum.V2014; break;
                        case "2015": _version = RevitVersionEnum.V2015; break;
                        case "2016": _version = RevitVersionEnum.V2016; break;
                        case "2017": _version = RevitVersionEnum.V2017; break;
                        case "2018": _version = RevitVersionEnum.V2018; break;
                        case "2019": _version = RevitVersionEnum.V2019; break;
                        case "2020": _version = RevitVersionEnum.V2020; break;
                        case "2021": _version = RevitVersionEnum.V2021; break;
                        case "2022": _version = RevitVersionEnum.V2022; break;
                        case "2023": _version = RevitVersionEnum.V2023; break;
                        case "2024": _version = RevitVersionEnum.V2024; break;
                        case "2025": _version = RevitVersionEnum.V2025; break;
                        case "2026": _version = RevitVersionEnum.V2026; break;
                    }
                }
                if (build.Success)
                {
                    RevitBuild = build.Groups[0].Value;
                }
            }
        }
        string readUnicodeFromStream(StreamInfo si)
        {
            using (var s = si.GetStream(FileMode.Open, FileAccess.Read))
            {
                // These are properly sized, unlimited streams, so read all - no chance of reading incomplete - and proper encoding speed.
                var bytes = new byte[s.Length];
                // The whole stream goes into one buffer sized from its Length.
                s.Read(bytes, 0, (int)s.Length);

                // Encoding.Unicode is UTF-16 little-endian.
                return Encoding.Unicode.GetString(bytes);
            }
        }
        /// <summary>
        /// _isOpen is cleared only after a successful close. A failed close is logged, not thrown.
        /// </summary>
        void closeStorage(StorageInfo info)
        {
            // Close is also a private, not static method to be called on the root as an instance - it isn't a static method.
            try
            {
                InvokeStorageRootMethod(info, "Close");
                _isOpen = false;
            }
            catch (Exception ex)
            {
                log.Error("Error closing Revit File via structured storage: " + _filename, ex);
            }
        }
        /// <summary>
        /// StorageRoot is looked up by name in the assembly that holds StorageInfo. A missing type
        /// throws because throwOnError is true. Pass null as storageRoot for static members.
        /// </summary>
        private static object InvokeStorageRootMethod(StorageInfo storageRoot, string methodName, params object[] methodArgs)
        {
            var bFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod;
            return typeof(StorageInfo).Assembly.GetType("System.IO.Packaging.StorageRoot", true, false)
                .InvokeMember(methodName, bFlags, null, storageRoot, methodArgs);
        }

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
