/*
 * Records one audit entry against a document. The constructor takes the document and action and
 * reuses the document's session; Message and Comment are set afterwards and passed on by Create.
 */
using System;

namespace ProjectWiseBridge
{
    public class ProjectWiseDocumentAuditTrail : ProjectWiseAuditTrail
    {
        private ProjectWiseDocument _oDocument;
        private AADMSAT_ACT _lActionType;
        private string _sMessage;
        private string _sComment;

        public ProjectWiseDocument Document
        {
            get { return _oDocument; }
            set { _oDocument = value; }
        }

        public AADMSAT_ACT ActionType
        {
            get { return _lActionType; }
            set { _lActionType = value; }
        }

        public string Message
        {
            get { return _sMessage; }
            set { _sMessage = value; }
        }

        public string Comment
        {
            get { return _sComment; }
            set { _sComment = value; }
        }

        public ProjectWiseDocumentAuditTrail(ProjectWiseDocument oDocument, AADMSAT_ACT lActionType) : base(oDocument.LORRATIX)
        {
            Document    = oDocument;
            ActionType  = lActionType;
        }

        public bool Create()
        {
            Guid gGuidParam = System.Guid.Empty;
            Guid gObjGuid = Document.DocGuid;
            // Message becomes the comment and Comment the text parameter; both numeric parameters
            // are -1 and the GUID parameter is empty.
            return (Create(AADMSAT_TYPE.DOCUMENT, ref gObjGuid, ActionType, Message, -1, -1, Comment, ref gGuidParam));
        }
    }
}
