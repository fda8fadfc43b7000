/*
 * Wraps a single document record held in a native data buffer that the ProjectWiseAPI calls
 * return, and copies its properties into managed fields. The constructors fill the instance from a
 * GUID, from project and document ids, from an XML element or from another instance.
 * LoadFromProjectWise reads every property out of the buffer at once. Several getters instead read
 * their value from the buffer on first use, whenever the field still holds its "not read" marker,
 * and the Buffer getter itself selects a buffer from ProjectID and DocumentID when none is held.
 * Create, the set and version queries, XML export and the check-out and check-in calls all work
 * from these fields. The attribute object is kept tied to the same ProjectID and DocumentID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace ProjectWiseBridge
{
	/// <summary>
	/// Each property is either a plain field or a lazily filled cache over Buffer. Reading a lazy
	/// property can therefore make a native call, and can select a new buffer when none is held
	/// yet.
	/// </summary>
	public class ProjectWiseDocument : ProjectWiseBase
	{
		/// <summary>
		/// Property ids passed as the second argument to the aaApi_DmsDataBufferGet*Property calls.
		/// Each one picks which document property is read from Buffer.
		/// </summary>
		private const int AADMS_DOCARG_DOCUMENT_ID           = 1;
		private const int AADMS_DOCARG_VERSION_NO            = 2;
		private const int AADMS_DOCARG_PROPOSAL_NO           = 3;
		private const int AADMS_DOCARG_CREATOR_ID            = 4;
		private const int AADMS_DOCARG_UPDATER_ID            = 5;
		private const int AADMS_DOCARG_USER_ID               = 6;
		private const int AADMS_DOCARG_SIZE                  = 7;
		private const int AADMS_DOCARG_FILE_TYPE             = 8;
		private const int AADMS_DOCARG_ITEM_TYPE             = 9;
		private const int AADMS_DOCARG_STORAGE_ID            = 10;
		private const int AADMS_DOCARG_SET_ID                = 11;
		private const int AADMS_DOCARG_SET_TYPE              = 12;
		private const int AADMS_DOCARG_WORKFLOW_ID           = 13;
		private const int AADMS_DOCARG_STATE_ID              = 14;
		private const int AADMS_DOCARG_APPLICATION_ID        = 15;
		private const int AADMS_DOCARG_DEPARTMENT_ID         = 16;
		private const int AADMS_DOCARG_ORIGINAL_NUMBER       = 18;
		private const int AADMS_DOCARG_IS_OUT_TO_ME          = 19;
		private const int AADMS_DOCARG_DOC_NAME              = 20;
		private const int AADMS_DOCARG_FILENAME              = 21;
		private const int AADMS_DOCARG_DESCRIPTION           = 22;
		private const int AADMS_DOCARG_VERSION               = 23;
		private const int AADMS_DOCARG_RECORD_CREATE         = 24;
		private const int AADMS_DOCARG_RECORD_UPDATE         = 25;
		private const int AADMS_DOCARG_DMSSTATUS             = 26;
		private const int AADMS_DOCARG_DMSDATE               = 27;
		private const int AADMS_DOCARG_NODE                  = 28;
		private const int AADMS_DOCARG_PROJECT_ID            = 29;
		private const int AADMS_DOCARG_ACCESS                = 30;
		private const int AADMS_DOCARG_IS_LOGICAL_SET_MASTER = 31;
		private const int AADMS_DOCARG_IS_REDLINE_MASTER     = 32;
		private const int AADMS_DOCARG_IS_REFERENCE_MASTER   = 33;
		private const int AADMS_DOCARG_HAS_FINAL_STATUS      = 35;
		private const int AADMS_DOCARG_MANAGER               = 36;
		private const int AADMS_DOCARG_FILE_UPDATER          = 37;
		private const int AADMS_DOCARG_LAST_RT_LOCKER        = 38;
		private const int AADMS_DOCARG_ITEM_FLAGS            = 39;
		private const int AADMS_DOCARG_LAST_FILE_UPDATE      = 40;
		private const int AADMS_DOCARG_LAST_RT_LOCK          = 41;
		private const int AADMS_DOCARG_MANAGETYPE            = 44;
		private const int AADMS_DOCARG_ISURL                 = 45;
		private const int AADMS_DOCARG_URLNAME               = 46;
		private const int AADMS_DOCARG_GUID                  = 47;
		private const int AADMS_DOCARG_PROJECT_GUID          = 48;
		private const int AADMS_DOCARG_ORIGINAL_GUID         = 49;
		private const int AADMS_DOCARG_WSPACE_PROF_ID        = 50;
		private const int AADMS_DOCARG_IS_3D_FILE            = 51;
		private const int AADMS_DOCARG_IS_2D_FILE            = 52;
		private const int AADMS_DOCARG_FILE_REVISION_LETTER  = 53;
		private const int AADMS_DOCARG_OVERLAPS              = 54;
		private const int AADMS_DOCARG_LOCATION_TAG          = 55;
		private const int AADMS_DOCARG_MIME_TYPE             = 56;
		private const int AADMS_DOCARG_LOCATION_SOURCE       = 58;
		/// <summary>
		/// Property ids for the set-selection getters. Children reads the member document GUID per
		/// row, and References reads the set id from row 0.
		/// </summary>
		private const int AADMS_SETARG_SETID                 = 1;
		private const int AADMS_SETARG_DOC_GUID              = 14;

		/// <summary>
		/// Native buffer handle. It stays zero until assigned or until the Buffer getter selects
		/// one, and the finalizer frees whatever it holds at the end.
		/// </summary>
		private IntPtr      _ipBuffer           = new IntPtr(0);
		private ProjectWiseProject      _pwProject          = null;

        /// <summary>
        /// Cached project path. While it equals ProjectWise.UndefinedString, the ProjectPath getter
        /// asks the API for the path and stores the result.
        /// </summary>
        private string          _sProjectPath       = ProjectWise.UndefinedString;
		/// <summary>
		/// Depth in the set hierarchy. A child built by Children gets its parent's Level plus one,
		/// so a document loaded directly stays at 0.
		/// </summary>
		private int             _lLevel             = 0;
        private int             _lDocumentID        = ProjectWise.UndefinedNumeric;
        private int             _lVersionNo         = ProjectWise.UndefinedNumeric;
        private int             _lProposalNo        = ProjectWise.UndefinedNumeric;
        private int             _lCreatorID         = ProjectWise.UndefinedNumeric;
        private int             _lUpdaterID         = ProjectWise.UndefinedNumeric;
        private int             _lUserID            = ProjectWise.UndefinedNumeric;
		/// <summary>
		/// Starts at 0, and the Size getter treats 0 as "not read". A document whose real size is 0
		/// is therefore looked up again on each read.
		/// </summary>
		private uint            _ulSize             = 0;
		private AADMS_FTYPE     _lFileType          = AADMS_FTYPE.UNKNOWN;
        private int             _lItemType          = ProjectWise.UndefinedNumeric;
        /// <summary>
        /// Passed to Create as the leave-out flag of the create request. No other code here reads
        /// it.
        /// </summary>
        private bool             _bKeepCheckedOut    = false;
        private int             _lStorageID         = ProjectWise.UndefinedNumeric;
        private int             _lSetID             = ProjectWise.UndefinedNumeric;
        private int             _lSetType           = ProjectWise.UndefinedNumeric;
        private int             _lWorkflowID        = ProjectWise.UndefinedNumeric;
        private int             _lStateID           = ProjectWise.UndefinedNumeric;
        private int             _lApplicationID     = ProjectWise.UndefinedNumeric;
        private int             _lDepartmentID      = ProjectWise.UndefinedNumeric;
        private int             _lOriginalNo        = ProjectWise.UndefinedNumeric;
        private int             _lIsOutToMe         = ProjectWise.UndefinedNumeric;
		private string          _sName              = ProjectWise.UndefinedString;
		private string          _sFileName          = ProjectWise.UndefinedString;
		private string          _sConvertedFileName = ProjectWise.UndefinedString;
		private string          _sDesc              = ProjectWise.UndefinedString;
		private string          _sVersion           = ProjectWise.UndefinedString;
		private string          _sCreateTime        = ProjectWise.UndefinedString;
		private string          _sUpdateTime        = ProjectWise.UndefinedString;
		private string          _sDMSStatus         = ProjectWise.UndefinedString;
		private string          _sDMSDate           = ProjectWise.UndefinedString;
		private string          _sNode              = ProjectWise.UndefinedString;
        private int             _lProjectID         = ProjectWise.UndefinedNumeric;
        private int             _lAccess            = ProjectWise.UndefinedNumeric;
        private int             _lIsLogialSetMaster = ProjectWise.UndefinedNumeric;
        private int             _lIsRedlineMaster   = ProjectWise.UndefinedNumeric;
        private int             _lIsRefMaster       = ProjectWise.UndefinedNumeric;
        private int             _lHasFinalStatus    = ProjectWise.UndefinedNumeric;
        private int             _lManager           = ProjectWise.UndefinedNumeric;
        private int             _lFileUpdateR       = ProjectWise.UndefinedNumeric;
        private int             _lLastRtLocker      = ProjectWise.UndefinedNumeric;
        private int             _lItemFlags         = ProjectWise.UndefinedNumeric;
		private string          _sFileUpdateTime    = ProjectWise.UndefinedString;
		private string          _sLastRtLockTime    = ProjectWise.UndefinedString;
        private int             _lMgrType           = ProjectWise.UndefinedNumeric;
		private string          _sIsURL             = ProjectWise.UndefinedString;
		private string          _sURLName           = ProjectWise.UndefinedString;
		/// <summary>
		/// Guid.Empty marks "not read" for DocGuid and ProjGuid, so their getters fetch from Buffer
		/// while the field is empty.
		/// </summary>
		private Guid            _gDocGuid           = Guid.Empty;
		private Guid            _gProjGuid          = Guid.Empty;
		private Guid            _gOrigGuid          = Guid.Empty;
        private int             _lWSpaceProfID      = ProjectWise.UndefinedNumeric;
        private int             _lIs3DFile          = ProjectWise.UndefinedNumeric;
        private int             _lIs2DFile          = ProjectWise.UndefinedNumeric;
		private string          _sFileRevision      = ProjectWise.UndefinedString;
        private int             _lOverlaps          = ProjectWise.UndefinedNumeric;
        private Guid            _gLocationID        = Guid.Empty;
		private string          _sMIMEType          = ProjectWise.UndefinedString;
        private int             _lLocationSource    = ProjectWise.UndefinedNumeric;

        /// <summary>
        /// Null means "not queried yet". Children and References build these lists on first access
        /// and then keep them until the setter replaces them.
        /// </summary>
        private List<ProjectWiseDocument> _listChildren       = null;
		private List<ProjectWiseDocumentSet> _listReferences     = null;
        /// <summary>
        /// Attribute definition tied to this document. The Attributes setter and the ProjectID and
        /// DocumentID setters keep its ids equal to this document's ids.
        /// </summary>
        private ProjectWiseAttributeDefinition _oAttributes        = null;

		/// <summary>
		/// Base constructor that every other constructor chains to. It puts every field into its
		/// "not read" state so that the lazy getters and LoadFromProjectWise start from the same
		/// markers.
		/// </summary>
		public ProjectWiseDocument(ProjectWise oLORRATIX) : base(oLORRATIX)
		{
			// Buffer and Project go through their setters here. Assigning zero means the first
			// Buffer read will select a buffer by ids.
			Buffer              = IntPtr.Zero;
			Project             = null;
			_sProjectPath       = ProjectWise.UndefinedString;
			_lLevel             = 0;
			_lDocumentID        = ProjectWise.UndefinedNumeric;
			_lVersionNo         = ProjectWise.UndefinedNumeric;
			_lProposalNo        = ProjectWise.UndefinedNumeric;
			_lCreatorID         = ProjectWise.UndefinedNumeric;
			_lUpdaterID         = ProjectWise.UndefinedNumeric;
			_lUserID            = ProjectWise.UndefinedNumeric;
			_ulSize             = 0;
			_lFileType          = AADMS_FTYPE.UNKNOWN;
			_lItemType          = ProjectWise.UndefinedNumeric;
			_bKeepCheckedOut    = false;
			_lStorageID         = ProjectWise.UndefinedNumeric;
			_lSetID             = ProjectWise.UndefinedNumeric;
			_lSetType           = ProjectWise.UndefinedNumeric;
			_lWorkflowID        = ProjectWise.UndefinedNumeric;
			_lStateID           = ProjectWise.UndefinedNumeric;
			_lApplicationID     = ProjectWise.UndefinedNumeric;
			_lDepartmentID      = ProjectWise.UndefinedNumeric;
			_lOriginalNo        = ProjectWise.UndefinedNumeric;
			_lIsOutToMe         = ProjectWise.UndefinedNumeric;
			_sName              = ProjectWise.UndefinedString;
			_sFileName          = ProjectWise.UndefinedString;
			_sConvertedFileName = ProjectWise.UndefinedString;
			_sDesc              = ProjectWise.UndefinedString;
			_sVersion           = ProjectWise.UndefinedString;
			_sCreateTime        = ProjectWise.UndefinedString;
			_sUpdateTime        = ProjectWise.UndefinedString;
			_sDMSStatus         = ProjectWise.UndefinedString;
			_sDMSDate           = ProjectWise.UndefinedString;
			_sNode              = ProjectWise.UndefinedString;
			_lProjectID         = ProjectWise.UndefinedNumeric;
			_lAccess            = ProjectWise.UndefinedNumeric;
			_lIsLogialSetMaster = ProjectWise.UndefinedNumeric;
			_lIsRedlineMaster   = ProjectWise.UndefinedNumeric;
			_lIsRefMaster       = ProjectWise.UndefinedNumeric;
			_lHasFinalStatus    = ProjectWise.UndefinedNumeric;
			_lManager           = ProjectWise.UndefinedNumeric;
			_lFileUpdateR       = ProjectWise.UndefinedNumeric;
			_lLastRtLocker      = ProjectWise.UndefinedNumeric;
			_lItemFlags         = ProjectWise.UndefinedNumeric;
			_sFileUpdateTime    = ProjectWise.UndefinedString;
			_sLastRtLockTime    = ProjectWise.UndefinedString;
			_lMgrType           = ProjectWise.UndefinedNumeric;
			_sIsURL             = ProjectWise.UndefinedString;
			_sURLName           = ProjectWise.UndefinedString;
			_gDocGuid           = Guid.Empty;
			_gProjGuid          = Guid.Empty;
			_gOrigGuid          = Guid.Empty;
			_lWSpaceProfID      = ProjectWise.UndefinedNumeric;
			_lIs3DFile          = ProjectWise.UndefinedNumeric;
			_lIs2DFile          = ProjectWise.UndefinedNumeric;
			_sFileRevision      = ProjectWise.UndefinedString;
			_lOverlaps          = ProjectWise.UndefinedNumeric;
			_gLocationID        = Guid.Empty;
			_sMIMEType          = ProjectWise.UndefinedString;
			_lLocationSource    = ProjectWise.UndefinedNumeric;
			_listChildren       = null;
			_listReferences     = null;
			_oAttributes        = null;
		}
		/// <summary>
		/// Loads a document by GUID. The buffer from aaApi_GUIDSelectDocumentDataBuffer becomes
		/// this instance's Buffer, and all fields are copied from it.
		/// </summary>
		public ProjectWiseDocument(ProjectWise oLORRATIX, Guid gGuid) : this(oLORRATIX)
		{
			// A ref argument is needed here, and gGuid is the parameter's own copy, so the
			// caller's value is not passed by reference.
			LoadFromProjectWise(ProjectWiseAPI.aaApi_GUIDSelectDocumentDataBuffer(ref gGuid));
		}
		/// <summary>
		/// Parses the string with new Guid(string), which throws FormatException on a malformed
		/// value, and then loads through the GUID constructor.
		/// </summary>
		public ProjectWiseDocument(ProjectWise oLORRATIX, string sInGuid) : this(oLORRATIX, new Guid(sInGuid))
		{
		}
		/// <summary>
		/// Selects the document buffer by project and document id, and copies every property out of
		/// it through LoadFromProjectWise.
		/// </summary>
		public ProjectWiseDocument(ProjectWise oLORRATIX, int lProjectID, int lDocumentID) : this(oLORRATIX)
        { 
			LoadFromProjectWise(ProjectWiseAPI.aaApi_SelectDocumentDataBuffer(lProjectID, lDocumentID));
		}
		/// <summary>
		/// Builds a partly filled document from three XML attributes, with no native lookup.
		/// XmlElement.GetAttribute returns an empty string for a missing attribute, so an empty
		/// Name or FileName falls back to the Buffer lookup when first read.
		/// </summary>
		public ProjectWiseDocument(ProjectWise oLORRATIX, XmlElement xmlDoc) : this(oLORRATIX)
		{
			Version     = xmlDoc.GetAttribute("VERSION");
			FileName    = xmlDoc.GetAttribute("WORKINGFILENAME");
			Name        = xmlDoc.GetAttribute("OBJCODE");
		}

		/// <summary>
		/// Copy constructor. Scalar fields are copied one by one. The Project, child list,
		/// reference list and attribute object are reference types, so the copy and the source
		/// share them.
		/// </summary>
		public ProjectWiseDocument(ProjectWiseDocument oCopy) : this(oCopy.LORRATIX)
		{
			// Reading oCopy.Buffer goes through its lazy getter. A source that holds no buffer yet
			// will select one by its ids before this test, and the else branch runs only when that
			// select also gives zero.
			if (oCopy.Buffer != IntPtr.Zero)
			{
				// The copy takes the result of aaApi_DmsDataBufferCopy rather than the source's
				// own pointer. The two finalizers are then not both handed the same pointer to
				// free.
				Buffer = ProjectWiseAPI.aaApi_DmsDataBufferCopy(IntPtr.Zero, oCopy.Buffer, -1);
			}
			else
			{
				Buffer = IntPtr.Zero;
			}
			// Shared reference: both instances point at the same project object.
			Project               = oCopy.Project;
			_sProjectPath         = oCopy._sProjectPath       ;
			_lLevel               = oCopy._lLevel             ;
			_lDocumentID          = oCopy._lDocumentID        ;
			_lVersionNo           = oCopy._lVersionNo         ;
			_lProposalNo          = oCopy._lProposalNo        ;
			_lCreatorID           = oCopy._lCreatorID         ;
			_lUpdaterID           = oCopy._lUpdaterID         ;
			_lUserID              = oCopy._lUserID            ;
			_ulSize               = oCopy._ulSize             ;
			_lFileType            = oCopy._lFileType          ;
			_lItemType            = oCopy._lItemType          ;
			_lStorageID           = oCopy._lStorageID         ;
			_lSetID               = oCopy._lSetID             ;
			_lSetType             = oCopy._lSetType           ;
			_lWorkflowID          = oCopy._lWorkflowID        ;
			_lStateID             = oCopy._lStateID           ;
			_lApplicationID       = oCopy._lApplicationID     ;
			_lDepartmentID        = oCopy._lDepartmentID      ;
			_lOriginalNo          = oCopy._lOriginalNo        ;
			_lIsOutToMe           = oCopy._lIsOutToMe         ;
			_sName                = oCopy._sName              ;
			_sFileName            = oCopy._sFileName          ;
			_sConvertedFileName   = oCopy._sConvertedFileName ;
			_sDesc                = oCopy._sDesc              ;
			_sVersion             = oCopy._sVersion           ;
			_sCreateTime          = oCopy._sCreateTime        ;
			_sUpdateTime          = oCopy._sUpdateTime        ;
			_sDMSStatus           = oCopy._sDMSStatus         ;
			_sDMSDate             = oCopy._sDMSDate           ;
			_sNode                = oCopy._sNode              ;
			_lProjectID           = oCopy._lProjectID         ;
			_lAccess              = oCopy._lAccess            ;
			_lIsLogialSetMaster   = oCopy._lIsLogialSetMaster ;
			_lIsRedlineMaster     = oCopy._lIsRedlineMaster   ;
			_lIsRefMaster         = oCopy._lIsRefMaster       ;
			_lHasFinalStatus      = oCopy._lHasFinalStatus    ;
			_lManager             = oCopy._lManager           ;
			_lFileUpdateR         = oCopy._lFileUpdateR       ;
			_lLastRtLocker        = oCopy._lLastRtLocker      ;
			_lItemFlags           = oCopy._lItemFlags         ;
			_sFileUpdateTime      = oCopy._sFileUpdateTime    ;
			_sLastRtLockTime      = oCopy._sLastRtLockTime    ;
			_lMgrType             = oCopy._lMgrType           ;
			_sIsURL               = oCopy._sIsURL             ;
			_sURLName             = oCopy._sURLName           ;
			_gDocGuid             = oCopy._gDocGuid           ;
			_gProjGuid            = oCopy._gProjGuid          ;
			_gOrigGuid            = oCopy._gOrigGuid          ;
			_lWSpaceProfID        = oCopy._lWSpaceProfID      ;
			_lIs3DFile            = oCopy._lIs3DFile          ;
			_lIs2DFile            = oCopy._lIs2DFile          ;
			_sFileRevision        = oCopy._sFileRevision      ;
			_lOverlaps            = oCopy._lOverlaps          ;
			_gLocationID          = oCopy._gLocationID        ;
			_sMIMEType            = oCopy._sMIMEType          ;
			_lLocationSource      = oCopy._lLocationSource    ;
			// Both lists are shared with the source. Adding to or clearing one instance's Children
			// or References changes the other's as well.
			_listChildren         = oCopy._listChildren       ;
			_listReferences       = oCopy._listReferences     ;
            // Assigned last, through the setter, so that it sees the ProjectID and DocumentID
            // already copied above. Because those ids match, the setter leaves the shared
            // attribute object's ids unchanged.
            Attributes  = oCopy.Attributes;
		}
		/// <summary>
		/// Frees the native buffer when the instance is collected, and zeroes the handle
		/// afterwards.
		/// </summary>
		~ProjectWiseDocument()
		{
			if (Buffer != IntPtr.Zero)
			{
				ProjectWiseAPI.aaApi_DmsDataBufferFree(Buffer);
				Buffer = IntPtr.Zero;
			}
		}

	    /// <summary>
	    /// Writes a fixed set of lines through the supplied delegate. Reading Name, Desc, Version,
	    /// VersionNo and FilePath can trigger lazy buffer reads and a project path lookup while
	    /// logging.
	    /// </summary>
	    public void OutputDetails(Action<string> log)
	    {
            log("File " + Name + " Details: ");
            log("  => Description : " + Desc);
            log("  => FullPath : "     + FilePath);
            log("  => Level : "        + Level.ToString());
            log("  => VersionNo : "    + VersionNo.ToString());
            log("  => Version : "      + Version);
            log("  => OriginalNo : "   + OriginalNo.ToString());
            log("  => DocGuid : "      + DocGuid.ToString());
        }

		/// <summary>
		/// Lazily selected native buffer. When none is held, it selects one from the current
		/// ProjectID and DocumentID, so those ids must be set before any lazy property is read on
		/// an instance that was not loaded.
		/// </summary>
		public IntPtr Buffer
		{
			get
			{
				if (_ipBuffer == IntPtr.Zero)
				{
                    // The selected handle is kept, so later lazy property reads reuse this buffer
                    // instead of selecting again.
                    _ipBuffer = ProjectWiseAPI.aaApi_SelectDocumentDataBuffer(ProjectID, DocumentID);
				}
				return _ipBuffer;
			}
			set
			{
				_ipBuffer = value;
			}
		}
		public ProjectWiseProject Project
		{
			get
			{
				return _pwProject;
			}
			set
			{
				_pwProject = value;
			}
		}
		/// <summary>
		/// Full project path for ProjectID. It is fetched once from the API with a backslash
		/// separator into a buffer of at most 1024 characters, then cached until set.
		/// </summary>
		public string ProjectPath
		{
			get
			{
				if (_sProjectPath == ProjectWise.UndefinedString)
				{
					char cSeparator = '\\';
					System.Text.StringBuilder strPath = new System.Text.StringBuilder(1024);
					// The result is written into strPath, and its content up to the first
					// terminator becomes the cached path.
					ProjectWiseAPI.aaApi_GetProjectNamePath2(ProjectID, false, cSeparator, strPath, 1024);
					_sProjectPath = strPath.ToString();
				}
				return _sProjectPath;
			}
			set
			{
				_sProjectPath = value;
			}
		}
		public int Level
		{
			get
			{
				return _lLevel;
			}
			set
			{
				_lLevel = value;
			}
		}
        /// <summary>
        /// Joins ProjectPath and FileName. It is used as the source file in Create and printed by
        /// OutputDetails.
        /// </summary>
        public string FilePath
        {
            get
            {
                try
                {
                    return Path.Combine(ProjectPath, FileName);
                }
                catch (ArgumentException)
                {
                    // Path.Combine throws ArgumentException when a part has characters it rejects.
                    // This fallback joins the parts by hand: forward slashes become backslashes,
                    // trailing backslashes are trimmed, and exactly one separator is added. For
                    // example, "A/B/" and "x.dgn" give "A\B\x.dgn".
                    return ProjectPath.Replace("/", "\\").TrimEnd('\\') + "\\" + FileName;
                }
            }
        }
		/// <summary>
		/// Setting the id also updates the attribute object, so saved attributes always target the
		/// document id currently held here.
		/// </summary>
		public int DocumentID
		{
			get
			{
				return _lDocumentID;
			}
            set
            {
                _lDocumentID = value;
                if (Attributes != null)
                {
                    Attributes.DocumentID = value;
                }
            }
		}
		/// <summary>
		/// Lazy pattern used by several getters: while the field still holds
		/// ProjectWise.UndefinedNumeric, the value is read from Buffer and cached. Once
		/// LoadFromProjectWise or the setter has stored a value, no further lookup happens.
		/// </summary>
		public int VersionNo
		{
			get
			{
				if (_lVersionNo == ProjectWise.UndefinedNumeric)
				{
					_lVersionNo = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_VERSION_NO, 0);
				}
				return _lVersionNo;
			}
			set
			{
				_lVersionNo = value;
			}
		}
		public int ProposalNo
		{
			get
			{
				if (_lProposalNo == ProjectWise.UndefinedNumeric)
				{
					_lProposalNo = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_PROPOSAL_NO, 0);
				}
				return _lProposalNo;
			}
			set
			{
				_lProposalNo = value;
			}
		}
		public int CreatorID
		{
			get
			{
				if (_lCreatorID == ProjectWise.UndefinedNumeric)
				{
					_lCreatorID = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_CREATOR_ID, 0);
				}
				return _lCreatorID;
			}
			set
			{
				_lCreatorID = value;
			}
		}
		/// <summary>
		/// Plain field with no lookup. It returns only what LoadFromProjectWise, the copy
		/// constructor or the setter stored, otherwise the "not read" marker.
		/// </summary>
		public int UpdaterID
		{
			get
			{
				return _lUpdaterID;
			}
			set
			{
				_lUpdaterID = value;
			}
		}
		public int UserID
		{
			get
			{
				return _lUserID;
			}
			set
			{
				_lUserID = value;
			}
		}
		/// <summary>
		/// Re-reads from Buffer while the cached size is 0 or matches the undefined marker. The
		/// native value is cast to uint, so for example a stored 1024 stays 1024.
		/// </summary>
		public uint Size
		{
			get
			{
				if ((_ulSize == ProjectWise.UndefinedNumeric) || (_ulSize == 0))
				{
					_ulSize = (uint)ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_SIZE, 0);
				}
				return _ulSize;
			}
			set
			{
				_ulSize = value;
			}
		}
		/// <summary>
		/// Plain field. LoadFromProjectWise casts the buffer's number to AADMS_FTYPE, and Create
		/// casts it back to int for the create request.
		/// </summary>
		public AADMS_FTYPE FileType
		{
			get
			{
				return _lFileType;
			}
			set
			{
				_lFileType = value;
			}
		}
		public int ItemType
		{
			get
			{
				return _lItemType;
			}
			set
			{
				_lItemType = value;
			}
		}
		/// <summary>
		/// Not read from the server. It only controls whether Create asks for the new document to
		/// be left checked out.
		/// </summary>
		public bool KeepCheckedOut
		{
			get
			{
				return _bKeepCheckedOut;
			}
			set
			{
				_bKeepCheckedOut = value;
			}
		}
		public int StorageID
		{
			get
			{
				return _lStorageID;
			}
			set
			{
				_lStorageID = value;
			}
		}
		/// <summary>
		/// Also overwritten by the References getter with the set id read from row 0 of the set
		/// selection.
		/// </summary>
		public int SetID
		{
			get
			{
				return _lSetID;
			}
			set
			{
				_lSetID = value;
			}
		}
		public int SetType
		{
			get
			{
				return _lSetType;
			}
			set
			{
				_lSetType = value;
			}
		}
		public int WorkflowID
		{
			get
			{
				return _lWorkflowID;
			}
			set
			{
				_lWorkflowID = value;
			}
		}
		public int StateID
		{
			get
			{
				return _lStateID;
			}
			set
			{
				_lStateID = value;
			}
		}
		public int ApplicationID
		{
			get
			{
				return _lApplicationID;
			}
			set
			{
				_lApplicationID = value;
			}
		}
		public int DepartmentID
		{
			get
			{
				return _lDepartmentID;
			}
			set
			{
				_lDepartmentID = value;
			}
		}
		public int OriginalNo
		{
			get
			{
				return _lOriginalNo;
			}
			set
			{
				_lOriginalNo = value;
			}
		}
		public int IsOutToMe
		{
			get
			{
				return _lIsOutToMe;
			}
			set
			{
				_lIsOutToMe = value;
			}
		}
		/// <summary>
		/// Uses IsNullOrEmpty rather than the undefined marker. A name set to an empty string is
		/// therefore replaced by the buffer's value on the next read; FileName and Desc follow the
		/// same rule.
		/// </summary>
		public string Name
		{
			get
			{
				if (String.IsNullOrEmpty(_sName))
				{
					_sName = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, AADMS_DOCARG_DOC_NAME, 0);
				}
				return _sName;
			}
			set
			{
				_sName = value;
			}
		}
		public string FileName
		{
			get
			{
				if (String.IsNullOrEmpty(_sFileName))
				{
					_sFileName = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, AADMS_DOCARG_FILENAME, 0);
				}
				return _sFileName;
			}
			set
			{
				_sFileName = value;
			}
		}
		public string ConvertedFileName
		{
			get
			{
				return _sConvertedFileName;
			}
			set
			{
				_sConvertedFileName = value;
			}
		}
		public string Desc
		{
			get
			{
				if (String.IsNullOrEmpty(_sDesc))
				{
					_sDesc = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, AADMS_DOCARG_DESCRIPTION, 0);
				}
				return _sDesc;
			}
			set
			{
				_sDesc = value;
			}
		}
		/// <summary>
		/// Only the exact undefined marker triggers a lookup. An empty version string, for example
		/// one taken from a missing XML attribute, stays as it is.
		/// </summary>
		public string Version
		{
			get
			{
				if (_sVersion == ProjectWise.UndefinedString)
				{
					_sVersion = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, AADMS_DOCARG_VERSION, 0);
				}
				return _sVersion;
			}
			set
			{
				_sVersion = value;
			}
		}
		/// <summary>
		/// Not lazy. It stays at its "not read" marker unless LoadFromProjectWise or the setter
		/// filled it, and WriteXML exports whatever it holds.
		/// </summary>
		public string Create_Time
		{
			get
			{
				return _sCreateTime;
			}
			set
			{
				_sCreateTime = value;
			}
		}
		/// <summary>
		/// Treats both the undefined marker and null as "not read", and in either case fetches the
		/// record update time from Buffer.
		/// </summary>
		public string Update_Time
		{
			get
			{
				if (_sUpdateTime == ProjectWise.UndefinedString || _sUpdateTime == null)
				{
					_sUpdateTime = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, AADMS_DOCARG_RECORD_UPDATE, 0);
				}
				return _sUpdateTime;
			}
			set
			{
				_sUpdateTime = value;
			}
		}
		public string DMSStatus
		{
			get
			{
				return _sDMSStatus;
			}
			set
			{
				_sDMSStatus = value;
			}
		}
		public string DMSDate
		{
			get
			{
				return _sDMSDate;
			}
			set
			{
				_sDMSDate = value;
			}
		}
		public string Node
		{
			get
			{
				return _sNode;
			}
			set
			{
				_sNode = value;
			}
		}
		/// <summary>
		/// Setting the project id also updates the attribute object's project id, in the same way
		/// as DocumentID.
		/// </summary>
		public int ProjectID
		{
			get
			{
				return _lProjectID;
			}
			set
			{
				_lProjectID = value;
                if (Attributes != null)
                {
                    Attributes.ProjectID = value;
                }
			}
		}
		public int Access
		{
			get
			{
				return _lAccess;
			}
			set
			{
				_lAccess = value;
			}
		}
		public int IsLogialSetMaster
		{
			get
			{
				return _lIsLogialSetMaster;
			}
			set
			{
				_lIsLogialSetMaster = value;
			}
		}
		public int IsRedlineMaster
		{
			get
			{
				return _lIsRedlineMaster;
			}
			set
			{
				_lIsRedlineMaster = value;
			}
		}
		public int IsRefMaster
		{
			get
			{
				return _lIsRefMaster;
			}
			set
			{
				_lIsRefMaster = value;
			}
		}
		public int HasFinalStatus
		{
			get
			{
				return _lHasFinalStatus;
			}
			set
			{
				_lHasFinalStatus = value;
			}
		}
		public int Manager
		{
			get
			{
				return _lManager;
			}
			set
			{
				_lManager = value;
			}
		}
		public int FileUpdateR
		{
			get
			{
				return _lFileUpdateR;
			}
			set
			{
				_lFileUpdateR = value;
			}
		}
		public int LastRtLocker
		{
			get
			{
				return _lLastRtLocker;
			}
			set
			{
				_lLastRtLocker = value;
			}
		}
		public int ItemFlags
		{
			get
			{
				return _lItemFlags;
			}
			set
			{
				_lItemFlags = value;
			}
		}
		public string FileUpdateTime
		{
			get
			{
				return _sFileUpdateTime;
			}
			set
			{
				_sFileUpdateTime = value;
			}
		}
		public string LastRtLockTime
		{
			get
			{
				return _sLastRtLockTime;
			}
			set
			{
				_sLastRtLockTime = value;
			}
		}
		public int MgrType
		{
			get
			{
				return _lMgrType;
			}
			set
			{
				_lMgrType = value;
			}
		}
		public string IsURL
		{
			get
			{
				return _sIsURL;
			}
			set
			{
				_sIsURL = value;
			}
		}
		public string URLName
		{
			get
			{
				return _sURLName;
			}
			set
			{
				_sURLName = value;
			}
		}
		/// <summary>
		/// Fetched from Buffer while the field is empty. GenerateURN reads the field directly and
		/// skips this lookup.
		/// </summary>
		public System.Guid DocGuid
		{
			get
			{
				if (_gDocGuid == Guid.Empty)
				{
					_gDocGuid = ProjectWiseAPI.aaApi_DmsDataBufferGetGuidProperty(Buffer, AADMS_DOCARG_GUID, 0);
				}
				return _gDocGuid;
			}
			set
			{
				_gDocGuid = value;
			}
		}
		/// <summary>
		/// Same lazy rule as DocGuid. GetVersions copies this value into each version it builds, so
		/// those versions need no lookup of their own.
		/// </summary>
		public System.Guid ProjGuid
		{
			get
			{
				if (_gProjGuid == Guid.Empty)
				{
					_gProjGuid = ProjectWiseAPI.aaApi_DmsDataBufferGetGuidProperty(Buffer, AADMS_DOCARG_PROJECT_GUID, 0);
				}
				return _gProjGuid;
			}
			set
			{
				_gProjGuid = value;
			}
		}
		public System.Guid OrigGuid
		{
			get
			{
				return _gOrigGuid;
			}
			set
			{
				_gOrigGuid = value;
			}
		}
		public int WSpaceProfID
		{
			get
			{
				return _lWSpaceProfID;
			}
			set
			{
				_lWSpaceProfID = value;
			}
		}
		public int Is3DFile
		{
			get
			{
				return _lIs3DFile;
			}
			set
			{
				_lIs3DFile = value;
			}
		}
		public int Is2DFile
		{
			get
			{
				return _lIs2DFile;
			}
			set
			{
				_lIs2DFile = value;
			}
		}
		public string FileRevision
		{
			get
			{
				return _sFileRevision;
			}
			set
			{
				_sFileRevision = value;
			}
		}
		public int Overlaps
		{
			get
			{
				return _lOverlaps;
			}
			set
			{
				_lOverlaps = value;
			}
		}
		public System.Guid LocationID
		{
			get
			{
				return _gLocationID;
			}
			set
			{
				_gLocationID = value;
			}
		}
		public string MIMEType
		{
			get
			{
				return _sMIMEType;
			}
			set
			{
				_sMIMEType = value;
			}
		}
		public int LocationSource
		{
			get
			{
				return _lLocationSource;
			}
			set
			{
				_lLocationSource = value;
			}
		}
		/// <summary>
		/// Member documents of this document's set, built on first access and cached. Assigning
		/// null through the setter forces a fresh query on the next read.
		/// </summary>
		public List<ProjectWiseDocument> Children
		{
			get
			{
				if (_listChildren == null)
				{
					_listChildren = new List<ProjectWiseDocument>();
					// The count is taken before the selection below, and the loop runs over
					// indexes 0 to iCount-1 of that selection.
					int iCount = ProjectWiseAPI.aaApi_GetSetCount(ProjectID,DocumentID,-1,-1);
					if (iCount > 0)
					{
						// This selection must come before the per-row GUID reads, because
						// aaApi_GetSetGuidProperty reads from the rows it selects.
						ProjectWiseAPI.aaApi_SelectSetReferences(ProjectID,DocumentID);
						for (int i = 0; i < iCount; i++)
						{
							try
							{
								// Each child is loaded in full by GUID through its own buffer. A
								// row that fails is logged and skipped, so the list can hold fewer
								// than iCount entries.
								Guid gDoc = ProjectWiseAPI.aaApi_GetSetGuidProperty(AADMS_SETARG_DOC_GUID,i);
								ProjectWiseDocument pwDoc = new ProjectWiseDocument(LORRATIX, gDoc);
								// Depth grows by one per level. Reading a child's own Children
								// then gives Level + 2, and so on down the hierarchy.
								pwDoc.Level = (Level + 1);
								_listChildren.Add(pwDoc);
							}
							catch (Exception e1)
							{
								// The exception and the ids and index involved are written to the
								// console, and the loop moves on to the next row.
								Console.WriteLine("Caught exception - " + e1);
								Console.WriteLine("ProjectID = " + ProjectID.ToString() + ", DocID = " + DocumentID.ToString() + ", i = " + i.ToString() + ", iCount = " + iCount.ToString() + ".");
							}
						}
					}
				}
				return _listChildren;
			}
			set
			{
				_listChildren = value;
			}
		}
		/// <summary>
		/// Replaces the caller's list with the versions of this document and returns the raw count
		/// from the version query. A negative count is returned with an empty list, and the list
		/// can be shorter than the count because rows with an id of 0 or less, or rows that throw,
		/// are skipped.
		/// </summary>
		public int GetVersions(ref List<ProjectWiseDocument> listVersions)
		{
			listVersions = new List<ProjectWiseDocument>();
			// Selects the version rows that aaApi_GetDocumentId(i) then reads by index.
			int iCount = ProjectWiseAPI.aaApi_SelectDocumentVersions(ProjectID, DocumentID);
			if (iCount >= 0)
			{
				for (int i = 0; i < iCount; i++)
				{
					int iVersionID = ProjectWiseAPI.aaApi_GetDocumentId(i);
					// Only positive ids are turned into documents.
					if (iVersionID > 0)
					{
						try
						{
							ProjectWiseDocument pwDoc = new ProjectWiseDocument(this.LORRATIX);
							// Each version gets only its ids, the project GUID and the cached
							// project path. Its other properties load lazily through its own
							// Buffer getter, which selects by this ProjectID and the version's
							// DocumentID.
							pwDoc.ProjectID      = ProjectID;
							pwDoc.DocumentID     = iVersionID;
							pwDoc.ProjGuid       = ProjGuid;
							pwDoc.ProjectPath    = ProjectPath;
							listVersions.Add(pwDoc);
						}
						catch (Exception)
						{
						}
					}
				}
			}
			// This is the query's count, not listVersions.Count.
			return iCount;
		}
		/// <summary>
		/// Reference sets of this document, built on first access and cached. The getter also
		/// replaces SetID as a side effect.
		/// </summary>
		public List<ProjectWiseDocumentSet> References
		{
			get
			{
				if (_listReferences == null)
				{
					_listReferences = new List<ProjectWiseDocumentSet>();
					int iCount = ProjectWiseAPI.aaApi_SelectSetReferences(ProjectID,DocumentID);
					// Takes the set id from row 0 of the selection made just above. Each
					// ProjectWiseDocumentSet is then built from that set id and a row index.
					SetID = ProjectWiseAPI.aaApi_GetSetNumericProperty(AADMS_SETARG_SETID,0);
					for (int i = 0; i < iCount; i++)
					{
						ProjectWiseDocumentSet pwDocSet = new ProjectWiseDocumentSet(LORRATIX,SetID,i);
						_listReferences.Add(pwDocSet);
					}
				}
				return _listReferences;
			}
			set
			{
				_listReferences = value;
			}
		}
        /// <summary>
        /// The setter binds the attribute object to this document by copying ProjectID and
        /// DocumentID onto it, and writes only the ids that differ.
        /// </summary>
        public ProjectWiseAttributeDefinition Attributes
        {
            get
            { 
                return _oAttributes;
            }
            set 
            {
                _oAttributes = value;
                if (_oAttributes != null)
                {
                    if (_oAttributes.ProjectID != ProjectID)
                    {
                        _oAttributes.ProjectID = ProjectID;
                    }
                    if (_oAttributes.DocumentID != DocumentID)
                    {
                        _oAttributes.DocumentID = DocumentID;
                    }
                }
            }
        }

		/// <summary>
		/// Creates this document on the server from the current properties. It returns 1 on
		/// success, Attributes.Save()'s result when attributes are saved, the last API error id on
		/// failure, or -666 when an exception is caught. Any result other than 1 also prints the
		/// last error message.
		/// </summary>
		public int Create()
		{
            int lReturn = -1;
			ProjectWiseDocumentCreateParameter createBuffer = new ProjectWiseDocumentCreateParameter();

            try
            {
			    ProjectWiseProject pwProject = new ProjectWiseProject(this.LORRATIX, this.ProjectID);
			    // The mask lists which request fields the create call should use, and the
			    // assignments below fill each of those fields.
			    createBuffer._ulMask           = AADOCCREM.FILE_TYPE | 
                                                 AADOCCREM.ITEM_TYPE | 
                                                 AADOCCREM.APPLICATION | 
                                                 AADOCCREM.DEPARTMENT | 
                                                 AADOCCREM.FILE_NAME | 
                                                 AADOCCREM.DESCRIPTION | 
                                                 AADOCCREM.STORAGE_ID | 
                                                 AADOCCREM.VERSION | 
                                                 AADOCCREM.FLAGS | 
                                                 AADOCCREM.WORKSPACE_PROFILE | 
                                                 AADOCCREM.ATTRIBUTE_ID | 
                                                 AADOCCREM.PROJECT_GUID | 
                                                 AADOCCREM.DOCUMENT_GUID | 
                                                 AADOCCREM.MIME_TYPE | 
                                                 AADOCCREM.HANDLED_RELATIONS | 
                                                 AADOCCREM.DOC_NAME;
			    createBuffer._lApplicationId   = ApplicationID;
			    createBuffer._iAttributeId     = -19561103;
			    createBuffer._lBufferSize      = 0;
			    createBuffer._sDesc            = Desc;
			    createBuffer._lDepartmentId    = DepartmentID;
			    // _gDocumentGuid and _lDocumentId are set before the call and read back from the
			    // struct after success to obtain the new document's identity.
			    createBuffer._gDocumentGuid    = Guid.Empty;
			    createBuffer._lDocumentId      = -19561103;
			    createBuffer._sFileName        = FileName;
			    createBuffer._lFileType        = (int)FileType;
			    createBuffer._ulFlags          = 0;
			    createBuffer._ulHandledRelations = 0;
			    createBuffer._lItemType        = ItemType;
			    // Set from KeepCheckedOut, so the caller chooses whether the document stays
			    // checked out after it is created.
			    createBuffer._bLeaveOut        = KeepCheckedOut;
			    createBuffer._sMimeType        = MIMEType;
			    createBuffer._sName            = Name;
			    createBuffer._gProjectGuid     = ProjGuid;
			    createBuffer._lProjectId       = ProjectID;
			    // The local file to upload is the path built from ProjectPath and FileName. This
			    // makes ProjectID and FileName both necessary before Create is called.
			    createBuffer._sSourceFile      = FilePath;
			    createBuffer._lStorageId       = StorageID;
			    createBuffer._sVersion         = Version;
			    createBuffer._sWorkingFile     = String.Empty;
			    createBuffer._lWorkspaceProfileId = WSpaceProfID;

                // The struct is passed by ref, so the call's output ids land back in createBuffer.
                if (ProjectWiseAPI.aaApi_CreateDocument2(ref createBuffer))
                {
		            // Assigned through the setter, so an attached attribute object is moved to the
		            // new document id before it is saved below.
		            DocumentID = createBuffer._lDocumentId;
		            DocGuid    = createBuffer._gDocumentGuid;
		            lReturn = 1;
		            // Attributes are saved only when an attribute object exists and holds at least
		            // one entry, and its return value then becomes Create's result.
		            if (Attributes != null && Attributes.Attributes.Count > 0)
		            {
			            lReturn = Attributes.Save();
		            }
                }
                else
                {
                    // On a false return, the error id recorded by the owning object becomes the
                    // result.
                    lReturn = this.LORRATIX.LastErrorId;
                }
            }
			catch (Exception e1)
			{
				// Any exception, including one from the ProjectWiseProject construction or the
				// lazy getters, yields -666.
				lReturn = -666;
				Console.WriteLine("Caught exception - " + e1);
			}
            // The last error message is printed for every result except 1, including a failing
            // Attributes.Save() result.
            if (lReturn != 1)
            {
                Console.WriteLine("Error = " + this.LORRATIX.LastErrorMessage);
            }
			return lReturn;
		}
		/// <summary>
		/// Reloads all properties by the document GUID. If _gDocGuid is still empty, the DocGuid
		/// getter first reads it from the current Buffer.
		/// </summary>
		public bool Load()
		{
            // A property cannot be passed by ref, so the GUID is copied into a local variable
            // first.
            Guid tempDocGuid = this.DocGuid;
			return LoadFromProjectWise(ProjectWiseAPI.aaApi_GUIDSelectDocumentDataBuffer(ref tempDocGuid));
		}
		/// <summary>
		/// Adopts ipBuffer as this document's buffer and copies every listed property out of it. It
		/// returns false if any read throws, in which case the fields read before the failure keep
		/// their new values.
		/// </summary>
		private bool LoadFromProjectWise(IntPtr ipBuffer)
		{
			bool bLoaded = true;

			try
			{
				// Assigned first because every read below goes through this.Buffer. The handle is
				// adopted, so the finalizer is what frees it.
				this.Buffer                = ipBuffer;
				// ProjectID and DocumentID go through their setters to keep an existing attribute
				// object in step. The other fields are written directly, so they bypass setter
				// side effects.
				this.ProjectID             = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_PROJECT_ID, 0);
				this.DocumentID            = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_DOCUMENT_ID, 0);
				// Stored straight into the fields, which means the DocGuid and ProjGuid getters
				// will not look these values up again.
				this._gDocGuid             = ProjectWiseAPI.aaApi_DmsDataBufferGetGuidProperty(Buffer, AADMS_DOCARG_GUID, 0);
				this._gProjGuid            = ProjectWiseAPI.aaApi_DmsDataBufferGetGuidProperty(Buffer, AADMS_DOCARG_PROJECT_GUID, 0);
				this._lUpdaterID           = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_UPDATER_ID, 0);
				this._lUserID              = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_USER_ID, 0);
				this._ulSize               = (uint)ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_SIZE, 0);
				this._lFileType            = (AADMS_FTYPE)ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_FILE_TYPE, 0);
				this._lItemType            = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_ITEM_TYPE, 0);
				this._lStorageID           = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_STORAGE_ID, 0);
				this._lSetID               = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_SET_ID, 0);
				this._lSetType             = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_SET_TYPE, 0);
				this._lWorkflowID          = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_WORKFLOW_ID, 0);
				this._lStateID             = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_STATE_ID, 0);
				this._lApplicationID       = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_APPLICATION_ID, 0);
				this._lDepartmentID        = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_DEPARTMENT_ID, 0);
				this._lOriginalNo          = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_ORIGINAL_NUMBER, 0);
				this._lIsOutToMe           = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_IS_OUT_TO_ME, 0);
				this._lVersionNo           = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_VERSION_NO, 0);
				this._sName                = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, AADMS_DOCARG_DOC_NAME, 0);
				this._sFileName            = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, AADMS_DOCARG_FILENAME, 0);
				this._sDesc                = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, AADMS_DOCARG_DESCRIPTION, 0);
				this._sVersion             = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, AADMS_DOCARG_VERSION, 0);
				this._sCreateTime          = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, AADMS_DOCARG_RECORD_CREATE, 0);
				this._sUpdateTime          = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, AADMS_DOCARG_RECORD_UPDATE, 0);
				this._sDMSStatus           = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, AADMS_DOCARG_DMSSTATUS, 0);
				this._sDMSDate             = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, AADMS_DOCARG_DMSDATE, 0);
				this._sNode                = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, AADMS_DOCARG_NODE, 0);
				this._lAccess              = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_ACCESS, 0);
				this._lIsLogialSetMaster   = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_IS_LOGICAL_SET_MASTER, 0);
				this._lIsRedlineMaster     = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_IS_REDLINE_MASTER, 0);
				this._lIsRefMaster         = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_IS_REFERENCE_MASTER, 0);
				this._lHasFinalStatus      = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_HAS_FINAL_STATUS, 0);
				this._lManager             = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_MANAGER, 0);
				this._lFileUpdateR         = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_FILE_UPDATER, 0);
				this._lLastRtLocker        = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_LAST_RT_LOCKER, 0);
				this._lItemFlags           = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_ITEM_FLAGS, 0);
				this._sFileUpdateTime      = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, AADMS_DOCARG_LAST_FILE_UPDATE, 0);
				this._sLastRtLockTime      = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, AADMS_DOCARG_LAST_RT_LOCK, 0);
				this._lMgrType             = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_MANAGETYPE, 0);
				this._sIsURL               = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, AADMS_DOCARG_ISURL, 0);
				this._sURLName             = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, AADMS_DOCARG_URLNAME, 0);
				this._gOrigGuid            = ProjectWiseAPI.aaApi_DmsDataBufferGetGuidProperty(Buffer, AADMS_DOCARG_ORIGINAL_GUID, 0);
				this._lWSpaceProfID        = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_WSPACE_PROF_ID, 0);
				this._lIs3DFile            = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_IS_3D_FILE, 0);
				this._lIs2DFile            = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_IS_2D_FILE, 0);
				this._sFileRevision        = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, AADMS_DOCARG_FILE_REVISION_LETTER, 0);
				this._lOverlaps            = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_OVERLAPS, 0);
				this._gLocationID          = ProjectWiseAPI.aaApi_DmsDataBufferGetGuidProperty(Buffer, AADMS_DOCARG_LOCATION_TAG, 0);
				this._sMIMEType            = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, AADMS_DOCARG_MIME_TYPE, 0);
				this._lLocationSource      = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, AADMS_DOCARG_LOCATION_SOURCE, 0);
				// A new attribute object for the loaded ids replaces any previous one. It is
				// written to the field directly, so the setter's id sync is not needed here.
				this._oAttributes          = new ProjectWiseAttributeDefinition(LORRATIX, ProjectID, DocumentID);
			}
			catch (Exception e1)
			{
				Console.WriteLine("Caught exception - " + e1);
				// On failure the buffer has already been adopted, so later lazy reads still go to
				// it.
				bLoaded = false;
			}
			return bLoaded;
		}
		/// <summary>
		/// Downloads the document into sWorkingFolder through the owning object, optionally
		/// together with XML, and passes null as the last argument.
		/// </summary>
		public void Get(string sWorkingFolder, bool bCreateXML) 
		{ 
			LORRATIX.DownloadDocument(this, sWorkingFolder, bCreateXML, null); 
		}
		/// <summary>
		/// Checks the document out into sWorkingFolder and returns the string produced by the
		/// owning object's CheckOutDocument.
		/// </summary>
		public string CheckOut(string sWorkingFolder) 
		{ 
			return LORRATIX.CheckOutDocument(this, sWorkingFolder, false); 
		}
		/// <summary>
		/// Passes this document to the owning object's CheckInDocument.
		/// </summary>
		public void CheckIn() 
		{ 
			LORRATIX.CheckInDocument(this); 
		}
		/// <summary>
		/// Passes this document to the owning object's FreeDocument.
		/// </summary>
		public void Free() 
		{ 
			LORRATIX.FreeDocument(this); 
		}
		/// <summary>
		/// Appends a "Document" node under xmlParent with the document's ids, names, version, times
		/// and size as attributes. It returns null, and logs the error, if any step throws,
		/// including a lazy getter.
		/// </summary>
		public XmlNode WriteXML(ProjectWiseXML bvXML, XmlNode xmlParent)
		{
			try
			{
				XmlNode docElem = bvXML.AddNode(xmlParent, "Document");
				bvXML.AddAttribute(docElem, "ProjectID", ProjectID.ToString());
				bvXML.AddAttribute(docElem, "DocumentID", DocumentID.ToString());
				bvXML.AddAttribute(docElem, "DocGuid", DocGuid.ToString());
				bvXML.AddAttribute(docElem, "ProjGuid", ProjGuid.ToString());
				bvXML.AddAttribute(docElem, "Name", Name);
				bvXML.AddAttribute(docElem, "FileName", FileName);
				bvXML.AddAttribute(docElem, "Desc", Desc);
				bvXML.AddAttribute(docElem, "Version", Version);
				// Create_Time has no lazy lookup, so it exports the "not read" marker unless the
				// document was loaded or the value was set.
				bvXML.AddAttribute(docElem, "CreateTime", Create_Time);
				bvXML.AddAttribute(docElem, "UpdateTime", Update_Time);
				// Size may re-query the buffer here when the cached size is 0.
				bvXML.AddAttribute(docElem, "Size", Size.ToString());
				return docElem;
			}
			catch (Exception e1)
			{
				Console.WriteLine("Caught exception - " + e1);
				return null;
			}
		}
		/// <summary>
		/// Builds an identifier from the owning object's data source name and the document GUID.
		/// Guid.ToString() gives the hyphenated form with no braces, so the braces here are
		/// literal. The field is read directly, so no lookup happens and an unloaded GUID is
		/// emitted as it stands.
		/// </summary>
		public string GenerateURN()
		{
			return "pw://" + LORRATIX.DataSourceName + "/Documents/D{" + _gDocGuid.ToString() + "}";
		}
	}
}
