/*
 * Reads an item's JSON and its tip-version JSON, and derives names, types, MIME type, region,
 * dates and flags for the model catalogue. A caller sets the two JSON objects through SetItemJSON
 * and SetTipVersionJSON, then reads the properties. Version-based properties return defaults ("",
 * "0" or the minimum date) until the tip version is set. FindExisting uses those properties to
 * match catalogued SkyScraperApiModel entries, and GetModelBuilder copies them into a builder. The
 * static JsonValidator checks use the same parser to decide which folders and documents to skip,
 * and some of them record deletions in shared caches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalrafen.SkyScraperMonitor;
using Dalrafen.SkyScraperMonitor.ForgeAPIHelpers;
using log4net;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Dalrafen.SkyScraperApiProxy
{
    public class ItemJSONParser
    {
        /// <summary>
        /// A single logger shared by every instance, named after the declaring type.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
 
        /// <summary>
        /// Item JSON, read by ExtensionType, Urn, Name, FolderId, Description and IsDeleted.
        /// </summary>
        private JObject _itemJson;
        /// <summary>
        /// Tip-version JSON; null until SetTipVersionJSON is called. Most version properties check
        /// it before use.
        /// </summary>
        private JObject _tipVersionJson;

        /// <summary>
        /// An explicit override for FolderId; when null or empty, the parent id from the item JSON
        /// is used instead.
        /// </summary>
        private string _folderId;
 
        /// <summary>
        /// Chooses the FindExisting strategy: true, the default, matches by name and folder (and
        /// guid); false matches by Id.
        /// </summary>
        public bool IsBIM360 { get; set; } = true;

        /// <summary>
        /// Compared by exact equality with the lower-cased ExtensionType, so these entries must
        /// stay lower case.
        /// </summary>
        private readonly List<string> _revitFolderTypes = new List<string>()
        {
            "folders:autodesk.bim360:folder",  // typical folder type
            "folders:autodesk.core:folder"     // typical folder type
        };

        /// <summary>
        /// Matched as substrings after lower-casing both sides. Any extension type containing one
        /// of these strings counts as a document.
        /// </summary>
        private readonly List<string> _bim360DocTypes = new List<string>()
        {
            "autodesk.bim360:document",
            "autodesk.a360:compositedesign",
            "autodesk.bim360:c4rmodel",
            "autodesk.core:file",
            "autodesk.bim360:file"
        };

        /// <summary>
        /// Both JSON objects start out null, so properties that read the item JSON need SetItemJSON
        /// first.
        /// </summary>
        public ItemJSONParser()
        {
            _itemJson = _tipVersionJson = null;
            UseDetailsForModelName = false;
        }

        /// <summary>
        /// Reports which FindExisting strategy produced a result. UnknownMatch means no lookup ran.
        /// </summary>
        internal enum MatchingType
        {
            UnknownMatch = 0,
            GuidFolderAndName = 1,
            FolderAndName = 2,
            Id = 3
        }

        /// <summary>
        /// Gives log text for a MatchingType; values outside the enum fall to "Match is
        /// irreconcilable".
        /// </summary>
        internal static string GetMatchingItemsString(MatchingType matchingType)
        {
            switch (matchingType)
            {
                case MatchingType.GuidFolderAndName:
                    return "Matching by guid, folder id and name";
                case MatchingType.FolderAndName:
                    return "Matching by folder id and name";
                case MatchingType.Id:
                    return "Matching by id";
                case MatchingType.UnknownMatch:
                    return "Matching by unknown match";
                default:
                    return "Match is irreconcilable";
            }
        }
        
        /// <summary>
        /// When true, Name prefers the tip version's displayName over the item's names; the
        /// extension check at the end of Name can still override it.
        /// </summary>
        public bool UseDetailsForModelName { get; set; }

        public bool IsDocument
        {
            get
            {
                // True as soon as any document type is a substring of the lower-cased extension
                // type.
                foreach (var item in _bim360DocTypes)
                {
                    // contains and ToLower handles getting all document types
                    if (ExtensionType.ToLower().Contains(item.ToLower()))
                        return true;
                }

                return false;
            }
        }

        public bool IsUploadedDocument
        {
            get
            {
                // Depends on MimeType. A "autodesk.bim360:file" item named "x.rvt" with no version
                // mimeType is reported as uploaded, because MimeType's fallback yields this exact
                // value.
                return MimeType == "application/vnd.autodesk.revit";
            }
        }

        public bool IsCloudModel
        {
            get
            {
                // ExtensionType is already lower case, so the literal is lowered to match.
                return ExtensionType.Contains("autodesk.bim360:CloudModel".ToLower());
            }
        }

        public bool IsCloudWorksharedModel
        {
            get
            {
                return ExtensionType.Contains("autodesk.bim360:C4RModel".ToLower());
            }
        }

        public bool IsFolder
        {
            // Exact membership in _revitFolderTypes; unlike IsDocument, no substring match is
            // made.
            get{return _revitFolderTypes.Contains(ExtensionType);}
        }

        public string ExtensionType
        {
            // The extension type, lower-cased once here so the type checks above can compare
            // against lower-case strings.
            get { return JSONUtils.LookupJSONValue(_itemJson, "attributes.extension.type", true).ToLower(); }
        }

        public string Urn
        {
            get { return JSONUtils.LookupJSONValue(_itemJson, "id", false); }
        }

        /// <summary>
        /// Resolved in steps. First the item's displayName, then the version's displayName if that
        /// is empty. Next sourceFileName if the name has no extension. Then, when
        /// UseDetailsForModelName is set, the version's displayName overrides. Finally
        /// attributes.name is used if the name still lacks an extension and attributes.name has
        /// one. For example, displayName "Tower" with attributes.name "Tower.rvt" gives
        /// "Tower.rvt".
        /// </summary>
        public string Name
        {
            get
            {
                    var name = JSONUtils.LookupJSONValue(_itemJson, "attributes.displayName", false);
                    if (string.IsNullOrEmpty(name) && _tipVersionJson != null)
                        name = JSONUtils.LookupJSONValue(_tipVersionJson, "attributes.displayName", false);

                    // Maybe the name doesn't have an extension and the source filename does
                    if (String.IsNullOrEmpty(name) || String.IsNullOrEmpty(Path.GetExtension(name)))
                    {
                        // Replaces the name only when a source file name is actually present.
                        var sourceName = JSONUtils.LookupJSONValue(_itemJson, "attributes.extension.data.sourceFileName", false);
                        if (!String.IsNullOrEmpty(sourceName))
                            name = sourceName;
                    }

                    // A model's name may be stored in the version details rather than in the item
                    if (UseDetailsForModelName && _tipVersionJson != null)
                        name = JSONUtils.LookupJSONValue(_tipVersionJson, "attributes.displayName", false);

                    // some names have no extension, use the item's name when it has one
                    if (string.IsNullOrEmpty(Path.GetExtension(name)))
                    {
                        var altName = JSONUtils.LookupJSONValue(_itemJson, "attributes.name", false);
                        // The alternative name is taken only if it carries an extension itself, so
                        // a name without an extension is never swapped for another one.
                        if (!string.IsNullOrEmpty(altName) && !string.IsNullOrEmpty(Path.GetExtension(altName)))
                            name = altName;
                    }
                    return name;
            }
        }

        public string MimeType
        {
            get
            {
                // Final fallback: the first value when the version has a model guid, the second
                // otherwise.
                var defaultMimeType = !string.IsNullOrEmpty(ModelGuid) ? "application/vnd.autodesk.r360" : "application/vnd.autodesk.revit";

                // A mimeType stored on the tip version always wins.
                var result = (_tipVersionJson != null) ? JSONUtils.LookupJSONValue(_tipVersionJson, "attributes.mimeType", false) : "";
                if (!String.IsNullOrEmpty(result))
                    return result;
                else if (ExtensionType.ToLower().Contains("autodesk.bim360:file"))
                {
                    // Handle no mimeType case
                    if (Path.GetExtension(Name) == ".rvt")
                        return "application/vnd.autodesk.revit";
                    else
                        return $"application/vnd.autodesk{Path.GetExtension(Name)}";
                }
                else
                    // use it if all else fails
                    return defaultMimeType;
            }
        }

        public string Size
        {
            get  
            { 
                if (_tipVersionJson == null)
                    return "0";

                return JSONUtils.LookupJSONValue(_tipVersionJson, "attributes.storageSize", false); 
            }
        }

        /// <summary>
        /// Parses VersionNumber; any failure, including "" when no tip version is set, leaves 0.
        /// For example, "3" gives 3.
        /// </summary>
        public int VersionNumberAsInt
        {
            get
            {
                int vInt;
                int.TryParse(VersionNumber, out vInt);
                return vInt;
            }
        }

        /// <summary>
        /// Returned as the raw JSON string; empty when no tip version is set.
        /// </summary>
        public string VersionNumber
        {
            get
            {
                if (_tipVersionJson == null)
                    return "";

                return JSONUtils.LookupJSONValue(_tipVersionJson, "attributes.versionNumber", false); 
            }
        }

        /// <summary>
        /// Without a tip version this returns DateTimeUtils.MinDateTime() rather than throwing.
        /// </summary>
        public DateTime CreateTime
        {
            get
            {
                if (_tipVersionJson == null)
                    return DateTimeUtils.MinDateTime();
                return JSONUtils.LookupJSONDateValue(_tipVersionJson, "attributes.createTime", false); 
            }
        }

        public DateTime LastModifiedTime
        {
            get
            {
                if (_tipVersionJson == null)
                    return DateTimeUtils.MinDateTime();

                return JSONUtils.LookupJSONDateValue(_tipVersionJson, "attributes.lastModifiedTime", false); 
            }
        }

        /// <summary>
        /// Empty without a tip version. MimeType and FindExisting branch on whether this is empty.
        /// </summary>
        public string ModelGuid
        {
            get
            {
                if (_tipVersionJson == null)
                    return "";

                return JSONUtils.LookupJSONValue(_tipVersionJson, "attributes.extension.data.modelGuid", false);
            }
        }

        public string ProjectGuid
        {
            get
            {
                if (_tipVersionJson == null)
                    return "";

                return JSONUtils.LookupJSONValue(_tipVersionJson, "attributes.extension.data.projectGuid", false);
            }
        }

        // From decoding the URN
        // Type	            Region and URN Prefix
        // BIM 360	        US	urn:adsk.wipprod:fs.file:
        // Fusion Manage	US	urn:adsk.plmprod:fs.file:
        // FPCC	            US	urn:adsk.bim360:fs.file:
        // BIM360 / FPCC	EMEA	urn:adsk.wipemea:fs.file:
        // BIM360 / FPCC	AUS	urn:adsk.wipprodanz:fs.file:
        // BIM360 / FPCC	JPN	urn:adsk.wips2nfl:fs.file:
        // BIM360 / FPCC	DEU	urn:adsk.wips5jku:fs.file:
        // BIM360 / FPCC	IND	urn:adsk.wips9vkd:fs.file:
        // BIM360 / FPCC	GBR	urn:adsk.wipsa3f7:fs.file:
        // BIM360 / FPCC	CAN	urn:adsk.wips7bwc:fs.file:

        public string Region
        {
            // Chosen by URN prefix in the order below. Any URN that matches none of them,
            // including the plain production prefix, maps to "US".
            get
            {
                if (Urn.StartsWith("urn:adsk.wipemea:"))
                    return "EMEA";
                else if (Urn.StartsWith("urn:adsk.wipprodanz:"))
                    return "AUS";
                else if (Urn.StartsWith("urn:adsk.wips2nfl:"))
                    return "JPN";
                else if (Urn.StartsWith("urn:adsk.wips5jku:"))
                    return "DEU";
                else if (Urn.StartsWith("urn:adsk.wips9vkd:"))
                    return "IND";
                else if (Urn.StartsWith("urn:adsk.wipsa3f7:"))
                    return "GBR";
                else if (Urn.StartsWith("urn:adsk.wips7bwc:"))
                    return "CAN";
                else
                    return "US";
            }
        }

        public string Description
        {
            get { return JSONUtils.LookupJSONValue(_itemJson, "attributes.extension.data.description", false); }
        }

        /// <summary>
        /// Prefers the storage link href, then falls back to the storage data id. It is "" without
        /// a tip version.
        /// </summary>
        public string Storage
        {
            get
            {
                var result = (_tipVersionJson != null) ? JSONUtils.LookupJSONValue(_tipVersionJson, "relationships.storage.meta.link.href", false) : "";
                if (string.IsNullOrEmpty(result))
                    result = (_tipVersionJson != null) ? JSONUtils.LookupJSONValue(_tipVersionJson, "relationships.storage.data.id", false) : "";
                return result;
            }
        }

        public string Id
        {
            get
            {
                // Derived from Urn through BIM360JSONHelper.removeExtraUrn. FindExisting's
                // non-IsBIM360 path and the deleted-items cache key on this value.
                return BIM360JSONHelper.removeExtraUrn(Urn);
            }
        }
        /// <summary>
        /// An explicitly set value wins. Otherwise it comes from the item JSON's parent id, or ""
        /// when no item JSON is set.
        /// </summary>
        public string FolderId
        {
            get
            {
                if (string.IsNullOrEmpty(_folderId))
                {
                    if (_itemJson == null)
                        return string.Empty;
                    else
                        return JSONUtils.LookupJSONValue(_itemJson, "relationships.parent.data.id", true);
                }
                else
                    return _folderId;
            }
            // Setting null or "" restores the JSON-derived folder id.
            set
            {
                _folderId = value;
            }
        }

        public bool IsDeleted
        {
            get
            {
                if (_itemJson == null)
                    return false;

                // The hidden flag counts only when its text, upper-cased, equals "TRUE". A missing
                // item JSON means not deleted.
                var hidden = JSONUtils.LookupJSONValue(_itemJson, "attributes.hidden", false);
                var hiddenUpper = hidden.ToUpper();
                return hiddenUpper == "TRUE";
            }
        }

        // when a file has naming standards applied there is a data extension attribute
        // called "conformingStatus"; a file marked NON_CONFORMING is not one that we want
        public bool IsNonConformingToNamingStandards
        {
            get
            {
                // The null-conditional chain makes a missing path, or a missing tip version, read
                // as conforming.
                var conformingStatus = _tipVersionJson?["attributes"]?["extension"]?["data"]?["conformingStatus"]?.ToString();
                return !String.IsNullOrEmpty(conformingStatus) && conformingStatus.ToUpper() == "NON_CONFORMING";
            }
        }
        
        // A document whose version carries a source file name is a viewable
        public bool IsViewable
        {
            get
            {
                // Only document extension types qualify. They are viewables only when the tip
                // version also carries a source file name.
                if (ExtensionType.ToLower().Contains("autodesk.bim360:Document".ToLower()))
                {
                    var result = (_tipVersionJson != null) ? JSONUtils.LookupJSONValue(_tipVersionJson, "attributes.extension.data.sourceFileName", false) : "";
                    return !String.IsNullOrEmpty(result);
                }
                else
                    return false;
            }
        }

        public bool IsValidType
        {
            get
            {
                return (IsDocument || IsFolder);
            }
        }

        public bool IsRevit
        {
            // Case-insensitive check on the resolved Name, so "A.RVT" counts.
            get { return Name.ToLower().EndsWith(".rvt"); }
        }

        /// <summary>
        /// Returns the matching catalogue entries with the strategy used. Matches require exact,
        /// case-sensitive equality.
        /// </summary>
        internal Tuple<List<SkyScraperApiModel>, MatchingType> FindExisting(List<SkyScraperApiModel> documentObjects)
        {
            var foundExisting = new List<SkyScraperApiModel>();
            var matchType = MatchingType.UnknownMatch;

            if (IsBIM360)
            {
                // Viewables and items without a name or folder id are never matched: the result is
                // an empty list with UnknownMatch. Only the missing-name and missing-folder cases
                // are logged.
                if (IsViewable || string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(FolderId))
                {
                    if (string.IsNullOrEmpty(Name))
                        _log.Info("FindExisting(): Unable to find existing file because of empty Name");

                    if (string.IsNullOrEmpty(FolderId))
                        _log.Info($"FindExisting(): Unable to find existing file because of empty folder id for {Name}");
                }
                else
                {
                    // Name and folder must both match.
                    foundExisting = documentObjects.FindAll(x => x.Name == Name && this.FolderId == x.FolderId).ToList();
                    matchType = MatchingType.FolderAndName;
                    // When the version has a model guid, the candidates are narrowed to entries
                    // with that guid, so an entry with the same name and folder but a different
                    // guid is dropped.
                    if (!string.IsNullOrEmpty(ModelGuid))
                    {
                        foundExisting = foundExisting.FindAll(x => x.Guid == ModelGuid);
                        matchType = MatchingType.GuidFolderAndName;
                    }
                }
            }
            else
            {
                // The non-IsBIM360 path ignores name and folder and compares only Id.
                foundExisting = documentObjects.FindAll(x => x.Id == this.Id);
                matchType = MatchingType.Id;
            }

            return new Tuple<List<SkyScraperApiModel>, MatchingType>(foundExisting, matchType);
        }

        /// <summary>
        /// Copies this item's derived values into a new builder. The folder id and path come from
        /// the arguments, not from FolderId.
        /// </summary>
        internal IBIM360ModelBuilder GetModelBuilder(string projectId, string folderId, string fullFolderPath, string mSize = "0")
        {
            var modelBuilder = BIM360ModelBuilder.GetBuilder(projectId, this.Id, this.Urn, this.Name, this.Region);
            modelBuilder.SetFolderDetails(folderId, fullFolderPath);
            modelBuilder.SetMimeType(this.MimeType);
            modelBuilder.SetGuids(this.ModelGuid, this.ProjectGuid);
            // A size of "0" or "" (for example, when no tip version is set) is replaced by mSize,
            // which itself defaults to "0".
            modelBuilder.SetSize((this.Size == "0" || this.Size == "")?mSize:this.Size);
            modelBuilder.SetVersionDates(this.VersionNumber, this.CreateTime, this.LastModifiedTime);
            modelBuilder.SetStorage(this.Storage);
            modelBuilder.SetDescription(this.Description);
            return modelBuilder;
        }

        /// <summary>
        /// Must be set before reading properties based on the item JSON, such as ExtensionType,
        /// Name or Urn.
        /// </summary>
        internal void SetItemJSON(JObject itemJson)
        {
            _itemJson = itemJson;
        }

        /// <summary>
        /// Enables the version-based properties. Passing null returns them to their defaults.
        /// </summary>
        internal void SetTipVersionJSON(JObject tipVersionJSON)
        {
            _tipVersionJson = tipVersionJSON;
        }

        /// <summary>
        /// Reads any path from the tip version, and returns "" when none is set.
        /// </summary>
        internal string GetFromVersion(string lookupV)
        {
            if (_tipVersionJson != null)
                return JSONUtils.LookupJSONValue(_tipVersionJson, lookupV, false);
            else
                return "";
        }
    }

    /// <summary>
    /// Static skip rules used while walking projects. True from a CanProcess method means keep the
    /// entry; true from IsDeletedOrInDeletedFolder means skip it.
    /// </summary>
    internal class JsonValidator
    {
        public static bool CanProcessFolder(ValidationFolderDetails validationFolderDetails, Log4NetExt logExt)
        {
            // Folders named "shared" or "consumed", compared case-insensitively, are skipped
            // unless ShowSharedConsumed is set.
            if ((!validationFolderDetails.ShowSharedConsumed) &&
                ((validationFolderDetails.FolderName.ToLower() == "shared") || 
                (validationFolderDetails.FolderName.ToLower() == "consumed")))
            {
                logExt.Debug($"Skip Shared consumed folder {validationFolderDetails.FolderName}.");
                return false;
            }

            // A full folder path for which ContainsGuid reports true is skipped; the debug message
            // labels these as deleted folders.
            if (validationFolderDetails.FullFolderName.ContainsGuid())
            {
                logExt.Debug($"Skip deleted folder with Guid in path {validationFolderDetails.FullFolderName}.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks in order: deleted, viewable, non-conforming name, file-type filter, then
        /// uploaded-file setting. The first failing check logs and returns false.
        /// </summary>
        internal static bool CanProcessContentsDocument(ValidationDetails validationDetails, ILog logExt)
        {

            if (validationDetails.jsonModelParser.IsDeleted)
            {
                logExt.Info($"Latest version of file {validationDetails.jsonModelParser.Name} is deleted.  Skipping...");
                return false;
            }

            if (validationDetails.jsonModelParser.IsViewable)
            {
                logExt.Debug($"Item {validationDetails.jsonModelParser.Name} is a viewable. Skipping.");
                return false;
            }


            if (validationDetails.jsonModelParser.IsNonConformingToNamingStandards)
            {
                logExt.Debug($"Item does not conform to naming standards. Skipping.");
                return false;
            }

            if (!validationDetails.searchParams.HasFileType(validationDetails.jsonModelParser.Name))
            {
                logExt.Debug($"Model {validationDetails.jsonModelParser.Name} does not fit file type filter. Skipping.");
                return false;
            }

            // Uploaded files are rejected only when the project's IncludeUploadedFiles(true)
            // returns false.
            if (!CanProcessUploadedDocument(validationDetails, logExt))
                return false;

            // Check for unknown Revit items and warn.  
            IsADifferentTypeOfRevitDocument(validationDetails, logExt);
                
            return true;
        }

        /// <summary>
        /// Returns true only for a .rvt file that is not a cloud model, not a cloud workshared
        /// model and not uploaded. CanProcessContentsDocument ignores the result, so this check
        /// only logs and never causes a skip.
        /// </summary>
        internal static bool IsADifferentTypeOfRevitDocument(ValidationDetails validationDetails, ILog logExt)
        {
            if (validationDetails.jsonModelParser.IsRevit)
            {
                if (!validationDetails.jsonModelParser.IsCloudModel && 
                    !validationDetails.jsonModelParser.IsCloudWorksharedModel && 
                    !validationDetails.jsonModelParser.IsUploadedDocument)
                {
                    logExt.Debug($"Model {validationDetails.jsonModelParser.Name} is a different Revit type = {validationDetails.jsonModelParser.ExtensionType}, {validationDetails.jsonModelParser.MimeType}.");
                    return true;
                }
                else
                {
                    logExt.Debug($"Model {validationDetails.jsonModelParser.Name} is a cloud or cloud workshared Revit type.");
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Items that are not uploaded always pass.
        /// </summary>
        internal static bool CanProcessUploadedDocument(ValidationDetails validationDetails, ILog logExt)
        {
            if (validationDetails.jsonModelParser.IsUploadedDocument)
            {
                if (!validationDetails.a360Project.IncludeUploadedFiles(true))
                {
                    logExt.Debug($"Model {validationDetails.jsonModelParser.Name} is an uploaded model.");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks the folder against the deleted cache, then the item's Id, then the item's own
        /// hidden flag. A hidden item is recorded in both caches, so later calls for the same Id
        /// stop at the second check.
        /// </summary>
        internal static bool IsDeletedOrInDeletedFolder(ValidationDetails validationDetails, 
                                                        BIM360ProjectSearchCache cachedSearchDetails,
                                                        BIM360AllProjectsDeletedItemsCache deletedItemsCache, 
                                                        ILog logExt)
        {
            // The folder lookup is skipped when FolderId is empty.
            if (!String.IsNullOrEmpty(validationDetails.jsonModelParser.FolderId) &&
                deletedItemsCache.IsDeleted(validationDetails.a360Project.Id, validationDetails.jsonModelParser.FolderId))
            {
                logExt.Debug($"File {validationDetails.jsonModelParser.Name} found in a deleted folder.  Skipping and will test again on full rescan...");
                return true;
            }
            else if (deletedItemsCache.IsDeleted(validationDetails.a360Project.Id, validationDetails.jsonModelParser.Id))
            {
                logExt.Debug($"File {validationDetails.jsonModelParser.Name} was seen as deleted.  Skipping and will test again on full rescan...");
                return true;
            }
            else if (validationDetails.jsonModelParser.IsDeleted)
            {
                // The search cache is keyed by "Name(Id)", the deleted-items cache by project id
                // and item Id.
                cachedSearchDetails.AddDeleted(validationDetails.jsonModelParser.Name + "(" + validationDetails.jsonModelParser.Id + ")", true);
                deletedItemsCache.AddDeleted(validationDetails.a360Project.Id, validationDetails.jsonModelParser.Id);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// A name passes only if it ends in "-root-folder" and the text before that suffix parses
        /// as a Guid. "-root-folder" alone leaves an empty prefix and fails, as does a plain name
        /// such as "Project Files".
        /// </summary>
        internal static bool IsRootFolder(string inputFolderName)
        {
            // The repository naming convention for root folders is a guid followed by
            // the literal "-root-folder", so that is what is tested here.

            if (string.IsNullOrEmpty(inputFolderName))
                return false;

            var rootFolderLabel = "-root-folder";

            // the part before rootFolderLabel must be a guid
            if (inputFolderName.EndsWith(rootFolderLabel))
            {
                return Guid.TryParse(inputFolderName.Substring(0, inputFolderName.Length - rootFolderLabel.Length), out Guid outGuid);
            }
            return false;
        }
    }
}
