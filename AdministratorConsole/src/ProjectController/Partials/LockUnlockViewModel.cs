/*
 * Carries a lock or unlock request for a folder and turns it into the action name the form posts
 * to.
 */
using System.Web;

namespace AdministratorConsole.Models.ProjectController.Partials
{
    public class LockUnlockViewModel
    {
        public LockUnlockViewModel(string projectId, bool isRootFolder, string targetFolder, string lockAction) {
            ProjectId = projectId;
            IsRootFolder = isRootFolder;
            TargetFolder = targetFolder;
            LockAction = lockAction;
        }

        public string ProjectId { get; set; }
        public bool IsRootFolder { get; set; }
        public string TargetFolder { get; set; }
        public string LockAction { get; set; }

        /// <summary>
        /// Chooses the root or ordinary variant by IsRootFolder, then matches LockAction exactly
        /// and case-sensitively; "Lock" or any other value gives an empty string.
        /// </summary>
        public string GetPostAction() {
            if (!IsRootFolder) {
                if (LockAction == "lock") { return "LockFolder"; }
                if (LockAction == "unlock") { return "UnlockFolder"; }
            } else {
                if (LockAction == "lock") { return "LockRootFolder"; }
                if (LockAction == "unlock") { return "UnlockRootFolder"; }
            }
            return string.Empty;
        }
    }
}
