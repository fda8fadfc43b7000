/*
 * Holds one member of a ProjectWise document set as plain fields and moves it between the native
 * API, this object and XML. Every instance starts with ids at ProjectWise.UndefinedNumeric,
 * strings at ProjectWise.UndefinedString and Guids empty. The id constructors then fill the fields
 * either from a set data buffer or, by index, from the set list the API last selected. Create
 * sends the parent, child, relation and transfer fields back to start a set or extend one.
 * WriteXML turns the fields into attributes of one DocumentSet node, and ProjectPath is looked up
 * on first read and cached.
 */
using System;

namespace ProjectWiseBridge
{
    /// <summary>
    /// All public properties are plain read/write wrappers over their fields and make no API call,
    /// so a caller can fill ParentProjectId, ChildItemId and the rest by hand before calling
    /// Create.
    /// </summary>
    public class ProjectWiseDocumentSet : ProjectWiseBase
    {
        /// <summary>
        /// Handle returned by aaApi_SelectSetDataBuffer; inside this class only the single-id load
        /// assigns it, so objects built any other way keep IntPtr.Zero unless a caller sets Buffer.
        /// </summary>
        private IntPtr _pBuffer;
        private Int32 _lSetId;
        private Int32 _lMemberId;
        private Int32 _lType;
        private Int32 _lParentProjectId;
        private Int32 _lParentItemId;
        private Int32 _lChildProjectId;
        private Int32 _lChildItemId;
        private Int32 _lRelation;
        private string _sTransfer;
        private Int32 _lSetProjectId;
        private Int32 _lSetItemId;
        private Guid _gSetDocGuid;
        private Guid _gParentDocGuid;
        private Guid _gChildDocGuid;
        /// <summary>
        /// Cache behind ProjectPath, which has no setter; UndefinedString marks it as not fetched
        /// yet.
        /// </summary>
        private string _sProjectPath;

        /// <summary>
        /// Sets every field to its undefined marker; the loading constructors chain here first, so
        /// a field a load does not touch, such as Buffer on the index path, keeps that marker.
        /// </summary>
        public ProjectWiseDocumentSet(ProjectWise oLORRATIX) : base(oLORRATIX)
        {
            _pBuffer = System.IntPtr.Zero;
            _lSetId = ProjectWise.UndefinedNumeric;
            _lMemberId = ProjectWise.UndefinedNumeric;
            _lType = ProjectWise.UndefinedNumeric;
            _lParentProjectId = ProjectWise.UndefinedNumeric;
            _lParentItemId = ProjectWise.UndefinedNumeric;
            _lChildProjectId = ProjectWise.UndefinedNumeric;
            _lChildItemId = ProjectWise.UndefinedNumeric;
            _lRelation = ProjectWise.UndefinedNumeric;
            _sTransfer = ProjectWise.UndefinedString;
            _lSetProjectId = ProjectWise.UndefinedNumeric;
            _lSetItemId = ProjectWise.UndefinedNumeric;
            _gSetDocGuid = Guid.Empty;
            _gParentDocGuid = Guid.Empty;
            _gChildDocGuid = Guid.Empty;
            _sProjectPath = ProjectWise.UndefinedString;
        }

        /// <summary>
        /// Wraps the buffer load; a failure is printed to the console with the full exception and
        /// rethrown, so construction fails instead of returning a partly filled object.
        /// </summary>
        public ProjectWiseDocumentSet(ProjectWise oLORRATIX, int lSetId) : this(oLORRATIX)
        {
            try
            {
                LoadFromProjectWise(lSetId);
            }
            catch (Exception e)
            {
                string msg = e.Message;
                Console.WriteLine($"Failure creating CBVPWDocumentSet - {e}");
                throw;
            }
        }

        /// <summary>
        /// Loads member iIndex from the API's current set list: the reads take only a property id
        /// and an index, so they depend on whichever set list was last selected, and iSetID is only
        /// stored into SetId.
        /// </summary>
        public ProjectWiseDocumentSet(ProjectWise oLORRATIX, int iSetID, int iIndex) : this(oLORRATIX)
        {
            try
            {
                LoadFromProjectWise(iSetID, iIndex);
            }
            catch (Exception e)
            {
                string msg = e.Message;
                Console.WriteLine($"Failure creating CBVPWDocumentSet - {e}");
                throw;
            }
        }

        public IntPtr Buffer { get => _pBuffer; set => _pBuffer = value; }
        public Int32 SetId { get => _lSetId; set => _lSetId = value; }
        public Int32 MemberId { get => _lMemberId; set => _lMemberId = value; }
        public Int32 Type { get => _lType; set => _lType = value; }
        public Int32 ParentProjectId { get => _lParentProjectId; set => _lParentProjectId = value; }
        public Int32 ParentItemId { get => _lParentItemId; set => _lParentItemId = value; }
        public Int32 ChildProjectId { get => _lChildProjectId; set => _lChildProjectId = value; }
        public Int32 ChildItemId { get => _lChildItemId; set => _lChildItemId = value; }
        public Int32 Relation { get => _lRelation; set => _lRelation = value; }
        public string Transfer { get => _sTransfer; set => _sTransfer = value; }
        public Int32 SetProjectId { get => _lSetProjectId; set => _lSetProjectId = value; }
        public Int32 SetItemId { get => _lSetItemId; set => _lSetItemId = value; }
        public Guid SetDocGuid { get => _gSetDocGuid; set => _gSetDocGuid = value; }
        public Guid ParentDocGuid { get => _gParentDocGuid; set => _gParentDocGuid = value; }
        public Guid ChildDocGuid { get => _gChildDocGuid; set => _gChildDocGuid = value; }

        /// <summary>
        /// The numbers passed are the API's set property ids, as named in the inline comments.
        /// Every value comes from row 0 of the buffer, so only the first row of the selected set is
        /// taken. Exceptions are logged and passed on to the constructor.
        /// </summary>
        bool LoadFromProjectWise(int lSetId)
        {
            bool bResult = true;
            try
            {
                Buffer = ProjectWiseAPI.aaApi_SelectSetDataBuffer(lSetId);

                // SetId is overwritten with the id the buffer reports for its first row, not kept
                // as the lSetId argument.
                SetId = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)SET_PROP.ID, 0);
                MemberId = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)SET_PROP.MEMBERID, 0);
                Type = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)SET_PROP.TYPE, 0);
                ParentProjectId = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)SET_PROP.PARENT_PROJECTID, 0);
                ParentItemId = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)SET_PROP.PARENT_ITEMID, 0);
                ChildProjectId = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)SET_PROP.CHILD_PROJECTID, 0);
                ChildItemId = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)SET_PROP.CHILD_ITEMID, 0);
                Relation = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)SET_PROP.RELATION, 0);

                SetProjectId = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)SET_PROP.SET_PROJECTID, 0);
                SetItemId = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(Buffer, (int)SET_PROP.SET_ITEMID, 0);
                Transfer = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(Buffer, (int)SET_PROP.TRANSFER, 0);

                SetDocGuid = ProjectWiseAPI.aaApi_DmsDataBufferGetGuidProperty(Buffer, (int)SET_PROP.SDOCGUID, 0);

                ParentDocGuid = ProjectWiseAPI.aaApi_DmsDataBufferGetGuidProperty(Buffer, (int)SET_PROP.PDOCGUID, 0);

                ChildDocGuid = ProjectWiseAPI.aaApi_DmsDataBufferGetGuidProperty(Buffer, (int)SET_PROP.CDOCGUID, 0);
            }
            catch (Exception e)
            {
                string msg = e.Message;
                Console.WriteLine($"Caught exception - {e}");
                throw;
            }
            return bResult;
        }

        /// <summary>
        /// Fills the same fields as the buffer load, except that SetId comes from iSetID because no
        /// ID property is read, and Buffer stays as it was. The result is true whenever the method
        /// returns; failure shows only as the rethrown exception.
        /// </summary>
        bool LoadFromProjectWise(int iSetID, int iIndex)
        {
            bool bResult = true;
            try
            {
                SetId = iSetID;

                MemberId = ProjectWiseAPI.aaApi_GetSetNumericProperty((int)SET_PROP.MEMBERID, iIndex);
                Type = ProjectWiseAPI.aaApi_GetSetNumericProperty((int)SET_PROP.TYPE, iIndex);
                ParentProjectId = ProjectWiseAPI.aaApi_GetSetNumericProperty((int)SET_PROP.PARENT_PROJECTID, iIndex);
                ParentItemId = ProjectWiseAPI.aaApi_GetSetNumericProperty((int)SET_PROP.PARENT_ITEMID, iIndex);
                ChildProjectId = ProjectWiseAPI.aaApi_GetSetNumericProperty((int)SET_PROP.CHILD_PROJECTID, iIndex);
                ChildItemId = ProjectWiseAPI.aaApi_GetSetNumericProperty((int)SET_PROP.CHILD_ITEMID, iIndex);
                Relation = ProjectWiseAPI.aaApi_GetSetNumericProperty((int)SET_PROP.RELATION, iIndex);

                SetProjectId = ProjectWiseAPI.aaApi_GetSetNumericProperty((int)SET_PROP.SET_PROJECTID, iIndex);
                SetItemId = ProjectWiseAPI.aaApi_GetSetNumericProperty((int)SET_PROP.SET_ITEMID, iIndex);
                Transfer = ProjectWiseAPI.aaApi_GetSetStringProperty((int)SET_PROP.TRANSFER, iIndex);

                SetDocGuid = ProjectWiseAPI.aaApi_GetSetGuidProperty((int)SET_PROP.SDOCGUID, iIndex);
                ParentDocGuid = ProjectWiseAPI.aaApi_GetSetGuidProperty((int)SET_PROP.PDOCGUID, iIndex);
                ChildDocGuid = ProjectWiseAPI.aaApi_GetSetGuidProperty((int)SET_PROP.CDOCGUID, iIndex);
            }
            catch (Exception e)
            {
                string msg = e.Message;
                Console.WriteLine($"Caught exception - {e}");
                throw;
            }
            return bResult;
        }

        /// <summary>
        /// iSetId is both input and output. When it equals UndefinedNumeric, aaApi_CreateLSet
        /// builds a new set from the parent and child fields and writes the new id back through the
        /// ref. Otherwise aaApi_AddLSetMember adds this child to that set, and the parent fields
        /// are not sent. Example: Create on a first object with a variable holding UndefinedNumeric
        /// fills that variable, and passing the same variable to a second object's Create adds its
        /// child to the same set.
        /// </summary>
        public bool Create(ref int iSetId)
        {
            bool bResult = false;
            // The new member id is copied to MemberId only when the API call returns true, so a
            // failed call leaves MemberId as it was.
            Int32 iMemberID = ProjectWise.UndefinedNumeric;
            if (iSetId == ProjectWise.UndefinedNumeric)
                bResult = ProjectWiseAPI.aaApi_CreateLSet(
                    ref iSetId,
                    ParentProjectId,
                    ParentItemId,
                    ChildProjectId,
                    ChildItemId,
                    Relation,
                    Transfer,
                    ref iMemberID);
            else
                bResult = ProjectWiseAPI.aaApi_AddLSetMember(
                    iSetId,
                    ChildProjectId,
                    ChildItemId,
                    Relation,
                    Transfer,
                    ref iMemberID);

            if (bResult)
            {
                MemberId = iMemberID;
            }
            return bResult;
        }

        /// <summary>
        /// Resolved once from SetProjectId with a backslash delimiter into a StringBuilder of
        /// capacity 1024, then cached; changing SetProjectId afterwards does not refresh the cached
        /// path.
        /// </summary>
        public string ProjectPath
        {
            get
            {
                if (_sProjectPath == ProjectWise.UndefinedString)
                {
                    var sDelimiter = '\\';
                    var sPath = new System.Text.StringBuilder(1024);
                    ProjectWiseAPI.aaApi_GetProjectNamePath2(/*inCpjn*/ SetProjectId, false, sDelimiter, sPath, 1024);
                    _sProjectPath = sPath.ToString();
                }
                return _sProjectPath;
            }
        }

        /// <summary>
        /// Adds a DocumentSet child under xmlParent with one attribute per field, numbers as
        /// decimal text and Guids in their default hyphenated form; Buffer and ProjectPath are not
        /// written. Any exception is printed and null is returned, so callers must check the result
        /// for null rather than catch.
        /// </summary>
        public System.Xml.XmlNode WriteXML(ProjectWiseXML bvXML, System.Xml.XmlNode xmlParent)
        {
            try
            {
                System.Xml.XmlNode nodeSet = bvXML.AddNode(xmlParent, "DocumentSet");
                bvXML.AddAttribute(nodeSet, "SetID", SetId.ToString());
                bvXML.AddAttribute(nodeSet, "MemberId", MemberId.ToString());
                bvXML.AddAttribute(nodeSet, "Type", Type.ToString());
                bvXML.AddAttribute(nodeSet, "ParentProjectId", ParentProjectId.ToString());
                bvXML.AddAttribute(nodeSet, "ParentItemId", ParentItemId.ToString());
                bvXML.AddAttribute(nodeSet, "ChildProjectId", ChildProjectId.ToString());
                bvXML.AddAttribute(nodeSet, "ChildItemId", ChildItemId.ToString());
                bvXML.AddAttribute(nodeSet, "Relation", Relation.ToString());
                bvXML.AddAttribute(nodeSet, "SetProjectId", SetProjectId.ToString());
                bvXML.AddAttribute(nodeSet, "SetItemId", SetItemId.ToString());
                bvXML.AddAttribute(nodeSet, "Transfer", Transfer);
                bvXML.AddAttribute(nodeSet, "SetDocGuid", SetDocGuid.ToString());
                bvXML.AddAttribute(nodeSet, "ParentDocGuid", ParentDocGuid.ToString());
                bvXML.AddAttribute(nodeSet, "ChildDocGuid", ChildDocGuid.ToString());
                return nodeSet;
            }
            catch (Exception e)
            {
                string msg = e.Message;
                Console.WriteLine($"Caught exception - {e}");
                return null;
            }
        }
    }
}
