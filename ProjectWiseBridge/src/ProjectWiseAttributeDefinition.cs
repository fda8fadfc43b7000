/*
 * Loads the attribute values linked to one document into a list of column-value pairs, and writes
 * that list back. The constructor selects the document's links and link data through the
 * ProjectWise API. It then wraps each non-empty cell in a ProjectWiseAttribute, whose constructor
 * reads the current link-data selection, so it must run right after that select. Save selects the
 * same link data again, blanks every column, writes each listed attribute's value and commits the
 * row by the link's primary id.
 */
using System;
using System.Collections.Generic;

namespace ProjectWiseBridge
{
    public class ProjectWiseAttributeDefinition : ProjectWiseBase
    {
        private int _iProjectID = 0;
        private int _iDocumentID = 0;

        private int _iEnvID = 0;
		private int _iTableID = 0;
		private int _iColumnID = 0;
        private List<ProjectWiseAttribute> _listAttributes = null;

        public ProjectWiseAttributeDefinition(ProjectWise oLORRATIX, int iProjectID, int iDocumentID): base(oLORRATIX)
		{
			ProjectID  = iProjectID;
			DocumentID = iDocumentID;

            int iNumCols = 0;
            int iNumRows = 0;
            int iColId   = 0;
            int iRowNum  = 0;

            ProjectWiseAPI.aaApi_SelectLinks(ProjectID, DocumentID);
			// Table and column ids come from the first link (index 0) of the selection made just
			// above; the property reads work on whatever aaApi_SelectLinks last selected, so this
			// order is required.
			TableID = ProjectWiseAPI.aaApi_GetLinkNumericProperty((int)LINK_PROP.TABLEID, 0);
			ColumnID = ProjectWiseAPI.aaApi_GetLinkNumericProperty((int)LINK_PROP.COLUMNID, 0);

            // _iTableID is passed by reference here, so the table id of the project's environment
            // replaces the one read from the link just above.
            ProjectWiseAPI.aaApi_GetEnvTableInfoByProject(iProjectID, ref _iEnvID, ref _iTableID, ref iColId);

            // The return value is used as the row count, and iNumCols is filled with the column
            // count.
            iNumRows = ProjectWiseAPI.aaApi_SelectLinkDataByObject(TableID, 2/*AAE_DI_AA_STATIC*/, ProjectID, DocumentID, null, ref iNumCols, ref iRowNum, 0);

			_listAttributes = new List<ProjectWiseAttribute>();
			for (int i = 0; i < iNumRows; i++)
			{
				ProjectWiseAPI.aaApi_FreeLinkDataInsertDesc();

                for (int j = 0; j < iNumCols; j++)
                {
                    ProjectWiseAttribute oPWA = new ProjectWiseAttribute(i, j);
					// Empty cells are dropped: 2 rows of 5 columns with 3 filled cells yield 3
					// attributes, each keeping its row and column index.
					if (!String.IsNullOrEmpty(oPWA.Value))
					{
						_listAttributes.Add(oPWA);
					}
                }
			}
		}

        public List<ProjectWiseAttribute> Attributes
        {
            get { return _listAttributes; }
            set { _listAttributes = value; }
        }

		public int ProjectID
		{
			get { return _iProjectID; }
			set {_iProjectID = value; }
		}

		public int DocumentID
		{
			get { return _iDocumentID; }
			set {_iDocumentID = value; }
		}

		public int EnvID
		{
			get { return _iEnvID; }
			set { _iEnvID = value; }
		}

		public int TableID
		{
			get { return _iTableID; }
			set { _iTableID = value; }
		}

		public int ColumnID
		{
			get { return _iColumnID; }
			set { _iColumnID = value; }
		}


		~ProjectWiseAttributeDefinition()
		{
		}

        /// <summary>
        /// Returns 1 on success, the session's last error id when an API step fails, or -666 if an
        /// exception is thrown.
        /// </summary>
        public Int32 Save()
        {
            int iRet = 1;
            int numColumns = 0;
            int numRows = 0;

            try
            {
                ProjectWiseAPI.aaApi_SelectLinks(ProjectID, DocumentID);
                // Primary id of the first link, used by the final commit to identify the row being
                // updated.
                string sPrimaryID = ProjectWiseAPI.aaApi_GetLinkStringProperty(5/*LINKPROP_PRIMARYID*/, 0);

                // Tell PW to get ready to receive the updates
                if (!ProjectWiseAPI.aaApi_FreeLinkDataUpdateDesc())
                {
                    iRet = LORRATIX.LastErrorId;
                    return iRet;
                }

                // Get the column buffer size
                iRet = ProjectWiseAPI.aaApi_SelectLinkDataByObject(TableID, /*AAE_DI_AA_STATIC*/2, ProjectID, DocumentID, string.Empty, ref numColumns, ref numRows, 0);
                // Only a return of exactly 1 lets Save continue; any other value, zero rows
                // included, returns LastErrorId.
                if (iRet != 1)
                {
                    iRet = LORRATIX.LastErrorId;
                    return iRet;
                }

                // Every column is first queued with an empty value, so columns with no attribute
                // in the list end up blank; with columns A, B and C and attributes only for A and
                // C, B is written as empty.
                for (int i = 0; i < numColumns; i++)
                {
                    int iColId = ProjectWiseAPI.aaApi_GetLinkDataColumnNumericProperty((int)LINKDATA_PROP.COLUMNID, i);
                    if (iColId == 0)
                    {
                        iRet = LORRATIX.LastErrorId;
                        return iRet;
                    }

                    if (!ProjectWiseAPI.aaApi_UpdateLinkDataColumnValue(TableID, iColId, string.Empty))
                    {
                        iRet = LORRATIX.LastErrorId;
                        return iRet;
                    }
                }

                // The listed values are queued after the blanks, each for its own column id.
                foreach (ProjectWiseAttribute oPWA in _listAttributes)
                {
                    if (!ProjectWiseAPI.aaApi_UpdateLinkDataColumnValue(TableID, oPWA.ColumnID, oPWA.Value))
                    {
                        iRet = LORRATIX.LastErrorId;
                        return iRet;
                    }
                }

                // Commits the queued values; on failure iRet becomes the last error id, otherwise
                // it keeps the 1 from the select.
                if (!ProjectWiseAPI.aaApi_UpdateLinkData(TableID, ColumnID, sPrimaryID))
                {
                    iRet = LORRATIX.LastErrorId;
                }
            }
            catch (Exception ex)
            {
                string s = ex.Message;
                iRet = -666;
            }

            return iRet;
        }
    }

    /// <summary>
    /// One cell of the selected link data, captured by its row and column index.
    /// </summary>
    public class ProjectWiseAttribute
    {
        private int _iRowNumber;
        private int _iColumnNumber;
        private int _iColumnID;
        private string _sValue;

		public int Row
		{
			get { return _iRowNumber; }
			set { _iRowNumber = value; }
		}

		public int Column
		{
			get { return _iColumnNumber; }
			set { _iColumnNumber = value; }
		}

		public int ColumnID
		{
			get { return _iColumnID; }
			set { _iColumnID = value; }
		}

		public string Value
		{
			get { return _sValue; }
			set { _sValue = value; }
		}

		public ProjectWiseAttribute(int iRowNumber, int iColumnNumber)
		{
            _iRowNumber    = iRowNumber;
            _iColumnNumber = iColumnNumber;
			// Both reads use the link data most recently selected, so an attribute reflects the
			// right cell only when built right after aaApi_SelectLinkDataByObject.
			_iColumnID     = ProjectWiseAPI.aaApi_GetLinkDataColumnNumericProperty(2, iColumnNumber);
			_sValue        = ProjectWiseAPI.aaApi_GetLinkDataColumnValue(iRowNumber, iColumnNumber);
		}
    }
}
