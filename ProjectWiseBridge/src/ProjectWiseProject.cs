/*
 * Wraps one ProjectWise project record held in an unmanaged data buffer, reading each property
 * from that buffer the first time it is asked for and then caching it in a field. Constructors
 * select the buffer by name path, numeric ID, GUID or an existing buffer, and LoadFromProjectWise
 * stores it and preloads a few properties; the XML constructor instead builds documents and child
 * folders from an XmlElement. A mask of AADMSPROJF bits records which properties hold a value, and
 * Create sends the fields whose bit is set to aaApi_CreateProject2. Children, documents, document
 * sets and deleted items are fetched on first read through API select calls or
 * ProjectWiseSqlQuery, and recursive helpers walk the resulting tree for counts, XML output and
 * path matching.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Collections.Generic;

namespace ProjectWiseBridge
{
  public class ProjectWiseProject : ProjectWiseBase, IComparable
  {
    /// <summary>
    /// Unmanaged buffer that the lazy getters read from; IntPtr.Zero means no buffer is loaded, and
    /// the finalizer frees it when it is non-zero.
    /// </summary>
    private IntPtr _ipBuffer;
    /// <summary>
    /// One AADMSPROJF bit per mask-tracked property: a setter turns its bit on for any defined
    /// value and off for the undefined marker, and Create sends only the flagged fields.
    /// </summary>
    private AADMSPROJF _ulMask;
    private ProjectWiseProject _oParent;
    private AADMS_PROJECT_TYPE _eType;
    private int _lProjectID;
    private Guid _gProjectGuid;
    private string _sName;
    private string _sConvertedName;
    private string _sPath;
    private int _lVersionNo;
    private int _lManagerID;
    private int _lStorageID;
    private int _lCreatorID;
    private int _lUpdaterID;
    private int _lWorkflowID;
    private int _lStateID;
    private int _lArchiveID;
    private int _lIsParent;
    private string _sDesc;
    private string _sCode;
    private string _sVersion;
    private string _sCreateTime;
    private string _sUpdateTime;
    private int _lEnvironmentID;
    private int _lParentID;
    private int _lManagerType;
    private int _lAccess;
    private Guid _gParentProjectGuid;
    private int _lWorkspaceProfileID;
    private int _lComponentClassID;
    private int _lLocationID;
    private uint _ulFlags;
    private int _lComponentInstanceID;
    private int _lLocationSource;
    /// <summary>
    /// Null means not loaded yet, and the Children getter will query the server; an empty list
    /// means loaded with no children.
    /// </summary>
    private List<ProjectWiseProject> _listChildren;
    /// <summary>
    /// Filled on first read of DeletedChildren from the removed-items table, not from the API.
    /// </summary>
    private List<ProjectWiseProject> _listDeletedChildren;
    /// <summary>
    /// Keyed by document GUID, so a second document with the same GUID makes SortedList.Add throw.
    /// </summary>
    private SortedList<Guid, ProjectWiseDocument> _listDocuments;
    private SortedList<Guid, ProjectWiseDocument> _listDeletedDocuments;
    private SortedList<Guid, ProjectWiseDocumentSet> _listDocumentSets;

    /// <summary>
    /// Starts every property at the ProjectWise undefined marker, Guid.Empty or zero with an empty
    /// mask, so each lazy getter reads from the buffer on first use; every other constructor chains
    /// here first.
    /// </summary>
    public ProjectWiseProject(ProjectWise oLORRATIX) : base(oLORRATIX)
    {
      _ipBuffer = IntPtr.Zero;
      _ulMask = AADMSPROJF.NONE;

      _oParent = null;
      _eType = AADMS_PROJECT_TYPE.NONE;
      _lProjectID = ProjectWise.UndefinedNumeric;
      _gProjectGuid = Guid.Empty;
      _sName = ProjectWise.UndefinedString;
      _sConvertedName = ProjectWise.UndefinedString;
      _sPath = ProjectWise.UndefinedString;
      _lVersionNo = ProjectWise.UndefinedNumeric;
      _lManagerID = ProjectWise.UndefinedNumeric;
      _lStorageID = ProjectWise.UndefinedNumeric;
      _lCreatorID = ProjectWise.UndefinedNumeric;
      _lUpdaterID = ProjectWise.UndefinedNumeric;
      _lWorkflowID = ProjectWise.UndefinedNumeric;
      _lStateID = ProjectWise.UndefinedNumeric;
      _lArchiveID = ProjectWise.UndefinedNumeric;
      _lIsParent = ProjectWise.UndefinedNumeric;
      _sDesc = ProjectWise.UndefinedString;
      _sCode = ProjectWise.UndefinedString;
      _sVersion = ProjectWise.UndefinedString;
      _sCreateTime = ProjectWise.UndefinedString;
      _sUpdateTime = ProjectWise.UndefinedString;
      _lEnvironmentID = ProjectWise.UndefinedNumeric;
      _lParentID = ProjectWise.UndefinedNumeric;
      _lManagerType = ProjectWise.UndefinedNumeric;
      _lAccess = ProjectWise.UndefinedNumeric;
      _gParentProjectGuid = Guid.Empty;
      _lWorkspaceProfileID = ProjectWise.UndefinedNumeric;
      _lComponentClassID = ProjectWise.UndefinedNumeric;
      _lLocationID = ProjectWise.UndefinedNumeric;
      _ulFlags = 0;
      _lComponentInstanceID = ProjectWise.UndefinedNumeric;
      _lLocationSource = ProjectWise.UndefinedNumeric;

      _listChildren = null;
      _listDeletedChildren = null;
      _listDocuments = null;
      _listDeletedDocuments = null;
      _listDocumentSets = null;
    }

    /// <summary>
    /// Resolves the name path to an ID; a result of -1 gets one relogin and retry, and a second -1
    /// throws with the path in the message.
    /// </summary>
    public ProjectWiseProject(ProjectWise oLORRATIX, string sNamePath) : this(oLORRATIX)
    {
      int bvProjID = ProjectWiseAPI.aaApi_GetProjectIdByNamePath(sNamePath);

      if (bvProjID == -1)
      {
        //Somehow a ProjectWise login timeout has occurred, so attempt to relogin and try again
        LORRATIX.Relogin();
        bvProjID = ProjectWiseAPI.aaApi_GetProjectIdByNamePath(sNamePath);

        if (bvProjID == -1)
        {
          //Still got nothing, give up
          ProjectWiseAPI.aaApi_GetLastErrorDetail();
          throw new Exception("Invalid Project Path \"" + sNamePath + "\"");
        }
      }

      // The buffer can still be IntPtr.Zero after the retry; LoadFromProjectWise then stores the
      // zero buffer and returns without preloading anything.
      IntPtr bvProjectDataBuffer = ProjectWiseAPI.aaApi_SelectProjectDataBuffer(bvProjID);

      if (bvProjectDataBuffer == IntPtr.Zero)
      {
        //Somehow a ProjectWise login timeout has occurred, so attempt to relogin and try again
        LORRATIX.Relogin();
        bvProjectDataBuffer = ProjectWiseAPI.aaApi_SelectProjectDataBuffer(bvProjID);
      }

      LoadFromProjectWise(bvProjectDataBuffer);
    }

    /// <summary>
    /// Same single relogin-and-retry pattern as the name-path constructor, but starting from a
    /// known numeric ID.
    /// </summary>
    public ProjectWiseProject(ProjectWise oLORRATIX, int lProjectID) : this(oLORRATIX)
    {
      IntPtr bvProjectDataBuffer = ProjectWiseAPI.aaApi_SelectProjectDataBuffer(lProjectID);
      if (bvProjectDataBuffer == IntPtr.Zero)
      {
        //Somehow a ProjectWise login timeout has occurred, so attempt to relogin and try again
        LORRATIX.Relogin();
        bvProjectDataBuffer = ProjectWiseAPI.aaApi_SelectProjectDataBuffer(lProjectID);
      }

      LoadFromProjectWise(bvProjectDataBuffer);
    }

    /// <summary>
    /// Used by Children for each child: the parent is passed in and set directly, so it is not
    /// selected again from ParentID, and only ProjectID and Name are preloaded from the buffer.
    /// </summary>
    public ProjectWiseProject(ProjectWise oLORRATIX, ProjectWiseProject projParent, int lProjectID) : this(oLORRATIX)
    {
      IntPtr bvProjectDataBuffer = ProjectWiseAPI.aaApi_SelectProjectDataBuffer(lProjectID);
      if (bvProjectDataBuffer == IntPtr.Zero)
      {
        //Somehow a ProjectWise login timeout has occurred, so attempt to relogin and try again
        LORRATIX.Relogin();
        bvProjectDataBuffer = ProjectWiseAPI.aaApi_SelectProjectDataBuffer(lProjectID);
      }

      LoadFromProjectWise(projParent, bvProjectDataBuffer);
    }

    public ProjectWiseProject(ProjectWise oLORRATIX, IntPtr ipBuffer) : this(oLORRATIX)
    {
      // Stores the result of aaApi_DmsDataBufferCopy rather than the caller's pointer, so the
      // caller's buffer and the one this object's finalizer frees are separate.
      if (ipBuffer != IntPtr.Zero)
        _ipBuffer = ProjectWiseAPI.aaApi_DmsDataBufferCopy(IntPtr.Zero, ipBuffer, -1);
      else
        _ipBuffer = IntPtr.Zero;
      // With a zero input this returns at once and every property stays undefined.
      LoadFromProjectWise(_ipBuffer);
    }

    public ProjectWiseProject(ProjectWise oLORRATIX, Guid gProjectGuid) : this(oLORRATIX)
    {
      // The GUID is passed by ref because the API call takes it that way; the local parameter copy
      // is what gets passed.
      IntPtr bvProjectDataBuffer = ProjectWiseAPI.aaApi_GUIDSelectProjectDataBuffer(ref gProjectGuid);
      if (bvProjectDataBuffer == IntPtr.Zero)
      {
        //Somehow a ProjectWise login timeout has occurred, so attempt to relogin and try again
        LORRATIX.Relogin();
        bvProjectDataBuffer = ProjectWiseAPI.aaApi_GUIDSelectProjectDataBuffer(ref gProjectGuid);
      }

      LoadFromProjectWise(bvProjectDataBuffer);
    }

    /// <summary>
    /// Builds the tree from XML only: each Documents/Document element becomes a ProjectWiseDocument
    /// keyed by its DocGuid, and each Folders/Folder element becomes a child built by this same
    /// constructor. No buffer or ID is set.
    /// </summary>
    public ProjectWiseProject(ProjectWise oLORRATIX, XmlElement xmlProject) : this(oLORRATIX)
    {
      XmlNode xmlDocNode = xmlProject.SelectSingleNode("Documents");
      if (xmlDocNode != null)
      {
        // Assigning the list here keeps the Documents getter from calling AddDocuments; with
        // ProjectID undefined that call would add nothing anyway.
        Documents = new SortedList<Guid, ProjectWiseDocument>();
        XmlNodeList xmlDocList = xmlDocNode.SelectNodes("Document");
        foreach (XmlElement xmlDoc in xmlDocList)
        {
          ProjectWiseDocument bvDoc = new ProjectWiseDocument(oLORRATIX, xmlDoc);
          Documents.Add(bvDoc.DocGuid, bvDoc);
        }
      }
      XmlNode xmlProjNode = xmlProject.SelectSingleNode("Folders");
      if (xmlProjNode != null)
      {
        XmlNodeList xnlFolders = xmlProjNode.SelectNodes("Folder");
        foreach (XmlElement xmlProj in xnlFolders)
        {
          ProjectWiseProject bvProj = new ProjectWiseProject(oLORRATIX, xmlProj);
          // Children finds its list null and ProjectID undefined because there is no buffer, so it
          // creates an empty list without any API call, and each child is appended to it.
          this.Children.Add(bvProj);
        }
      }
    }

    /// <summary>
    /// Field-by-field copy: values are copied, but the parent and the child, document, document-set
    /// and deleted lists are the same references as in the source, so changes to those lists show
    /// in both objects. The buffer is left at zero, so only values already held in fields and the
    /// mask carry over.
    /// </summary>
    public ProjectWiseProject(ProjectWiseProject oProject) : this(oProject.LORRATIX)
    {
      _ipBuffer = IntPtr.Zero;
      _ulMask = oProject._ulMask;

      _oParent = oProject._oParent;
      _eType = oProject._eType;
      _lProjectID = oProject._lProjectID;
      _gProjectGuid = oProject._gProjectGuid;
      _sName = oProject._sName;
      _sConvertedName = oProject._sConvertedName;
      _sPath = oProject._sPath;
      _lVersionNo = oProject._lVersionNo;
      _lManagerID = oProject._lManagerID;
      _lStorageID = oProject._lStorageID;
      _lCreatorID = oProject._lCreatorID;
      _lUpdaterID = oProject._lUpdaterID;
      _lWorkflowID = oProject._lWorkflowID;
      _lStateID = oProject._lStateID;
      _lArchiveID = oProject._lArchiveID;
      _lIsParent = oProject._lIsParent;
      _sDesc = oProject._sDesc;
      _sCode = oProject._sCode;
      _sVersion = oProject._sVersion;
      _sCreateTime = oProject._sCreateTime;
      _sUpdateTime = oProject._sUpdateTime;
      _lEnvironmentID = oProject._lEnvironmentID;
      _lParentID = oProject._lParentID;
      _lManagerType = oProject._lManagerType;
      _lAccess = oProject._lAccess;
      _gParentProjectGuid = oProject._gParentProjectGuid;
      _lWorkspaceProfileID = oProject._lWorkspaceProfileID;
      _lComponentClassID = oProject._lComponentClassID;
      _lLocationID = oProject._lLocationID;
      _ulFlags = oProject._ulFlags;
      _lComponentInstanceID = oProject._lComponentInstanceID;
      _lLocationSource = oProject._lLocationSource;

      _listChildren = oProject._listChildren;
      _listDocuments = oProject._listDocuments;
      _listDocumentSets = oProject._listDocumentSets;
      _listDeletedChildren = oProject._listDeletedChildren;
      _listDeletedDocuments = oProject._listDeletedDocuments;
    }

    // this is an inplace copy....this object adopts the identity of the input object
    public void Copy(ProjectWiseProject oProject, bool bDeep)
    {
      Buffer = IntPtr.Zero;
      Mask = AADMSPROJF.NONE;

      // Manditory properties
      Buffer = (oProject.Buffer != IntPtr.Zero) ? ProjectWiseAPI.aaApi_DmsDataBufferCopy(IntPtr.Zero, oProject.Buffer, -1) : IntPtr.Zero;
      // The source mask is taken first; each setter below then sets or clears its own bit again
      // from the value it receives.
      Mask = oProject.Mask;
      ProjectID = oProject.ProjectID;
      ProjectGuid = oProject.ProjectGuid;

      Type = oProject.Type;
      Name = oProject.Name;
      ConvertedName = oProject.ConvertedName;
      FullPath = oProject.FullPath;
      VersionNo = oProject.VersionNo;
      ManagerID = oProject.ManagerID;
      StorageID = oProject.StorageID;
      WorkflowID = oProject.WorkflowID;
      StateID = oProject.StateID;
      ArchiveID = oProject.ArchiveID;

      Desc = oProject.Desc;
      Code = oProject.Code;
 
      EnvironmentID = oProject.EnvironmentID;
      ManagerType = oProject.ManagerType;
      Access = oProject.Access;
      WorkspaceProfileID = oProject.WorkspaceProfileID;
      ComponentClassID = oProject.ComponentClassID;
      LocationID = oProject.LocationID;
      Flags = oProject.Flags;
      ComponentInstanceID = oProject.ComponentInstanceID;
      LocationSource = oProject.LocationSource;

      // create a child set using this same technique
      if (bDeep)
      {
        // Each child copy is made, filled and stored in a new Children list for this object.
        _listChildren = new List<ProjectWiseProject>();
        // Reading oProject.Children may load the source's children from the server first. When
        // bDeep is false the current child list is left as it was.
        foreach (ProjectWiseProject oChildProj in oProject.Children)
        {
          ProjectWiseProject oProj;
          oProj = new ProjectWiseProject(LORRATIX);
          oProj.Copy(oChildProj, bDeep);
          _listChildren.Add(oProj);
        }
      }
    }

    /// <summary>
    /// Frees the data buffer this object holds. Buffers passed in through Buffer or
    /// LoadFromProjectWise are also freed here, so two objects sharing one buffer would both free
    /// it; Copy takes its own copy of the buffer.
    /// </summary>
    ~ProjectWiseProject()
    {
      if (Buffer != IntPtr.Zero)
      {
        ProjectWiseAPI.aaApi_DmsDataBufferFree(Buffer);
        Buffer = IntPtr.Zero;
      }
    }

    /// <summary>
    /// Setting this neither frees a previous buffer nor clears the mask or the cached fields, so
    /// values already read stay as they were.
    /// </summary>
    public IntPtr Buffer
    {
      get { return _ipBuffer;  }
      set { _ipBuffer = value; }
    }

    /// <summary>
    /// Loads through AddDocuments on first read; the list is assigned before loading, so one that
    /// ends up empty is kept and not reloaded. Setting it to null forces a reload on the next read.
    /// </summary>
    public SortedList<Guid, ProjectWiseDocument> Documents
    {
      get
      {
        if (_listDocuments == null)
        {
          _listDocuments = new SortedList<Guid, ProjectWiseDocument>();
          AddDocuments(_listDocuments);
        }
        return _listDocuments;
      }
      set { _listDocuments = value; }
    }

    /// <summary>
    /// Same load-once rule as Documents, filled by AddDocumentSets from a SQL query.
    /// </summary>
    public SortedList<Guid, ProjectWiseDocumentSet> DocumentSets
    {
      get
      {
        if (_listDocumentSets == null)
        {
          _listDocumentSets = new SortedList<Guid, ProjectWiseDocumentSet>();
          AddDocumentSets(_listDocumentSets);
        }
        return _listDocumentSets;
      }
      set { _listDocumentSets = value; }
    }

    /// <summary>
    /// This getter only creates an empty list and never fills it; AddDeletedDocuments is the method
    /// that fills a list of this type.
    /// </summary>
    public SortedList<Guid, ProjectWiseDocument> DeletedDocuments
    {
      get
      {
        if (_listDeletedDocuments == null)
        {
          _listDeletedDocuments = new SortedList<Guid, ProjectWiseDocument>();
        }
        return _listDeletedDocuments;
      }
      set { _listDeletedDocuments = value; }
    }

    /// <summary>
    /// Has no access modifier, so it is private to this class.
    /// </summary>
    AADMSPROJF Mask
    {
      get { return _ulMask;  }
      set { _ulMask = value; }
    }

    /// <summary>
    /// Read from the buffer while the TYPEID bit is clear. Because the setter clears the bit for
    /// NONE, a buffer whose type reads as NONE is read again on every access.
    /// </summary>
    public AADMS_PROJECT_TYPE Type
    {
      get
      {
        if ((Mask & AADMSPROJF.TYPEID) == 0)
        {
          Type = (AADMS_PROJECT_TYPE)(ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.TYPEID, 0));
        }
        return _eType;
      }
      set
      {
        _eType = value;
        Mask = value != AADMS_PROJECT_TYPE.NONE ? Mask | AADMSPROJF.TYPEID : Mask & ~AADMSPROJF.TYPEID;
      }
    }

    /// <summary>
    /// Reads the buffer only when the field is undefined, a buffer exists and the PROJECTID bit is
    /// clear, so with no buffer it returns UndefinedNumeric without an API call; Children,
    /// AddDocuments and AddDocumentSets test for that value to skip their queries.
    /// </summary>
    public int ProjectID
    {
      get
      {
        if (_lProjectID == ProjectWise.UndefinedNumeric && Buffer != IntPtr.Zero && (Mask & AADMSPROJF.PROJECTID) == 0)
        {
          ProjectID = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.USERPROJECTNO, 0);
        }
        return _lProjectID;
      }
      set
      {
        _lProjectID = value;
        Mask = (value != ProjectWise.UndefinedNumeric) ? (Mask | AADMSPROJF.PROJECTID) : (Mask & ~(AADMSPROJF.PROJECTID));
      }
    }

    /// <summary>
    /// Reading Type may fetch the type from the buffer first.
    /// </summary>
    public bool IsRichProject
    {
      get
      {
        return Type == AADMS_PROJECT_TYPE.RICH;
      }
    }

    /// <summary>
    /// Walks up through Parent until a project of type RICH is found, returning null at the top;
    /// each step up may load the parent from the server by its ParentID.
    /// </summary>
    public ProjectWiseProject RichProject
    {
      get 
      {
        if (Type == AADMS_PROJECT_TYPE.RICH)
          return this;
        else if (Parent != null)
          return Parent.RichProject;
        else
          return null;
      }
    }

    /// <summary>
    /// Read from the buffer while the GUID bit is clear; a Guid.Empty result clears the bit again,
    /// so it is read anew on the next access.
    /// </summary>
    public Guid ProjectGuid
    {
      get
      {
        if ((Mask & AADMSPROJF.GUID) == 0)
        {
          ProjectGuid = ProjectWiseAPI.aaApi_DmsDataBufferGetGuidProperty(Buffer, (int)AADMSPROJNAT.GUID, 0);
        }
        return _gProjectGuid;
      }
      set
      {
        _gProjectGuid = value;
        Mask = (value != Guid.Empty) ? (Mask | AADMSPROJF.GUID) : (Mask & ~AADMSPROJF.GUID);
      }
    }

    /// <summary>
    /// An UndefinedString result leaves the NAME bit clear, so the buffer is read again next time.
    /// </summary>
    public string Name
    {
      get
      {
        if ((Mask & AADMSPROJF.NAME) == 0)
        {
          Name = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, (int)AADMSPROJNAT.NAME, 0);
        }
        return _sName;
      }
      set
      {
        _sName = value;
        Mask = (value != ProjectWise.UndefinedString) ? (Mask | AADMSPROJF.NAME) : (Mask & ~AADMSPROJF.NAME);
      }
    }

    /// <summary>
    /// Built from Name when unset or empty by replacing '/' and ':' with '-', e.g. a Name of
    /// "A/B:C" gives "A-B-C". The result is cached, so a later change to Name does not update it.
    /// </summary>
    public string ConvertedName
    {
      get 
      {
        if (_sConvertedName == ProjectWise.UndefinedString || string.IsNullOrEmpty(_sConvertedName))
        {
          // no need to append the type...Since this is just a converted file path...let's keep it simple
          _sConvertedName = this.Name;
          _sConvertedName = _sConvertedName.Replace('/', '-');
          _sConvertedName = _sConvertedName.Replace(':', '-');
        }

        return _sConvertedName;
      }
      set
      {
        _sConvertedName = value;
      }
    }

    /// <summary>
    /// With a ProjectID the path comes from aaApi_GetProjectNamePath2 with '\' as separator and a
    /// 1024-character buffer; without one it is built from Parent.FullPath plus Name. The value is
    /// cached once built, and a leading backslash is added if missing, so "Root\Sub" becomes
    /// "\Root\Sub".
    /// </summary>
    public string FullPath
    {
      get
      {
        if (_sPath == ProjectWise.UndefinedString || string.IsNullOrEmpty(_sPath))
        {
          StringBuilder sb = new StringBuilder(1024);

          if (ProjectID != ProjectWise.UndefinedNumeric)
          {
            ProjectWiseAPI.aaApi_GetProjectNamePath2(ProjectID, false, '\\', sb, 1024);
            _sPath = sb.ToString();
          }
          else
          {
            // Each ancestor builds its own FullPath the same way, so this recurses up the parent
            // chain.
            _sPath = this.Parent.FullPath + "\\" + this.Name;
          }
        }
        // Runs on every read, so a value given through the setter also gets the leading backslash.
        if (!_sPath.StartsWith("\\"))
        {
          _sPath = "\\" + _sPath;
        }
        return _sPath;
      }
      set
      {
        _sPath = value;
      }
    }

    /// <summary>
    /// Built anew on each read by joining ConvertedName values from the root down with backslashes
    /// and no leading backslash: a root "Top" with a child "A/B" gives "Top\A-B". Reading Parent
    /// may load ancestors from the server.
    /// </summary>
    public string ConvertedPath
    {
      get
      {
        if (this.Parent == null)
          return this.ConvertedName;
        else
          return this.Parent.ConvertedPath + "\\" + this.ConvertedName;
      }
    }

    /// <summary>
    /// Loaded on first read from ParentID, where 0 and UndefinedNumeric mean no parent. Setting a
    /// non-null parent also sets ParentID to the parent's ProjectID; setting null leaves ParentID
    /// unchanged, so a later read can load the parent again.
    /// </summary>
    public ProjectWiseProject Parent
    {
      get
      {
        if (_oParent == null && ParentID != 0 && ParentID != ProjectWise.UndefinedNumeric)
        {
          Parent = new ProjectWiseProject(LORRATIX, ParentID);
        }
        return _oParent;
      }
      set
      {
        _oParent = value;
        if (_oParent != null)
        {
          ParentID = _oParent.ProjectID;
        }
      }
    }

    /// <summary>
    /// Lazy on the field value rather than a mask bit, so it is never sent by Create.
    /// </summary>
    public int VersionNo
    {
      get
      {
        if (_lVersionNo == ProjectWise.UndefinedNumeric)
        {
          VersionNo = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.VERSIONNO, 0);
        }
        return _lVersionNo;
      }
      set { _lVersionNo = value; }
    }

    /// <summary>
    /// Mask-tracked, so a value set here is sent by Create.
    /// </summary>
    public int ManagerID
    {
      get
      {
        if ((Mask & AADMSPROJF.MANAGERID) == 0)
        {
          ManagerID = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.MANAGERID, 0);
        }
        return _lManagerID;
      }
      set
      {
        _lManagerID = value;
        Mask = (value != ProjectWise.UndefinedNumeric) ? (Mask | AADMSPROJF.MANAGERID) : (Mask & ~AADMSPROJF.MANAGERID);
      }
    }

    /// <summary>
    /// Mask-tracked like ManagerID; setting UndefinedNumeric clears the bit and drops it from
    /// Create.
    /// </summary>
    public int StorageID
    {
      get
      {
        if ((Mask & AADMSPROJF.STORAGEID) == 0)
        {
          StorageID = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.STORAGEID, 0);
        }
        return _lStorageID;
      }
      set
      {
        _lStorageID = value;
        Mask = (value != ProjectWise.UndefinedNumeric) ? (Mask | AADMSPROJF.STORAGEID) : (Mask & ~AADMSPROJF.STORAGEID);
      }
    }

    /// <summary>
    /// Field-based like VersionNo: read from the buffer while the field is UndefinedNumeric, and
    /// not sent by Create.
    /// </summary>
    public int CreatorID
    {
      get
      {
        if (_lCreatorID == ProjectWise.UndefinedNumeric)
        {
          CreatorID = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.CREATOR, 0);
        }
        return _lCreatorID;
      }
      set { _lCreatorID = value; }
    }

    /// <summary>
    /// Same field-based rule as CreatorID; Copy does not carry it over.
    /// </summary>
    public int UpdaterID
    {
      get
      {
        if (_lUpdaterID == ProjectWise.UndefinedNumeric)
        {
          UpdaterID = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.UPDATER, 0);
        }
        return _lUpdaterID;
      }
      set { _lUpdaterID = value; }
    }

    /// <summary>
    /// Mask-tracked and sent by Create when the WORKFLOW bit is set.
    /// </summary>
    public int WorkflowID
    {
      get
      {
        if ((Mask & AADMSPROJF.WORKFLOW) == 0)
        {
          WorkflowID = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.WORKFLOW, 0);
        }
        return _lWorkflowID;
      }
      set
      {
        _lWorkflowID = value;
        Mask = (value != ProjectWise.UndefinedNumeric) ? (Mask | AADMSPROJF.WORKFLOW) : (Mask & ~AADMSPROJF.WORKFLOW);
      }
    }

    /// <summary>
    /// Field-based and copied by Copy, but not part of what Create sends.
    /// </summary>
    public int StateID
    {
      get
      {
        if (_lStateID == ProjectWise.UndefinedNumeric)
        {
          StateID = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.STATE, 0);
        }
        return _lStateID;
      }
      set { _lStateID = value; }
    }

    /// <summary>
    /// Field-based; an UndefinedNumeric read from the buffer leaves it to be read again on the next
    /// access.
    /// </summary>
    public int ArchiveID
    {
      get
      {
        if (_lArchiveID == ProjectWise.UndefinedNumeric)
        {
          ArchiveID = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.ARCHIVE, 0);
        }
        return _lArchiveID;
      }
      set { _lArchiveID = value; }
    }

    /// <summary>
    /// Field-based; an int from the buffer, not a bool, and not copied by Copy.
    /// </summary>
    public int IsParent
    {
      get
      {
        if (_lIsParent == ProjectWise.UndefinedNumeric)
        {
          IsParent = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.ISPARENT, 0);
        }
        return _lIsParent;
      }
      set { _lIsParent = value; }
    }

    /// <summary>
    /// Mask-tracked string; Create sends it when the DESC bit is set.
    /// </summary>
    public string Desc
    {
      get
      {
        if ((Mask & AADMSPROJF.DESC) == 0)
        {
          Desc = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, (int)AADMSPROJNAT.DESCRIPTION, 0);
        }
        return _sDesc;
      }
      set
      {
        _sDesc = value;
        Mask = (value != ProjectWise.UndefinedString) ? (Mask | AADMSPROJF.DESC) : (Mask & ~AADMSPROJF.DESC);
      }
    }

    /// <summary>
    /// Field-based string: copied by Copy but not sent by Create.
    /// </summary>
    public string Code
    {
      get
      {
        if (_sCode == ProjectWise.UndefinedString)
        {
          Code = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, (int)AADMSPROJNAT.CODE, 0);
        }
        return _sCode;
      }
      set { _sCode = value; }
    }

    /// <summary>
    /// The version text, separate from the numeric VersionNo; neither Copy nor Create uses it.
    /// </summary>
    public string Version
    {
      get
      {
        if (_sVersion == ProjectWise.UndefinedString)
        {
          Version = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, (int)AADMSPROJNAT.VERSION, 0);
        }
        return _sVersion;
      }
      set { _sVersion = value; }
    }

    /// <summary>
    /// Field-based; written to XML as the string read from the buffer, with no date parsing.
    /// </summary>
    public string CreateTime
    {
      get
      {
        if (_sCreateTime == ProjectWise.UndefinedString)
        {
          CreateTime = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, (int)AADMSPROJNAT.CREATETIME, 0);
        }
        return _sCreateTime;
      }
      set { _sCreateTime = value; }
    }

    /// <summary>
    /// Same field-based rule as CreateTime.
    /// </summary>
    public string UpdateTime
    {
      get
      {
        if (_sUpdateTime == ProjectWise.UndefinedString)
        {
          UpdateTime = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, (int)AADMSPROJNAT.UPDATETIME, 0);
        }
        return _sUpdateTime;
      }
      set { _sUpdateTime = value; }
    }

    /// <summary>
    /// Mask-tracked under the ENVID bit and sent by Create.
    /// </summary>
    public int EnvironmentID
    {
      get
      {
        if ((Mask & AADMSPROJF.ENVID) == 0)
        {
          EnvironmentID = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.ENVIRONMENTID, 0);
        }
        return _lEnvironmentID;
      }
      set
      {
        _lEnvironmentID = value;
        Mask = (value != ProjectWise.UndefinedNumeric) ? (Mask | AADMSPROJF.ENVID) : (Mask & ~AADMSPROJF.ENVID);
      }
    }

    /// <summary>
    /// Mask-tracked; also set by the Parent setter from the parent's ProjectID, and read by the
    /// Parent getter to load the parent.
    /// </summary>
    public int ParentID
    {
      get
      {
        if ((Mask & AADMSPROJF.PARENTID) == 0)
        {
          ParentID = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.PARENTID, 0);
        }
        return _lParentID;
      }
      set
      {
        _lParentID = value;
        Mask = (value != ProjectWise.UndefinedNumeric) ? (Mask | AADMSPROJF.PARENTID) : (Mask & ~AADMSPROJF.PARENTID);
      }
    }

    /// <summary>
    /// Mask-tracked under the MGRTYPE bit and sent by Create.
    /// </summary>
    public int ManagerType
    {
      get
      {
        if ((Mask & AADMSPROJF.MGRTYPE) == 0)
        {
          ManagerType = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.MANAGERTYPE, 0);
        }
        return _lManagerType;
      }
      set
      {
        _lManagerType = value;
        Mask = (value != ProjectWise.UndefinedNumeric) ? (Mask | AADMSPROJF.MGRTYPE) : (Mask & ~AADMSPROJF.MGRTYPE);
      }
    }

    /// <summary>
    /// Field-based, yet Create passes it as the second argument of aaApi_CreateProject2 every time,
    /// so reading it there may fetch it from the buffer first.
    /// </summary>
    public int Access
    {
      get
      {
        if (_lAccess == ProjectWise.UndefinedNumeric)
        {
          Access = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.ACCESS, 0);
        }
        return _lAccess;
      }
      set { _lAccess = value; }
    }

    /// <summary>
    /// Plain stored value with no buffer read; in this class only the copy constructor assigns it
    /// besides the initial Guid.Empty.
    /// </summary>
    public Guid ParentProjectGuid
    {
      get { return _gParentProjectGuid;  }
      set { _gParentProjectGuid = value; }
    }

    /// <summary>
    /// Mask-tracked under WSPACEPROFID and sent by Create.
    /// </summary>
    public int WorkspaceProfileID
    {
      get
      {
        if ((Mask & AADMSPROJF.WSPACEPROFID) == 0)
        {
          WorkspaceProfileID = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.WORKSPACEPROFILEID, 0);
        }
        return _lWorkspaceProfileID;
      }
      set
      {
        _lWorkspaceProfileID = value;
        Mask = (value != ProjectWise.UndefinedNumeric) ? (Mask | AADMSPROJF.WSPACEPROFID) : (Mask & ~AADMSPROJF.WSPACEPROFID);
      }
    }

    /// <summary>
    /// Mask-tracked under COMPONENT_CLASSID and sent by Create.
    /// </summary>
    public int ComponentClassID
    {
      get
      {
        if ((Mask & AADMSPROJF.COMPONENT_CLASSID) == 0)
        {
          ComponentClassID = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.COMPONENTCLASSID, 0);
        }
        return _lComponentClassID;
      }
      set
      {
        _lComponentClassID = value;
        Mask = (value != ProjectWise.UndefinedNumeric) ? (Mask | AADMSPROJF.COMPONENT_CLASSID) : (Mask & ~AADMSPROJF.COMPONENT_CLASSID);
      }
    }

    /// <summary>
    /// Field-based; copied by Copy but not sent by Create.
    /// </summary>
    public int LocationID
    {
      get
      {
        if (_lLocationID == ProjectWise.UndefinedNumeric)
        {
          LocationID = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.LOCATIONID, 0);
        }
        return _lLocationID;
      }
      set { _lLocationID = value; }
    }

    /// <summary>
    /// Uses zero as its unset marker, so a buffer value of zero is read again on each access; the
    /// API's int is cast to uint.
    /// </summary>
    public uint Flags
    {
      get
      {
        if (_ulFlags == 0)
        {
          Flags = (uint)ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.FLAGS, 0);
        }
        return _ulFlags;
      }
      set { _ulFlags = value; }
    }

    /// <summary>
    /// Mask-tracked under COMPONENT_INSTANCEID and sent by Create.
    /// </summary>
    public int ComponentInstanceID
    {
      get
      {
        if ((Mask & AADMSPROJF.COMPONENT_INSTANCEID) == 0)
        {
          ComponentInstanceID = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.COMPONENTINSTANCEID, 0);
        }
        return _lComponentInstanceID;
      }
      set
      {
        _lComponentInstanceID = value;
        Mask = (value != ProjectWise.UndefinedNumeric) ? (Mask | AADMSPROJF.COMPONENT_INSTANCEID) : (Mask & ~AADMSPROJF.COMPONENT_INSTANCEID);
      }
    }

    /// <summary>
    /// Field-based; copied by Copy but not sent by Create.
    /// </summary>
    public int LocationSource
    {
      get
      {
        if (_lLocationSource == ProjectWise.UndefinedNumeric)
        {
          LocationSource = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.LOCATIONSOURCE, 0);
        }
        return _lLocationSource;
      }
      set { _lLocationSource = value; }
    }

    public int ChildCount
    {
      get
      {
        // While the list is not loaded, returns the server's child count; the list is left
        // unloaded so Children still loads it. Every other case returns -1.
        if (_listChildren == null)
        {
          if (ProjectID != ProjectWise.UndefinedNumeric)
          {
            // Each read runs the server query again, since nothing here is cached.
            return ProjectWiseAPI.aaApi_SelectChildProjects(ProjectID);
          }
        }
        return -1;
      }
    }

    /// <summary>
    /// aaApi_SelectChildProjects returns the number of child projects selected, and
    /// aaApi_GetProjectId(i) reads the i-th selected ID; each child is then built with this project
    /// as its parent.
    /// </summary>
    public List<ProjectWiseProject> Children
    {
      get
      {
        if (_listChildren == null)
        {
          _listChildren = new List<ProjectWiseProject>();
          // With no ProjectID, for example an object built from XML, the empty list is kept and no
          // query runs.
          if (ProjectID != ProjectWise.UndefinedNumeric)
          {
            int lProjectsFound = ProjectWiseAPI.aaApi_SelectChildProjects(ProjectID);
            if (lProjectsFound == -1)
            {
              // On failure the list is set back to null so a later read tries again, and this read
              // returns an empty list.
              _listChildren = null;
              return new List<ProjectWiseProject>();
            }
            else
            {
              // All IDs are read before any child is built, so the per-child buffer selects in the
              // constructor run only after the index-based reads are done.
              int[] lChildIds = new int[lProjectsFound];
              for (int i = 0; i < lProjectsFound; i++)
              {
                lChildIds[i] = ProjectWiseAPI.aaApi_GetProjectId(i);
              }
              for (int i = 0; i < lProjectsFound; i++)
              {
                _listChildren.Add(new ProjectWiseProject(LORRATIX, this, lChildIds[i]));
              }
            }
          }
        }
        return _listChildren;
      }
      set { _listChildren = value; }
    }

    /// <summary>
    /// Loaded on first read with one SQL query on dms_remv for rows of object type 1 whose parent
    /// GUID is this project's; each row becomes a stub with only its GUID, Name and Parent set and
    /// no buffer.
    /// </summary>
    public List<ProjectWiseProject> DeletedChildren
    {
      get
      {
        if (_listDeletedChildren == null)
        {
          _listDeletedChildren = new List<ProjectWiseProject>();
          if (this.ProjectGuid != Guid.Empty)
          {
            // Bind columns take the GUID text, up to 64 characters, and the name, up to 256, in
            // that order, matching the two selected columns.
            AASQLBINDCOL[] sqlCols = { new AASQLBINDCOL((int)BINDTYPES.C_PCHAR, 64), new AASQLBINDCOL((int)BINDTYPES.C_PCHAR, 256) };
            string strSQL = "select to_char(o_objguid), o_name from dms_remv where o_objtype = 1 and o_parentguid = '" + this.ProjectGuid.ToString() + "'";
            ProjectWiseSqlQuery projSql = new ProjectWiseSqlQuery(LORRATIX, strSQL, sqlCols);
            string[,] results = projSql.GetResults();
            for (int i = 0; i < results.GetLength(0); i++)
            {
              ProjectWiseProject projDel = new ProjectWiseProject(LORRATIX);
              // new Guid throws FormatException for a result that is not in GUID format, which
              // ends the whole load.
              projDel.ProjectGuid = new Guid(results[i, 0]);
              // Setting Parent also gives the stub this project's ProjectID as its ParentID.
              projDel.Parent = this;
              projDel.Name = results[i, 1];
              _listDeletedChildren.Add(projDel);
            }
          }
        }
        return _listDeletedChildren;
      }
      set { _listDeletedChildren = value; }
    }

    int IComparable.CompareTo(object a)
    {
      // Orders by FullPath with the culture-sensitive, case-sensitive String.Compare; the cast
      // throws InvalidCastException for a non-project argument, and each comparison may build a
      // path through a server call.
      return String.Compare(this.FullPath, ((ProjectWiseProject)(a)).FullPath);
    }

    /// <summary>
    /// Returns 1 on success, LORRATIX.LastErrorId when the API reports failure, and -1 when an
    /// exception is thrown before a result is set. On success the new ID and GUID are read back
    /// into this object.
    /// </summary>
    public int Create()
    {
      int bvResult = -1;
      LORRATIXProjectCreateParameter bvParam = new LORRATIXProjectCreateParameter();
      try
      {
        bvParam._ulMask = Mask;

        if ((Mask & AADMSPROJF.PROJECTID) != 0) { bvParam._lProjectId = ProjectID;}
        if ((Mask & AADMSPROJF.ENVID) != 0) { bvParam._lEnvironmentId = EnvironmentID;}
        if ((Mask & AADMSPROJF.PARENTID) != 0) { bvParam._lParentId = ParentID;}
        if ((Mask & AADMSPROJF.STORAGEID) != 0) { bvParam._lStorageId = StorageID;}
        if ((Mask & AADMSPROJF.MANAGERID) != 0) { bvParam._lManagerId = ManagerID;}
        if ((Mask & AADMSPROJF.TYPEID) != 0) { bvParam._lTypeId = (int)Type;}
        if ((Mask & AADMSPROJF.WORKFLOW) != 0) { bvParam._lWorkflowId = WorkflowID;}
        if ((Mask & AADMSPROJF.NAME) != 0) { bvParam._sName = Name;}
        if ((Mask & AADMSPROJF.DESC) != 0) { bvParam._sDesc = Desc;}
        if ((Mask & AADMSPROJF.MGRTYPE) != 0) { bvParam._lManagerType = ManagerType;}
        if ((Mask & AADMSPROJF.WSPACEPROFID) != 0) { bvParam._lWorkspaceProfileId = WorkspaceProfileID;}
        if ((Mask & AADMSPROJF.COMPONENT_CLASSID) != 0) { bvParam._lComponentClassId = ComponentClassID;}
        if ((Mask & AADMSPROJF.COMPONENT_INSTANCEID) != 0) { bvParam._lComponentInstanceId = ComponentInstanceID;}
        // When PROJFLAGS is in the mask, the flag mask and flags sent are NONE and 0; the Flags
        // property itself is not passed.
        if ((Mask & AADMSPROJF.PROJFLAGS) != 0)
        {
          bvParam._uProjFlagMask = AADMSPROJF.NONE;
          bvParam._uProjFlags = 0;
        }

        // bvParam is passed by ref so the new project's ID and GUID can be read back from it on
        // success.
        if (!ProjectWiseAPI.aaApi_CreateProject2(ref bvParam, Access))
        {
          bvResult = LORRATIX.LastErrorId;
        }
        else
        {
          ProjectID = bvParam._lProjectId;
          ProjectGuid = bvParam._gProjectGuid;

          bvResult = 1;
        }
      }
      catch (Exception e)
      {
        string s = e.Message;
        Console.WriteLine("Caught exception - " + e);
      }

      // Any result other than 1 also prints the last error message to the console.
      if (bvResult != 1)
      {
        Console.WriteLine("Error = " + LORRATIX.LastErrorMessage);
      }
      return bvResult;
    }

    public int GetDescendentCount()
    {
      AASQLBINDCOL[] sqlCols = { new AASQLBINDCOL((int)BINDTYPES.C_PCHAR, 16) };
      // Hierarchical query starting at this project and following o_parentno links down; the
      // starting row is in count(*), so a project with two children and no deeper folders gives 3.
      string strSQL = "select to_char(count(*)) from dms_proj start with o_projectno = " + ProjectID.ToString() + " connect by o_parentno = prior o_projectno";
      ProjectWiseSqlQuery prjQuery = new ProjectWiseSqlQuery(LORRATIX, strSQL, sqlCols);
      return Convert.ToInt32(prjQuery.GetResults()[0, 0]);
    }

    public void AddDocuments(SortedList<Guid, ProjectWiseDocument> slDocList)
    {
      if (this.ProjectID != ProjectWise.UndefinedNumeric)
      {
        int count = ProjectWiseAPI.aaApi_SelectDocumentsByProjectId(this.ProjectID);
        // The count used is the one from aaApi_GetDocumentCount, replacing the value returned by
        // the select call.
        count = ProjectWiseAPI.aaApi_GetDocumentCount(this.ProjectID);
        for (int i = 0; i < count; ++i)
        {
          int lDocId = ProjectWiseAPI.aaApi_GetDocumentId(i);
          // Only positive IDs become documents; others are skipped.
          if (lDocId > 0)
          {
            // Each document gets its file name from the i-th selected row plus this project's ID,
            // GUID and FullPath; any failure for one document, including a duplicate DocGuid from
            // SortedList.Add, is caught and that document is skipped.
            try
            {
              ProjectWiseDocument bvDoc = new ProjectWiseDocument(LORRATIX);
              bvDoc.ProjectID = this.ProjectID;
              bvDoc.DocumentID = lDocId;
              bvDoc.FileName = ProjectWiseAPI.aaApi_GetDocumentStringProperty((int)AADMSDOCSTR.FILENAME, i);
              bvDoc.ProjGuid = this.ProjectGuid;
              bvDoc.ProjectPath = this.FullPath;
              slDocList.Add(bvDoc.DocGuid, bvDoc);
            }
            catch (Exception e)
            {
              string b = e.Message;
            }
          }
        }
      }
    }

    public void AddDeletedDocuments(SortedList<Guid, ProjectWiseDocument> slDocList)
    {
      if (this.ProjectGuid != Guid.Empty)
      {
        AASQLBINDCOL[] sqlCols = { new AASQLBINDCOL((int)BINDTYPES.C_PCHAR, 16) };
        string strSQL = "select to_char(count(*)) from dms_remv where o_objtype = 2";
        ProjectWiseSqlQuery docQuery = new ProjectWiseSqlQuery(LORRATIX, strSQL, sqlCols);
        string[,] results = docQuery.GetResults();

        AASQLBINDCOL[] subCols = { new AASQLBINDCOL((int)BINDTYPES.C_PCHAR, 64) };
        // Adds a stub for each dms_remv row of object type 2 under this project's GUID, holding
        // only the document GUID and this project's ID, GUID and path; a duplicate GUID makes Add
        // throw, and that is not caught here.
        string subSQL = "select to_char(o_objguid) from dms_remv where o_objtype = 2 and o_parentguid = '" + ProjectGuid.ToString() + "'";
        ProjectWiseSqlQuery subProjSql = new ProjectWiseSqlQuery(LORRATIX, subSQL, subCols);
        string[,] subResults = subProjSql.GetResults();

        for (int i = 0; i < subResults.GetLength(0); ++i)
        {
          ProjectWiseDocument bvDoc = new ProjectWiseDocument(LORRATIX);
          bvDoc.DocGuid = new Guid(subResults[i, 0]);
          bvDoc.ProjectID = this.ProjectID;
          bvDoc.ProjGuid = this.ProjectGuid;
          bvDoc.ProjectPath = this.FullPath;
          slDocList.Add(bvDoc.DocGuid, bvDoc);
        }
      }
    }

    public void AddDocumentSets(SortedList<Guid, ProjectWiseDocumentSet> slDocSets)
    {
      if (this.ProjectID != ProjectWise.UndefinedNumeric)
      {
        AASQLBINDCOL[] sqlCols = { new AASQLBINDCOL((int)BINDTYPES.C_PCHAR, 16) };
        // Selects set numbers from dms_set with o_typeno 2 and this project as the set's project;
        // each number builds a ProjectWiseDocumentSet keyed by SetDocGuid, so a duplicate key
        // throws.
        string strSQL = "select to_char(o_setno) from dms_set where o_typeno = 2 and o_setprojno = " + this.ProjectID.ToString();
        ProjectWiseSqlQuery setQuery = new ProjectWiseSqlQuery(LORRATIX, strSQL, sqlCols);
        string[,] results = setQuery.GetResults();
        for (int i = 0; i < results.GetLength(0); i++)
        {
          ProjectWiseDocumentSet bvSet = new ProjectWiseDocumentSet(LORRATIX, Convert.ToInt32(results[i, 0]));
          slDocSets.Add(bvSet.SetDocGuid, bvSet);
        }
      }
    }

    /// <summary>
    /// Adds children keyed by GUID, then recurses: a positive iDepth goes that many levels further,
    /// 0 stops after the direct children, and any negative value walks the whole subtree. iDepth 1
    /// returns children and grandchildren; a GUID already in slReturn makes Add throw.
    /// </summary>
    public void GetChildren(int iDepth, ref SortedList<Guid, ProjectWiseProject> slReturn)
    {
      foreach (ProjectWiseProject childProj in this.Children)
      {
        slReturn.Add(childProj.ProjectGuid, childProj);
        if (iDepth > 0)
        {
          childProj.GetChildren(iDepth - 1, ref slReturn);
        }
        else if (iDepth < 0)
        {
          childProj.GetChildren(iDepth, ref slReturn);
        }
      }
    }

    /// <summary>
    /// Same depth rule as GetChildren; the stubs have a ProjectGuid, so their own DeletedChildren
    /// query runs for deeper levels.
    /// </summary>
    public void GetDeletedChildren(int iDepth, ref SortedList<Guid, ProjectWiseProject> slReturn)
    {
      foreach (ProjectWiseProject childProj in this.DeletedChildren)
      {
        slReturn.Add(childProj.ProjectGuid, childProj);
        if (iDepth > 0)
        {
          childProj.GetDeletedChildren(iDepth - 1, ref slReturn);
        }
        else if (iDepth < 0)
        {
          childProj.GetDeletedChildren(iDepth, ref slReturn);
        }
      }
    }

    /// <summary>
    /// Counts descendant folders, not this one, by adding one per child plus that child's own
    /// count: two children, one with three children of its own, give 2 + 3 = 5. This loads the
    /// whole subtree from the server.
    /// </summary>
    public int GetProjectFolderCount()
    {
      int result = 0;
      foreach (ProjectWiseProject childProj in this.Children)
      {
        result += childProj.GetProjectFolderCount() + 1;
      }
      return result;
    }

    /// <summary>
    /// Counts documents whose extension is ".reflist" in any letter case, in this project and all
    /// descendants; a document with a null FileName is loaded first.
    /// </summary>
    public int GetProjectRefListCount()
    {
      int result = 0;
      foreach (KeyValuePair<Guid, ProjectWiseDocument> kvPair in this.Documents)
      {
        if (kvPair.Value.FileName == null)
          kvPair.Value.Load();
        if (Path.GetExtension(kvPair.Value.FileName).ToLower() == ".reflist")
          ++result;
      }
      foreach (ProjectWiseProject childProj in this.Children)
      {
        result += childProj.GetProjectRefListCount();
      }
      return result;
    }

    /// <summary>
    /// Stores the buffer as given, sets Parent, which also sets ParentID from the parent's
    /// ProjectID, and reads only ProjectID and Name; unlike the one-argument overload it does not
    /// test for a zero buffer.
    /// </summary>
    public void LoadFromProjectWise(ProjectWiseProject projParent, IntPtr ipBuffer)
    {
      Buffer = ipBuffer;
      Parent = projParent;
      ProjectID = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.USERPROJECTNO, 0);
      Name = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, (int)AADMSPROJNAT.NAME, 0);
    }

    /// <summary>
    /// A zero buffer returns with every property still undefined. Otherwise the ID, GUID, type,
    /// name and parent ID are preloaded, and each setter turns on its mask bit for a defined value.
    /// </summary>
    public void LoadFromProjectWise(IntPtr ipBuffer)
    {
      this.Buffer = ipBuffer;

      if (ipBuffer == IntPtr.Zero)
      {
        string error = this.LORRATIX.LastErrorMessage;
        return;
      }

      //Preload certain properties if needed
      ProjectID = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.USERPROJECTNO, 0);
      ProjectGuid = ProjectWiseAPI.aaApi_DmsDataBufferGetGuidProperty(Buffer, (int)AADMSPROJNAT.GUID, 0);
      Type = (AADMS_PROJECT_TYPE)(ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.TYPEID, 0));
      Name = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, (int)AADMSPROJNAT.NAME, 0);
      ParentID = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)AADMSPROJNAT.PARENTID, 0);
    }

    public XmlNode WriteXML(ProjectWiseXML bvXML, XmlNode xnParent)
    {
      // Writes only this project's own attributes, with no documents, document sets or children.
      return WriteXML(bvXML, xnParent, false, false, false);
    }

    /// <summary>
    /// Adds a Project node with its attributes under xnParent, and each attribute getter may read
    /// the buffer or query the server. Documents go under Documents, only version 0 unless
    /// bIncludeAllVersions, and sets under DocumentSets; children are written under Projects with
    /// the same options. Any exception is printed and null is returned.
    /// </summary>
    public XmlNode WriteXML(ProjectWiseXML bvXML, XmlNode xnParent, bool bIncludeChildren, bool bIncludeDocuments, bool bIncludeAllVersions)
    {
      try
      {
        XmlNode xmlProj = bvXML.AddNode(xnParent, "Project");
        bvXML.AddAttribute(xmlProj, "Name", this.Name.ToString());
        bvXML.AddAttribute(xmlProj, "ConvertedName", this.ConvertedName.ToString());
        bvXML.AddAttribute(xmlProj, "Path", this.FullPath.ToString());
        bvXML.AddAttribute(xmlProj, "ConvertedPath", this.ConvertedPath.ToString());
        bvXML.AddAttribute(xmlProj, "Desc", this.Desc.ToString());
        bvXML.AddAttribute(xmlProj, "ProjectID", this.ProjectID.ToString());
        bvXML.AddAttribute(xmlProj, "ProjectGuid", this.ProjectGuid.ToString());
        bvXML.AddAttribute(xmlProj, "Type", this.Type.ToString());
        bvXML.AddAttribute(xmlProj, "CreateTime", this.CreateTime.ToString());
        bvXML.AddAttribute(xmlProj, "UpdateTime", this.UpdateTime.ToString());

        if (bIncludeDocuments)
        {
          if (this.Documents.Count > 0)
          {
            XmlNode xmlDocs = bvXML.AddNode(xmlProj, "Documents");
            foreach (KeyValuePair<Guid, ProjectWiseDocument> docPair in this.Documents)
            {
              ProjectWiseDocument bvDoc = docPair.Value;
              // The Documents node is added whenever Documents is non-empty, even if the version
              // filter then writes none of them into it.
              if (bIncludeAllVersions || bvDoc.VersionNo == 0)
              {
                bvDoc.WriteXML(bvXML, xmlDocs);
              }
            }
          }
          if (this.DocumentSets.Count > 0)
          {
            XmlNode xmlDocSets = bvXML.AddNode(xmlProj, "DocumentSets");
            foreach (KeyValuePair<Guid, ProjectWiseDocumentSet> slPair in this.DocumentSets)
            {
              slPair.Value.WriteXML(bvXML, xmlDocSets);
            }
          }
        }

        if (bIncludeChildren && this.Children.Count > 0)
        {
          XmlNode xmlProjs = bvXML.AddNode(xmlProj, "Projects");
          foreach (ProjectWiseProject childProj in this.Children)
          {
            childProj.WriteXML(bvXML, xmlProjs, bIncludeChildren, bIncludeDocuments, bIncludeAllVersions);
          }
        }
        return xmlProj;
      }
      catch (Exception e)
      {
        string s = e.Message;
        Console.WriteLine("Caught exception - " + e);
        return null;
      }
    }

    /// <summary>
    /// Matches directoryElements from last to first against the ancestors, starting with the direct
    /// parent: each element must equal the ancestor's Name or Desc in any case. An element equal to
    /// "Documents" (exact case) returns true at once, and running out of ancestors returns false.
    /// {"Documents","A","B"} matches a parent named B under one named A; an empty array gives true.
    /// </summary>
    internal bool CheckParentMatching(string[] directoryElements)
    {
      bool bRet = true;
      ProjectWiseProject parentProject = this.Parent;
      foreach (string s in directoryElements.Reverse())
      {
        if (string.Equals(s, "Documents", StringComparison.Ordinal))
        {
          return true;
        }
        if (parentProject == null)
        {
          bRet = false;
          break;
        }
        if (!string.Equals(parentProject.Name, s, StringComparison.OrdinalIgnoreCase) && !string.Equals(parentProject.Desc, s, StringComparison.OrdinalIgnoreCase))
        {
          bRet = false;
          break;
        }
        parentProject = parentProject.Parent;
      }
      return bRet;
    }
  }
}
