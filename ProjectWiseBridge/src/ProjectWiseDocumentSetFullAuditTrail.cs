/*
 * Collects the audit trail for a set of ProjectWise document sets and returns it as audit records.
 * GetAuditHistory runs Get on a worker thread and then returns the inherited AuditHistory list.
 * Get sets the stored session as current and picks SQL text for the active datasource type. It
 * then queries the document-set audit view in batches of GUIDs, turning each row into a record
 * appended to AuditHistory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace ProjectWiseBridge
{
    public class ProjectWiseDocumentSetFullAuditTrail : ProjectWiseFullAuditTrail
    {
        /// <summary>
        /// Keys are document set GUIDs. They fill the query's IN list, and each returned row is
        /// matched back to its set through them to get ProjectPath.
        /// </summary>
        private SortedList<Guid, ProjectWiseDocumentSet> _listDocumentSets;
        public SortedList<Guid, ProjectWiseDocumentSet> DocumentSets { get { return _listDocumentSets; } set { _listDocumentSets = value; } }

        /// <summary>
        /// DocumentSets stays null here, so it has to be assigned before GetAuditHistory or Get
        /// runs.
        /// </summary>
        public ProjectWiseDocumentSetFullAuditTrail(ProjectWise oLORRATIX) : base(oLORRATIX)
        {
            _listDocumentSets = null;
        }

        public ProjectWiseDocumentSetFullAuditTrail(ProjectWise oLORRATIX, SortedList<Guid, ProjectWiseDocumentSet> listDocumentSets) : base(oLORRATIX)
        {
            DocumentSets = listDocumentSets;
        }
        /// <summary>
        /// Gets the audit history of the document sets
        /// </summary>
        /// <returns></returns>
        public List<ProjectWiseAuditRecord> GetAuditHistory()
        {
            // Get runs on its own thread, but this method blocks until it finishes, so the call is
            // still synchronous for the caller.
            // An exception in Get is raised here, after the thread ends.
            RunOnWorkerThread(Get);

            return AuditHistory;
        }

        public void Get()
        {
            // The aaApi calls below run against the current session, so LORRATIX's session has to
            // be made current first.
            ProjectWiseAPI.aaApi_SetCurrentSession(LORRATIX.SessionHandle);

            //query string
            string strQueryString;

            // Oracle datasource types get to_char for the GUID and numeric columns; every other
            // type gets CAST(... AS CHAR). Either way each column comes back as a string.
            if (ProjectWiseAPI.aaApi_GetActiveDatasourceType() == ((int)ProjectWiseAPI.DatasourceTypes.DMS_DATASOURCE_ORACLE) ||
                ProjectWiseAPI.aaApi_GetActiveDatasourceType() == ((int)ProjectWiseAPI.DatasourceTypes.DMS_DATASOURCE_ORACLE_CONFIGURABLE) ||
                ProjectWiseAPI.aaApi_GetActiveDatasourceType() == ((int)ProjectWiseAPI.DatasourceTypes.DMS_DATASOURCE_ORACLE_ESTABLISHED))
            {
                strQueryString = "select to_char(o_objguid), o_actiontext, text_time, o_username, o_comments, object_type, o_itemname, o_itemdesc, to_char(o_numparam1), to_char(o_numparam2), o_textparam, to_char(o_guidparam), to_char(o_parentguid)  " +
                                "from pwadmindev.v_dms_audt_docset where o_objguid in (";
            }
            else
            {
                strQueryString = "select CAST(o_objguid AS CHAR), o_actiontext, text_time, o_username, o_comments, object_type, o_itemname, o_itemdesc, CAST(o_numparam1 AS CHAR), CAST(o_numparam2 AS CHAR), o_textparam, CAST(o_guidparam AS CHAR), CAST(o_parentguid AS CHAR)  " +
                                "from pwadmindev.v_dms_audt_docset where o_objguid in (";
            }

            // j advances only inside the inner loop. With 250 sets this runs three queries of 100,
            // 100 and 50 GUIDs. With no sets it runs no query.
            for (int j = 0; j < DocumentSets.Count;)
            {
                string strNewQueryString = strQueryString;

                bool first = true;
                for (int i = 0; i < 100; i++)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        strNewQueryString += ",";
                    }
                    strNewQueryString += "'" + DocumentSets.Keys[j].ToString() + "'";
                    j++;

                    // This stops the batch on the last key, so Keys[j] is never read past the end.
                    if (j == DocumentSets.Count)
                        break;
                }

                //last bit of query string
                strNewQueryString += ")";

                ProjectWiseSqlQuery oSa = new ProjectWiseSqlQuery(LORRATIX, strNewQueryString, BindAuditHistory);
                string[,] o = oSa.GetResults();

                for (int i = 0; i < o.GetLength(0); i++)
                {
                    ProjectWiseAuditRecord oaa = new ProjectWiseAuditRecord();
                    oaa.ActionText = o[i, 1];
                    oaa.ActionTime = ConvertToLocal(o[i, 2]);
                    oaa.Username = o[i, 3];
                    oaa.Comments = o[i, 4];
                    oaa.ObjectType = o[i, 5];
                    oaa.ItemName = o[i, 6];
                    oaa.ItemDesc = o[i, 7];

                    // Column 0 is the row's document set GUID. The query filters on these keys, so
                    // the lookup finds a matching set.
                    oaa.Path = DocumentSets[new Guid(o[i, 0])].ProjectPath;

                    switch (o[i, 1])
                    {
                        case "Member added":
                            // Column 11 is o_guidparam, which is the GUID of the added member.
                            Guid parentGuid = new Guid(o[i, 11]);
                            ProjectWiseAPI.aaApi_GUIDSelectDocument(ref parentGuid);
                            // Reads a string property of the document just selected by GUID, at
                            // index 0 of that selection.
                            oaa.AdditionalData = "Member document '" + ProjectWiseAPI.aaApi_GetDocumentStringProperty((int)ProjectWiseAPI.DocumentFieldCodes.DOCF_DOCSTR_IDOBJECT, 0) + "'";
                            break;
                    }

                    AuditHistory.Add(oaa);

                }
            }
        }


    }
}
