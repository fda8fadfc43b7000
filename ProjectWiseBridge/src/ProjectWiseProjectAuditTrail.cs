/*
 * Records one audit entry against a project, logged as a vault object. The constructor takes the
 * project and action and reuses its session; Message and Comment are set afterwards.
 */
using System;

namespace ProjectWiseBridge
{
    public class ProjectWiseProjectAuditTrail : ProjectWiseAuditTrail
    {
        private ProjectWiseProject _oProject;
        private AADMSAT_ACT _lActionType;
        private string _sMessage;
        private string _sComment;

        public ProjectWiseProject Project
        {
            get { return _oProject; }
            set { _oProject = value; }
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

        public ProjectWiseProjectAuditTrail(ProjectWiseProject oProject, AADMSAT_ACT lActionType) : base(oProject.LORRATIX)
        {
            Project     = oProject;
            ActionType  = lActionType;
        }

        public bool Create()
        {
            Guid gGuidParam = System.Guid.Empty;
            Guid gObjGuid = Project.ProjectGuid;
            // Message becomes the comment and Comment the text parameter; both numeric parameters
            // are -1 and the GUID parameter is empty.
            return (Create(AADMSAT_TYPE.VAULT, ref gObjGuid, ActionType, Message, -1, -1, Comment, ref gGuidParam));
        }
    }
}
