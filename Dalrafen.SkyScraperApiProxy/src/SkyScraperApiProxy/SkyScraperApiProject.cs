/*
 * Represents a hub project or folder with ids, hub details, a root folder and OAuth scopes, plus
 * top-level folders stored per token identifier. The factory methods call the constructor with a
 * default hub type when none is given. Settings passed through SetSettings drive several yes/no
 * switches. Top folders added through AddTopFolders are used by DefaultTopOrRootFolder and
 * PathStartsWithTopOrRootFolder to locate paths. GetLastUpdated parses date strings in a few fixed
 * formats with fallbacks, and HasScope checks the comma-separated scope list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Dalrafen.SkyScraperApiProxy
{
    public class SkyScraperApiProject : IEquatable<SkyScraperApiProject>
    {
        public static string TeamsRootFolderName = "BIM360 Teams Root Folder";

        public static string DocsRootFolderName = "BIM360 Docs Root Folder";

        public string ProjectType { get; private set; }

        public string Id { get; private set; }

        public string HubId { get; private set; }

        public string HubName { get; private set; }

        public string Region { get; private set; }

        public string Name { get; private set; }

        public string RootFolder { get; set; }

        public string Guid { get; private set; }

        public string HubType { get; private set; }

        public bool Hidden { get; private set; }

        /// <summary>
        /// A token key with an empty list still returns true.
        /// </summary>
        public bool HasTopFolders(int oAuthId)
        {
            if (TopFolders == null || TopFolders.Count == 0) return false;

            if (TopFolders.ContainsKey(oAuthId))
            {
                return true;
            }

            return false;
        }

        public string RelativePath { get; set; }

        public string FullFolderPath { get; set; } = "";

        public Dictionary<int, List<ForgeTopFolder>> TopFolders { get; private set; }

        public override string ToString()
        {
            if (string.IsNullOrEmpty(Name))
            {
                return Id;
            }

            return Name + " (" + Id + ")";
        }

        /// <summary>
        /// Compares only the fields that are non-empty on other, so an other holding just an Id
        /// matches any project with that Id. ProjectType is also skipped when this project's own
        /// value is null, so swapping the two sides can change the result.
        /// </summary>
        public bool Equals(SkyScraperApiProject other)
        {
            if (other == null) return false;

            if (!string.IsNullOrEmpty(other.HubName))
            {
                if (HubName != other.HubName) return false;
            }
            if (!string.IsNullOrEmpty(other.HubType))
            {
                if (HubType != other.HubType) return false;
            }
            if (!string.IsNullOrEmpty(other.ProjectType))
            {
                if (ProjectType != null && ProjectType != other.ProjectType) return false;
            }
            if (!string.IsNullOrEmpty(other.Id))
            {
                if (Id != other.Id) return false;
            }

            return true;
        }

        public static SkyScraperApiProject createBIM360Folder(string id, string folderName, string type, bool hidden = false)
        {
            if (string.IsNullOrEmpty(type))
            {
                type = "projects:autodesk.core:Project";
            }

            // Builds a folder entry with empty hub fields, ProjectType "FOLDER" and null scopes.
            return new SkyScraperApiProject(id, "", "", "", folderName, "", type, "FOLDER", null, hidden);
        }

        public static SkyScraperApiProject createBIM360ProjectNoRoot(string id, string hubId, string hubName, string region, string n, string type, string projectType, bool hidden = false)
        {
            if (string.IsNullOrEmpty(type))
            {
                type = "projects:autodesk.core:Project";
            }

            // Leaves RootFolder empty; the Root variant below leaves Name empty instead, so its
            // ToString shows only the Id.
            return new SkyScraperApiProject(id, hubId, hubName, region, n, "", type, projectType, null, hidden);
        }

        public static SkyScraperApiProject createBIM360ProjectRoot(string id, string hubId, string hubName, string region, string root, string type, string projectType, bool hidden = false)
        {
            if (string.IsNullOrEmpty(type))
            {
                type = "projects:autodesk.core:Project";
            }

            return new SkyScraperApiProject(id, hubId, hubName, region, "", root, type, projectType, null, hidden);
        }


        public string RevitVersion { get; set; }

        public bool IsTeams => Id.StartsWith("a.");        

        public bool HasRootFolder => !string.IsNullOrEmpty(RootFolder);

        public string Scopes { get; set; }

        public string DefaultTopOrRootFolder(int tokenIdentifier)
        {
            // A top folder is used only when exactly one exists for the token, and its
            // FullfolderPath is returned without the folder's own name. With zero or several top
            // folders the root folder is tried, and null means neither applies.
            if (TopFolders != null && TopFolders.Count > 0 && TopFolders.ContainsKey(tokenIdentifier) && TopFolders[tokenIdentifier].Count == 1)
                return TopFolders[tokenIdentifier].FirstOrDefault().FullfolderPath;
            if (!string.IsNullOrEmpty(RootFolder))
                return RootFolder;
                
            return null;
        }        

        internal string HubTypeFormatted()
        {
            // The comparison ignores case. Every other hub type reads as "BIM360 Team", and a null
            // HubType throws.
            if (HubType.ToLower() == "projects:autodesk.bim360:project")
            {
                return "BIM360 Docs";
            }

            return "BIM360 Team";
        }

        internal enum FolderStartsResult
        {
            NotFound,
            PathStartsWithTopFolder,
            PathStartsWithRootFolder
        }

        /// <summary>
        /// Starts empty, so the switches below return their defaults until SetSettings is called.
        /// </summary>
        private IDictionary<string, string> _settings = new Dictionary<string, string>();

        public SkyScraperApiProject(string id, string hubId, string hubName, string region, string n, string root, string type, string projectType, string projectScopes, bool hidden = false)
        {
            Id = id;
            HubId = hubId;
            HubName = hubName;
            Name = n;
            Region = region;
            RootFolder = root;
            HubType = type;
            TopFolders = null;
            Hidden = hidden;

            RevitVersion = "";

            ProjectType = projectType;

            Scopes = projectScopes;
        }

        internal void SetSettings(IDictionary<string, string> set)
        {
            // Stores the caller's dictionary itself, so later changes to it are seen here; a null
            // argument makes the switches throw on lookup.
            _settings = set;
        }

        public static bool IsManagedProjectType(string type)
        {
            // Lower-cases before matching, so any casing of the three types counts; a null type
            // throws.
            switch (type.ToLower())
            {
                case "folders:autodesk.core:folder":
                case "projects:autodesk.bim360:project":
                case "folders:autodesk.bim360:folder":
                    return true;
            }

            return false;
        }

        internal bool IsBIM360Docs()
        {
            // A set HubType decides alone; the b. prefixes on Id or HubId count only when HubType
            // is empty.
            if (!string.IsNullOrEmpty(HubType))
            {
                return HubType.ToLower() == "projects:autodesk.bim360:project";
            }
            else
            {
                if (!string.IsNullOrEmpty(Id))
                {
                    if (Id.StartsWith("b.")) return true;
                }
                if (!string.IsNullOrEmpty(HubId))
                {
                    if (HubId.StartsWith("b.")) return true;
                }
            }

            return false;
        }

        internal bool SupportsWorkingCopyBIM360()
        {
            // An exact string match; any other text, such as "2019.1", does not count.
            return RevitVersion == "2019";
        }

        internal bool UseNextGenWorkingCopy()
        {
            if (_settings.TryGetValue("Use Working Copy in BIM360", out var s))
            {
                // Accepts true, false, yes and no in any casing; a missing key or any other value
                // falls through to true.
                if (s.ToUpper() == true.ToString().ToUpper()) { return true; }
                if (s.ToUpper() == false.ToString().ToUpper()) { return false; }
                if (s.ToUpper() == "YES") { return true; }
                if (s.ToUpper() == "NO") { return false; }
            }

            return true;
        }

        internal bool IncludeUploadedFiles(bool defaultValue = false)
        {
            if (_settings.TryGetValue("Include Uploaded Models", out var s))
            {
                if (s.ToUpper() == true.ToString().ToUpper()) { return true; }
                if (s.ToUpper() == false.ToString().ToUpper()) { return false; }
                if (s.ToUpper() == "YES") { return true; }
                if (s.ToUpper() == "NO") { return false; }
            }

            // Unlike the other switches, the fallback here is the caller's defaultValue.
            return defaultValue;
        }

        internal bool HideShareConsumedInBIM360()
        {
            if (_settings.TryGetValue("Hide Shared/Consumed in BIM360", out var s))
            {
                if (s.ToUpper() == true.ToString().ToUpper()) { return true; }
                if (s.ToUpper() == false.ToString().ToUpper()) { return false; }
                if (s.ToUpper() == "YES") { return true; }
                if (s.ToUpper() == "NO") { return false; }
            }

            // Missing or unrecognised values also give true here.
            return true;
        }

        internal FolderStartsResult PathStartsWithTopOrRootFolder(int tokenIdentifier, string fullFolderPath)
        {
            if (string.IsNullOrEmpty(fullFolderPath)) return FolderStartsResult.NotFound;

            if (HasTopFolders(tokenIdentifier))
            {
                foreach (var t in TopFolders[tokenIdentifier])
                {
                    // Backslashes are trimmed from the ends of the top folder path, and forward
                    // slashes in the input become backslashes. For example, path "\Project" with
                    // name "Plans" gives "Project\Plans", which matches "Project/Plans" and
                    // "Project/Plans/Level1" but not "Project/PlansOld", because a separator must
                    // follow.
                    var pInput = t.FullFolderPathWithName.Trim(new[] { '\\' });
                    var tempPath = fullFolderPath.Replace('/', '\\');
                    if (tempPath.StartsWith(pInput + "\\", StringComparison.OrdinalIgnoreCase) || tempPath.Equals(pInput, StringComparison.OrdinalIgnoreCase))
                    {
                        return FolderStartsResult.PathStartsWithTopFolder;
                    }
                }
            }
            else if (!string.IsNullOrEmpty(RootFolder) && fullFolderPath.StartsWith(RootFolder, StringComparison.OrdinalIgnoreCase))
            {
                // The root check runs only when the token has no top folders, and it is a plain
                // case-insensitive prefix test on the unnormalised path. When top folders exist
                // but none matches, the result is NotFound.
                return FolderStartsResult.PathStartsWithRootFolder;
            }

            return FolderStartsResult.NotFound;
        }

        internal void AddTopFolders(int tokenId, List<ForgeTopFolder> forgeTopFolders)
        {
            // Creates the map on first use; a repeated token replaces its earlier list rather than
            // appending to it.
            if (TopFolders == null) TopFolders = new Dictionary<int, List<ForgeTopFolder>>();
            
            TopFolders[tokenId] = forgeTopFolders;
        }

        public static DateTime GetLastUpdated(string lastUpdatedDate, Action<string> log)
        {
            try
            {
                // The explicit formats accept a one- or two-digit month and day with a 12-hour
                // clock and an AM/PM designator, and "o" accepts the round-trip ISO 8601 form;
                // trailing whitespace is allowed.
                string[] formats = {
                        "MM/dd/yyyy h:mm:ss tt", "M/dd/yyyy h:mm:ss tt",
                        "MM/d/yyyy h:mm:ss tt", "M/d/yyyy h:mm:ss tt", "o"};

                return DateTime.ParseExact(lastUpdatedDate, formats, CultureInfo.InvariantCulture, DateTimeStyles.AllowTrailingWhite);
            }
            catch (Exception)
            {
                // Without a log the method throws ApplicationException here. So the
                // culture-dependent Convert.ToDateTime fallback, and the DateTime.UtcNow result
                // for strings that still fail, happen only when a log is supplied.
                if (null != log) log("Unable to parse date time: " + lastUpdatedDate + ". Trying the old way to parse.");
                else throw new ApplicationException("Unable to parse date time: " + lastUpdatedDate + ". Trying the old way to parse.");

                try
                {
                    return Convert.ToDateTime(lastUpdatedDate);
                }
                catch (Exception)
                {
                    if (null != log) log("Unable to parse date time: " + lastUpdatedDate + ". Forcing to update always.");
                    else throw new ApplicationException("Unable to parse date time: " + lastUpdatedDate + ". Forcing to update always");

                    return DateTime.UtcNow;
                }
            }
        }

        public bool HasScope(string scopeToLookFor)
        {
            if (string.IsNullOrEmpty(Scopes)) return false;

            // Split does not trim, so in "data:read, data:write" the second entry is " data:write"
            // with a leading space and does not match; matching is also case-sensitive.
            var scopes = Scopes.Split(',').ToList();
            if (scopes.Contains(scopeToLookFor))
            {
                return true;
            }
            return false;
        }

        internal bool HasScopesRequiredForScan()
        {
            // All three scopes must be present.
            return
            HasScope("data:read")
            &&
            HasScope("data:write")
            &&
            HasScope("data:create");
        }
    }
}
