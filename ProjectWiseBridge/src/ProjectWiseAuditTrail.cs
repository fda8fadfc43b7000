/*
 * Wraps the ProjectWise audit-trail calls, and builds full audit histories for sets of projects or
 * documents by querying audit views with SQL. ProjectWiseAuditTrail gets the session through
 * ProjectWiseBase and forwards to the aaApi audit functions, either by GUID or by numeric id. The
 * full-history classes put up to 100 object GUIDs in each IN list and run each batch through
 * ProjectWiseSqlQuery bound to one shared 13-column layout. Each result row becomes a
 * ProjectWiseAuditRecord appended to AuditHistory. The parameterless GetAuditHistory methods run
 * that work on a separate thread and wait for it; the document class also has a BackgroundWorker
 * overload that runs on the calling thread and reports progress. The comparer classes sort records
 * by one field, and TranslateAuditHistory flattens them into a string grid.
 */
using System.IO;
using System;
using System.Runtime.InteropServices;

namespace ProjectWiseBridge
{
    public class ProjectWiseAuditTrail : ProjectWiseBase
    {
        public ProjectWiseAuditTrail(ProjectWise oLORRATIX) : base(oLORRATIX)
        {
            // This object, as a ProjectWiseBase class, gives this object the PW session
        }
 
        /// <summary>
        /// Records an audit entry for an object identified by GUID; the enums are cast to the
        /// integer codes the API takes, and the GUIDs go by reference because the P/Invoke
        /// signature declares them ref.
        /// </summary>
        public bool Create(AADMSAT_TYPE lObjectTypeId, ref Guid lpcguidObjGUID, AADMSAT_ACT lActionTypeId, string lpctstrComment, 
                                        int lParam1, int lParam2, string lpctstrParam, ref Guid lpcguidGUIDParam)
        {
            return (ProjectWiseAPI.aaApi_CreateAuditTrailRecordByGUID((int) lObjectTypeId, ref lpcguidObjGUID, (int)lActionTypeId, lpctstrComment, 
                                                                      lParam1, lParam2, lpctstrParam, ref lpcguidGUIDParam));
        }

        /// <summary>
        /// Same as the GUID overload, but the object is identified by its numeric id.
        /// </summary>
        public bool Create(AADMSAT_TYPE lObjectTypeId, int lObjectId, AADMSAT_ACT lActionTypeId, string lpctstrComment,
                                        int lParam1, int lParam2, string lpctstrParam, ref Guid lpcguidGUIDParam)
        {
            return (ProjectWiseAPI.aaApi_CreateAuditTrailRecordById((int)lObjectTypeId, lObjectId, (int)lActionTypeId, lpctstrComment,
                                                                    lParam1, lParam2, lpctstrParam, ref lpcguidGUIDParam));
        }

        /// <summary>
        /// Removes the audit trail of one object by GUID, passing the flags through unchanged.
        /// </summary>
        private bool Delete(ref Guid lpcidObjectGUID, uint ulFlags)
        {
            return (ProjectWiseAPI.aaApi_DeleteAuditTrailByGUID(ref lpcidObjectGUID, ulFlags));
        }

        /// <summary>
        /// Removes the audit trail of one object by type and numeric id.
        /// </summary>
        private bool Delete(AADMSAT_TYPE lObjectType, int lObjectId, uint ulFlags)
        {
            return (ProjectWiseAPI.aaApi_DeleteAuditTrailById((int) lObjectType, lObjectId, ulFlags));
        }

        private bool Update()
        {
            return false;
        }

        /// <summary>
        /// Queries the audit trail of one document by its GUID and copies the returned buffer into
        /// a new buffer of the same type; returns true whenever no exception is thrown.
        /// </summary>
        public bool GetAll(ProjectWiseDocument oDoc)
        {
            IntPtr pAuditObj  = IntPtr.Zero;
            IntPtr lpDataBuf  = IntPtr.Zero;

            try
            {
                AuditObject oAuditObj = default(AuditObject);
                oAuditObj.iObjectType = (int)AADMSAT_TYPE.DOCUMENT;
                oAuditObj.gID = oDoc.DocGuid;

                AuditCriteria oAuditCriteria = default(AuditCriteria);
                oAuditCriteria.lObjectType = (int)AADMSAT_TYPE.DOCUMENT;
                oAuditCriteria.lObjectCount = 1;
                // The criteria hold a pointer to one AuditObject, so the struct is marshalled into
                // memory from AllocHGlobal; lObjectCount of 1 gives the number of entries behind
                // that pointer.
                IntPtr pAuditObjTmp = Marshal.AllocHGlobal(Marshal.SizeOf(oAuditObj));
                Marshal.StructureToPtr(oAuditObj, pAuditObjTmp, true);
                oAuditCriteria.lpObjects = pAuditObjTmp;

                oAuditCriteria.bRecursive = false;
                oAuditCriteria.bIncludeChildObjects = false;

                // No action, date or user lists are given: their counts are 0 and their pointers
                // null.
                oAuditCriteria.lActionCount = 0;
                oAuditCriteria.lplActions = IntPtr.Zero;

                oAuditCriteria.ulDateTimeType = 0;
                oAuditCriteria.lpctstrStartDate = null;
                oAuditCriteria.lpctstrEndDate = null;

                oAuditCriteria.lUserCount = 0;
                oAuditCriteria.lplUsers = IntPtr.Zero;

                lpDataBuf = ProjectWiseAPI.aaApi_SelectAuditTrailRecords(ref oAuditCriteria);
                if (pAuditObj == IntPtr.Zero)
                {
                    // The empty buffer takes the type of the returned one so that the append below
                    // can copy records between them.
                    pAuditObj = ProjectWiseAPI.aaApi_DmsDataBufferCreateEmpty(ProjectWiseAPI.aaApi_DmsDataBufferGetType(lpDataBuf));
                }
                ProjectWiseAPI.aaApi_DmsDataBufferAppend(pAuditObj, lpDataBuf, 0, 0);

                int tmpObjectType = 0;
                IntPtr lpObjects = IntPtr.Zero;
                ProjectWiseAPI.aaApi_DmsDataBufferGetCount(lpObjects);

                string tmpstr = null;

                int iCount = 1;
                for (int iTmp = 0; iTmp < iCount; iTmp++)
                {
                    tmpObjectType = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(lpObjects, (int)AAAUDT_PROP.OBJ_TYPE, iTmp);
                    tmpstr = ProjectWiseAPI.aaApi_GetAuditTrailObjectTypeName(tmpObjectType);

                    if (3 == tmpObjectType)    // unknown
                    {
                        tmpObjectType = (int)AADMSAT_TYPE.DOCUMENT;    // AADMSAT_TYPE_DOCUMENT
                    }

                    ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(lpObjects, (int)AAAUDT_PROP.OBJNAME, iTmp);
                    ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(lpObjects, (int)AAAUDT_PROP.OBJDESC, iTmp);

                    tmpstr = ProjectWiseAPI.aaApi_GetAuditTrailActionTypeName(ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(lpObjects, (int)AAAUDT_PROP.ACTION_ID, iTmp), ref oAuditCriteria.lObjectType);

                    tmpstr = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(lpObjects, (int)AAAUDT_PROP.DATE, iTmp);

                    tmpstr = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(lpObjects, (int)AAAUDT_PROP.USERNAME, iTmp);

                    tmpstr = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(lpObjects, (int)AAAUDT_PROP.USERDESC, iTmp);

                    ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(lpObjects, (int)AAAUDT_PROP.EXTRAINFO, iTmp);

                    tmpstr = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(lpObjects, (int)AAAUDT_PROP.COMMENT, iTmp);
                }
            
                // Clean up
                ProjectWiseAPI.aaApi_DmsDataBufferFree(lpDataBuf);
                ProjectWiseAPI.aaApi_DmsDataBufferFree(pAuditObj);
            }
            catch(Exception ex)
            {
                throw ex;
            }

            return true;
        }


    }

    /// <summary>
    /// Plain holder for one audit entry built by the full-history queries; Path is filled from the
    /// caller's project or document list rather than from the query row.
    /// </summary>
    public class ProjectWiseAuditRecord
    {

        private string _sActionText;
        private DateTime _dtActionTime;
        private string _sUsername;
        private string _sComments;
        private string _sObjectType;
        private string _sItemName;
        private string _sItemDesc;
        private string _sPath;
        private string _sAdditionalData;

        public string ActionText
        {
            get { return _sActionText; }
            set { _sActionText = value; }
        }

        public DateTime ActionTime
        {
            get { return _dtActionTime; }
            set { _dtActionTime = value; }
        }

        public string Username
        {
            get { return _sUsername; }
            set { _sUsername = value; }
        }

        public string Comments
        {
            get { return _sComments; }
            set { _sComments = value; }
        }

        public string ObjectType
        {
            get { return _sObjectType; }
            set { _sObjectType = value; }
        }

        public string ItemName
        {
            get { return _sItemName; }
            set { _sItemName = value; }
        }

        public string ItemDesc
        {
            get { return _sItemDesc; }
            set { _sItemDesc = value; }
        }

        public string Path
        {
            get { return _sPath; }
            set { _sPath = value; }
        }

        public string AdditionalData
        {
            get { return _sAdditionalData; }
            set { _sAdditionalData = value; }
        }

        public ProjectWiseAuditRecord() { }
    }

    /// <summary>
    /// Each comparer orders records by one field for List.Sort; String.Compare is culture-sensitive
    /// and puts null before any string, so records missing the field sort first.
    /// </summary>
    public class SortAuditRecordByActionText : System.Collections.Generic.IComparer<ProjectWiseAuditRecord>
    {
        public int Compare(ProjectWiseAuditRecord a, ProjectWiseAuditRecord b)       // of type IComparer<T>
        {
            return (String.Compare(a.ActionText, b.ActionText));
        }
    }

    /// <summary>
    /// Orders by ActionTime, earliest first.
    /// </summary>
    public class SortAuditRecordByActionTime : System.Collections.Generic.IComparer<ProjectWiseAuditRecord>
    {
        public int Compare(ProjectWiseAuditRecord a, ProjectWiseAuditRecord b)       // of type IComparer<T>
        {
            return (DateTime.Compare(a.ActionTime, b.ActionTime));
        }
    }

    public class SortAuditRecordByUsername : System.Collections.Generic.IComparer<ProjectWiseAuditRecord>
    {
        public int Compare(ProjectWiseAuditRecord a, ProjectWiseAuditRecord b)       // of type IComparer<T>
        {
            return (String.Compare(a.Username, b.Username));
        }
    }

    public class SortAuditRecordByComments : System.Collections.Generic.IComparer<ProjectWiseAuditRecord>
    {
        public int Compare(ProjectWiseAuditRecord a, ProjectWiseAuditRecord b)       // of type IComparer<T>
        {
            return (String.Compare(a.Comments, b.Comments));
        }
    }

    public class SortAuditRecordByObjectType : System.Collections.Generic.IComparer<ProjectWiseAuditRecord>
    {
        public int Compare(ProjectWiseAuditRecord a, ProjectWiseAuditRecord b)       // of type IComparer<T>
        {
            return (String.Compare(a.ObjectType, b.ObjectType));
        }
    }

    public class SortAuditRecordByItemName : System.Collections.Generic.IComparer<ProjectWiseAuditRecord>
    {
        public int Compare(ProjectWiseAuditRecord a, ProjectWiseAuditRecord b)       // of type IComparer<T>
        {
            return (String.Compare(a.ItemName, b.ItemName));
        }
    }

    public class SortAuditRecordByItemDesc : System.Collections.Generic.IComparer<ProjectWiseAuditRecord>
    {
        public int Compare(ProjectWiseAuditRecord a, ProjectWiseAuditRecord b)       // of type IComparer<T>
        {
            return (String.Compare(a.ItemDesc, b.ItemDesc));
        }
    }

    public class SortAuditRecordByPath : System.Collections.Generic.IComparer<ProjectWiseAuditRecord>
    {
        public int Compare(ProjectWiseAuditRecord a, ProjectWiseAuditRecord b)       // of type IComparer<T>
        {
            return (String.Compare(a.Path, b.Path));
        }
    }

    public class ProjectWiseFullAuditTrail : ProjectWiseBase
    {
        private System.Collections.Generic.List<ProjectWiseAuditRecord> _listAuditHistory;
        /// <summary>
        /// Buffer layout for the 13 columns of the full-history selects: each entry is a CHAR bind
        /// whose number is its buffer width. The order must match the select list, since rows are
        /// read back by index (0 GUID, 1 action text, 2 time, and so on). Because the array is
        /// static, every instance and both subclasses share it.
        /// </summary>
        private static AASQLBINDCOL[] _bindAuditHistory =
        {
            new AASQLBINDCOL (AASQLBINDCOL.SQLBINDTYPE.CHAR,       64), // 0. o_objguid
            new AASQLBINDCOL (AASQLBINDCOL.SQLBINDTYPE.CHAR,       64), // 1. o_actiontext
            new AASQLBINDCOL (AASQLBINDCOL.SQLBINDTYPE.CHAR,       23), // 2. timestamp
            new AASQLBINDCOL (AASQLBINDCOL.SQLBINDTYPE.CHAR,       64), // 3. o_username
            new AASQLBINDCOL (AASQLBINDCOL.SQLBINDTYPE.CHAR,      256), // 4. o_comments
            new AASQLBINDCOL (AASQLBINDCOL.SQLBINDTYPE.CHAR,       32), // 5. object_type
            new AASQLBINDCOL (AASQLBINDCOL.SQLBINDTYPE.CHAR,      128), // 6. o_itemname
            new AASQLBINDCOL (AASQLBINDCOL.SQLBINDTYPE.CHAR,      128), // 7. o_itemdesc
            new AASQLBINDCOL (AASQLBINDCOL.SQLBINDTYPE.CHAR,       12), // 8. o_numparam1
            new AASQLBINDCOL (AASQLBINDCOL.SQLBINDTYPE.CHAR,       12), // 9. o_numparam2
            new AASQLBINDCOL (AASQLBINDCOL.SQLBINDTYPE.CHAR,      384), // 10.o_textparam
            new AASQLBINDCOL (AASQLBINDCOL.SQLBINDTYPE.CHAR,       64), // 11.o_guidparam
            new AASQLBINDCOL (AASQLBINDCOL.SQLBINDTYPE.CHAR,       64), // 12.o_parentguid
        };
        public static AASQLBINDCOL[] BindAuditHistory
        {
            get { return _bindAuditHistory; }
        }

        public ProjectWiseFullAuditTrail(ProjectWise oLORRATIX):base(oLORRATIX)
        {
            AuditHistory = new System.Collections.Generic.List<ProjectWiseAuditRecord>();
        }

        public System.Collections.Generic.List<ProjectWiseAuditRecord> AuditHistory
        {
            get { return _listAuditHistory; }
            set { _listAuditHistory = value; }
        }

        /// <summary>
        /// Parses the audit timestamp text with the en-US culture whatever the machine's culture,
        /// so month-first text reads the same everywhere; DateTimeStyles.None applies no time-zone
        /// adjustment. Text that does not parse raises FormatException to the caller.
        /// </summary>
        protected System.DateTime ConvertToLocal(string sDateTime)
        {
            try
            {
                System.Globalization.CultureInfo localCultureInfo = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
                return (DateTime.Parse(sDateTime, localCultureInfo, System.Globalization.DateTimeStyles.None));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Flattens records into a grid with one row per record and 10 columns in the order
        /// ActionText, ActionTime, Username, Comments, ObjectType, ItemName, ItemDesc, Path,
        /// AdditionalData, with column 9 left null. An empty list gives a 0-by-10 array.
        /// </summary>
        public static string[,] TranslateAuditHistory(System.Collections.Generic.List<ProjectWiseAuditRecord> listAuditHistory)
        {
            string[,] saResult = new string[0,10];
            // One one-row buffer is reused for every record; this works because Concatenate copies
            // its values into a new array each time.
            string[,] saAudit = new string[1,10];

            foreach(ProjectWiseAuditRecord oPWAR in listAuditHistory)
            {
                saAudit[0, 0] = oPWAR.ActionText;
                saAudit[0, 1] = oPWAR.ActionTime.ToString();
                saAudit[0, 2] = oPWAR.Username;
                saAudit[0, 3] = oPWAR.Comments;
                saAudit[0, 4] = oPWAR.ObjectType;
                saAudit[0, 5] = oPWAR.ItemName;
                saAudit[0, 6] = oPWAR.ItemDesc;
                saAudit[0, 7] = oPWAR.Path;
                saAudit[0, 8] = oPWAR.AdditionalData;

                // Every append copies the whole grid built so far, so n records cost about n*n/2
                // row copies; with 3 records the result grows to 1, then 2, then 3 rows.
                saResult = ProjectWiseFullAuditTrail.Concatenate(saResult, saAudit);
            }

            return(saResult);
        }

        /// <summary>
        /// Stacks sa2's rows under sa1's in a new array, or returns null when the column counts
        /// differ; a 2-by-10 and a 1-by-10 give a 3-by-10 with sa2's row 0 at row 2.
        /// </summary>
        protected static string[,] Concatenate(string[,] sa1, string[,] sa2)
        {
            if (sa1.GetLength(1) != sa2.GetLength(1))
            {
                return (null);
            }

            string[,] sa = new string[sa1.GetLength(0) + sa2.GetLength(0), sa1.GetLength(1)];

            for (int i = 0; i < sa1.GetLength(0); i++)
            {
                for (int j = 0; j < sa1.GetLength(1); j++)
                {
                    sa[i, j] = sa1[i, j];
                }
            }

            for (int i = 0; i < sa2.GetLength(0); i++)
            {
                for (int j = 0; j < sa1.GetLength(1); j++)
                {
                    sa[sa1.GetLength(0) + i, j] = sa2[i, j];
                }
            }

            return (sa);
        }

        /// <summary>
        /// Runs get on a separate thread and blocks until it finishes. An exception in get is
        /// raised here, in the caller, after the thread ends.
        /// </summary>
        protected void RunOnWorkerThread(Action get)
        {
            Exception exGet = null;
            // exGet is captured by the lambda; Join makes the worker's write visible, so the check
            // below sees any exception it stored.
            var oBackgroundWorker = new System.Threading.Thread(() => { try { get(); } catch (Exception ex) { exGet = ex; } });

            oBackgroundWorker.Start();
            oBackgroundWorker.Join();

            if (exGet != null)
            {
                throw exGet;
            }
        }
    }

    public class ProjectWiseProjectFullAuditTrail : ProjectWiseFullAuditTrail
    {
        /// <summary>
        /// SortedList keeps the GUIDs in order and allows Keys to be read by position, which the
        /// batching loop needs.
        /// </summary>
        private System.Collections.Generic.SortedList<Guid, ProjectWiseProject> _listProjects = null;

        public System.Collections.Generic.SortedList<Guid, ProjectWiseProject> Projects
        {
            get { return _listProjects; }
            set { _listProjects = value; }
        }

        public ProjectWiseProjectFullAuditTrail(ProjectWise LORRATIX, System.Collections.Generic.SortedList<Guid, ProjectWiseProject> listProjects) : base(LORRATIX)
        {
            Projects = listProjects;
        }

        /// <summary>
        /// Runs Get on a separate thread and blocks until it finishes. AuditHistory is never
        /// cleared, so repeated calls append to the same list. An exception in Get is raised here.
        /// </summary>
        public System.Collections.Generic.List<ProjectWiseAuditRecord> GetAuditHistory()
        {
            RunOnWorkerThread(Get);

            return(AuditHistory);
        }

        private void Get()
        {
            // Get runs on the thread started by RunOnWorkerThread, so the session handle is made
            // current on that thread before any other API call.
            ProjectWiseAPI.aaApi_SetCurrentSession(LORRATIX.SessionHandle);

            // Get list of audit records for each project listed above.
            // First, get the count of audit records that we'll have
            string sSqlCmd;
            string[,] saCount;

            // A single 16-character CHAR column; the count is cast to text in SQL so it fits this
            // binding.
            AASQLBINDCOL[] pwCountBind =
            {
                new AASQLBINDCOL (AASQLBINDCOL.SQLBINDTYPE.CHAR, 16), // cnt
            };

            // Oracle data sources convert with to_char, the others with CAST(... as char); the
            // same test picks the select text below.
            if ((ProjectWiseAPI.aaApi_GetActiveDatasourceType() == (int)AADMSDSCONNECT.ORACLE) ||
                (ProjectWiseAPI.aaApi_GetActiveDatasourceType() == (int)AADMSDSCONNECT.ORACLE_OCI) ||
                (ProjectWiseAPI.aaApi_GetActiveDatasourceType() == (int)AADMSDSCONNECT.ORACLE_ADONET))
            {
                sSqlCmd = "select to_char(count(*)) from dms_remv where o_objtype = 2";
            }
            else
            {
                sSqlCmd = "select CAST(count(*) as char) from dms_remv where o_objtype = 2";
            }
            ProjectWiseSqlQuery objQueryAuditRecordCount = new ProjectWiseSqlQuery(LORRATIX, sSqlCmd, pwCountBind);
            saCount = objQueryAuditRecordCount.GetResults();

            // Now that we have the count of audit records, let's get those audit records
            if ((ProjectWiseAPI.aaApi_GetActiveDatasourceType() == (int)AADMSDSCONNECT.ORACLE) ||
                (ProjectWiseAPI.aaApi_GetActiveDatasourceType() == (int)AADMSDSCONNECT.ORACLE_OCI) ||
                (ProjectWiseAPI.aaApi_GetActiveDatasourceType() == (int)AADMSDSCONNECT.ORACLE_ADONET))
            {
                // The select list follows the order of BindAuditHistory, and the IN list is left
                // open for the batching loop to fill.
                sSqlCmd = "select to_char(o_objguid), o_actiontext, text_time, o_username, o_comments, object_type, o_itemname, o_itemdesc, " +
                                  "to_char(o_numparam1), to_char(o_numparam2), o_textparam, to_char(o_guidparam), to_char(o_parentguid) " +
                          "  from pwadmindev.v_dms_audt_proj where o_objguid in (";
            }
            else
            {
                sSqlCmd = "select CAST(o_objguid as char), o_actiontext, text_time, o_username, o_comments, object_type, o_itemname, o_itemdesc, " +
                                  "CAST(o_numparam1 as char), CAST(o_numparam2 as char), o_textparam, CAST(o_guidparam as char), CAST(o_parentguid as char) " +
                          "  from pwadmindev.v_dms_audt_proj where o_objguid in (";
            }

            // We can only do 100 items at a time
            for (int iProjOffset = 0; iProjOffset < Projects.Count; )
            {
                // Get number of projects that we'll do in this query (0 - 100), so that we don't exceed 100 items
                string sBuildSqlCmd = sSqlCmd;
                // iProjOffset advances only inside this inner loop, which appends up to 100 quoted
                // GUIDs and stops when the list runs out; bFirstTime keeps the comma off the first
                // one. 250 projects give batches of 100, 100 and 50, and an empty list runs no
                // query.
                bool bFirstTime = true;
                for (int i = 0; (i < 100); i++)
                {
                    if (bFirstTime)
                    {
                        bFirstTime = false;
                    }
                    else
                    {
                        sBuildSqlCmd += ",";
                    }

                    sBuildSqlCmd += "'" + Projects.Keys[iProjOffset].ToString() + "'";
                    if (++iProjOffset == Projects.Count)
                    {
                        break;
                    }
                }

                // Closes the IN list opened at the end of the select text.
                sBuildSqlCmd += ")";

                // Get Audit records and add them to AuditHistory list
                ProjectWiseSqlQuery objQueryPW = new ProjectWiseSqlQuery(LORRATIX, sBuildSqlCmd, ProjectWiseFullAuditTrail.BindAuditHistory);
                string[,] sa = objQueryPW.GetResults();

                // A null result ends the whole run: later batches are skipped, and records from
                // earlier batches stay in AuditHistory.
                if (sa == null)
                {
                    return;
                }

                for (int i = 0; i < sa.GetLength(0); i++)
                {
                    ProjectWiseAuditRecord oAudit = new ProjectWiseAuditRecord();
                    oAudit.ActionText = sa[i, 1];
                    // Column 2 is the text timestamp; a value ConvertToLocal cannot parse throws
                    // and ends the run.
                    oAudit.ActionTime = ConvertToLocal(sa[i, 2]);
                    oAudit.Username = sa[i, 3];
                    oAudit.Comments = sa[i, 4];
                    oAudit.ObjectType = sa[i, 5];
                    oAudit.ItemName = sa[i, 6];
                    oAudit.ItemDesc = sa[i, 7];
                    // Column 0 must parse as a GUID that is a key of Projects; otherwise the Guid
                    // constructor or the indexer throws, and the exception reaches the caller of
                    // GetAuditHistory.
                    oAudit.Path = Projects[new System.Guid(sa[i, 0])].FullPath;
                    if (sa[i, 0] == "Deleted")
                    {
                        ProjectWiseAPI.aaApi_SelectStorage(Convert.ToInt32(sa[i, 7]));
                        oAudit.AdditionalData = "Storage '" + ProjectWiseAPI.aaApi_GetStorageStringProperty((int)STORAGE_PROP.NAME, 0) + "', Folder ID '" + sa[i, 8] + "'";
                    }
                    AuditHistory.Add(oAudit);
                }
            }
        }
    }

    public class ProjectWiseDocumentFullAuditTrail : ProjectWiseFullAuditTrail
    {
        private System.Collections.Generic.SortedList<Guid, ProjectWiseDocument> _listDocuments = null;

        public System.Collections.Generic.SortedList<Guid, ProjectWiseDocument> Documents
        {
            get { return _listDocuments; }
            set { _listDocuments = value; }
        }

        /// <summary>
        /// Leaves Documents null; it must be assigned before any GetAuditHistory call, since the
        /// loops read Documents.Count.
        /// </summary>
        public ProjectWiseDocumentFullAuditTrail(ProjectWise oLORRATIX) : base(oLORRATIX)
        {
            _listDocuments = null;
        }

        public ProjectWiseDocumentFullAuditTrail(ProjectWise oLORRATIX, System.Collections.Generic.SortedList<Guid, ProjectWiseDocument> listDocuments) : base(oLORRATIX)
        {
            Documents = listDocuments;
        }

        /// <summary>
        /// Runs Get on a separate thread and waits for it; AuditHistory is never cleared, so
        /// repeated calls append to the same list.
        /// </summary>
        public System.Collections.Generic.List<ProjectWiseAuditRecord> GetAuditHistory()
        {
            RunOnWorkerThread(Get);

            return (AuditHistory);
        }

        /// <summary>
        /// Does the same batching and row mapping as Get but on the calling thread, for use inside
        /// a BackgroundWorker's DoWork handler, and reports progress after each batch.
        /// </summary>
        public System.Collections.Generic.List<ProjectWiseAuditRecord> GetAuditHistory(System.ComponentModel.BackgroundWorker worker, 
                                                                                        System.ComponentModel.DoWorkEventArgs e)
        {
            // The session is made current on whichever thread calls this overload.
            ProjectWiseAPI.aaApi_SetCurrentSession(LORRATIX.SessionHandle);

            // Get the audit records of the listed documents
            string sSqlCmd;
            if ((ProjectWiseAPI.aaApi_GetActiveDatasourceType() == (int)AADMSDSCONNECT.ORACLE) ||
                (ProjectWiseAPI.aaApi_GetActiveDatasourceType() == (int)AADMSDSCONNECT.ORACLE_OCI) ||
                (ProjectWiseAPI.aaApi_GetActiveDatasourceType() == (int)AADMSDSCONNECT.ORACLE_ADONET))
            {
                sSqlCmd = "select to_char(o_objguid), o_actiontext, text_time, o_username, o_comments, object_type, o_itemname, o_itemdesc, " +
                                  "to_char(o_numparam1), to_char(o_numparam2), o_textparam, to_char(o_guidparam), to_char(o_parentguid) " +
                          "  from pwadmindev.v_dms_audt_doc where o_objguid in (";
            }
            else
            {
                sSqlCmd = "select CAST(o_objguid AS CHAR), o_actiontext, text_time, o_username, o_comments, object_type, o_itemname, o_itemdesc, " +
                                  "CAST(o_numparam1 AS CHAR), CAST(o_numparam2 AS CHAR), o_textparam, CAST(o_guidparam AS CHAR), CAST(o_parentguid AS CHAR) " +
                          "  from pwadmindev.v_dms_audt_doc where o_objguid in (";
            }

            // We can only do 100 items at a time
            // The count of Audit Trail records can be much larger
            for (int iDocOffset = 0; iDocOffset < Documents.Count; )
            {
                // Get number of projects that we'll do in this query (0 - 100), so that we don't exceed 100 items
                string sBuildSqlCmd = sSqlCmd;
                bool bFirstTime = true;
                for (int i = 0; (i < 100); i++)
                {
                    if (bFirstTime)
                    {
                        bFirstTime = false;
                    }
                    else
                    {
                        sBuildSqlCmd += ",";
                    }

                    sBuildSqlCmd += "'" + Documents.Keys[iDocOffset].ToString() + "'";
                    if (++iDocOffset == Documents.Count)
                    {
                        break;
                    }
                }

                sBuildSqlCmd += ")";

                // Get Audit records and add them to AuditHistory list
                ProjectWiseSqlQuery objQueryPW = new ProjectWiseSqlQuery(LORRATIX, sBuildSqlCmd, ProjectWiseFullAuditTrail.BindAuditHistory);
                string[,] sa = objQueryPW.GetResults();
                for (int i = 0; i < sa.GetLength(0); i++)
                {
                    ProjectWiseAuditRecord oAudit = new ProjectWiseAuditRecord();
                    oAudit.ActionText = sa[i, 1];
                    oAudit.ActionTime = ConvertToLocal(sa[i, 2]);
                    oAudit.Username = sa[i, 3];
                    oAudit.Comments = sa[i, 4];
                    oAudit.ObjectType = sa[i, 5];
                    oAudit.ItemName = sa[i, 6];
                    oAudit.ItemDesc = sa[i, 7];
                    // Path comes from the document's ProjectPath, looked up by the GUID in column
                    // 0; a GUID missing from Documents throws.
                    oAudit.Path = Documents[new System.Guid(sa[i, 0])].ProjectPath;
                    if (sa[i, 0] == "Deleted")
                    {
                        ProjectWiseAPI.aaApi_SelectStorage(Convert.ToInt32(sa[i, 7]));
                        oAudit.AdditionalData = "Storage '" + ProjectWiseAPI.aaApi_GetStorageStringProperty((int)STORAGE_PROP.NAME, 0) + "', Folder ID '" + sa[i, 8] + "'";
                    }
                    AuditHistory.Add(oAudit);
                }

                // Progress is the share of documents queried so far: 250 documents report 40, 80
                // and 100. ReportProgress throws InvalidOperationException unless the worker has
                // WorkerReportsProgress set.
                worker.ReportProgress((int)(100f * iDocOffset / Documents.Count));
            }

            return (AuditHistory);
        }

        /// <summary>
        /// Thread body for the parameterless GetAuditHistory. An exception here is raised in the
        /// caller after the worker thread ends.
        /// </summary>
        private void Get()
        {
            try
            {
                // The session is made current on the worker thread before the same batching as the
                // BackgroundWorker overload, which here sends no progress reports.
                ProjectWiseAPI.aaApi_SetCurrentSession(LORRATIX.SessionHandle);

                // Get the audit records of the listed documents
                string sSqlCmd;
                if ((ProjectWiseAPI.aaApi_GetActiveDatasourceType() == (int)AADMSDSCONNECT.ORACLE) ||
                    (ProjectWiseAPI.aaApi_GetActiveDatasourceType() == (int)AADMSDSCONNECT.ORACLE_OCI) ||
                    (ProjectWiseAPI.aaApi_GetActiveDatasourceType() == (int)AADMSDSCONNECT.ORACLE_ADONET))
                {
                    sSqlCmd = "select to_char(o_objguid), o_actiontext, text_time, o_username, o_comments, object_type, o_itemname, o_itemdesc, " +
                                      "to_char(o_numparam1), to_char(o_numparam2), o_textparam, to_char(o_guidparam), to_char(o_parentguid) " +
                              " from pwadmindev.v_dms_audt_doc where o_objguid in (";
                }
                else
                {
                    sSqlCmd = "select CAST(o_objguid AS CHAR), o_actiontext, text_time, o_username, o_comments, object_type, o_itemname, o_itemdesc, " +
                                      "CAST(o_numparam1 AS CHAR), CAST(o_numparam2 AS CHAR), o_textparam, CAST(o_guidparam AS CHAR), CAST(o_parentguid AS CHAR) " +
                              " from pwadmindev.v_dms_audt_doc where o_objguid in (";
                }

                // We can only do 100 items at a time
                // The count of Audit Trail records can be much larger
                for (int iDocOffset = 0; iDocOffset < Documents.Count; )
                {
                    // Get number of projects that we'll do in this query (0 - 100), so that we don't exceed 100 items
                    string sBuildSqlCmd = sSqlCmd;
                    bool bFirstTime = true;
                    for (int i = 0; (i < 100); i++)
                    {
                        if (bFirstTime)
                        {
                            bFirstTime = false;
                        }
                        else
                        {
                            sBuildSqlCmd += ",";
                        }

                        sBuildSqlCmd += "'" + Documents.Keys[iDocOffset].ToString() + "'";
                        if (++iDocOffset == Documents.Count)
                        {
                            break;
                        }
                    }

                    sBuildSqlCmd += ")";

                    // Get Audit records and add them to AuditHistory list
                    ProjectWiseSqlQuery objQueryPW = new ProjectWiseSqlQuery(LORRATIX, sBuildSqlCmd, ProjectWiseFullAuditTrail.BindAuditHistory);
                    string[,] sa = objQueryPW.GetResults();
                    for (int i = 0; i < sa.GetLength(0); i++)
                    {
                        ProjectWiseAuditRecord oAudit = new ProjectWiseAuditRecord();
                        oAudit.ActionText = sa[i, 1];
                        oAudit.ActionTime = ConvertToLocal(sa[i, 2]);
                        oAudit.Username = sa[i, 3];
                        oAudit.Comments = sa[i, 4];
                        oAudit.ObjectType = sa[i, 5];
                        oAudit.ItemName = sa[i, 6];
                        oAudit.ItemDesc = sa[i, 7];
                        oAudit.Path = Documents[new System.Guid(sa[i, 0])].ProjectPath;
                        if (sa[i, 0] == "Deleted")
                        {
                            ProjectWiseAPI.aaApi_SelectStorage(Convert.ToInt32(sa[i, 7]));
                            oAudit.AdditionalData = "Storage '" + ProjectWiseAPI.aaApi_GetStorageStringProperty((int)STORAGE_PROP.NAME, 0) + "', Folder ID '" + sa[i, 8] + "'";
                        }
                        AuditHistory.Add(oAudit);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
