/*
 * Numbers each kind of notification email. The value is passed to the email helper;
 * OAuthNotification sends OAuthInvalidNotification.
 */
namespace AdministratorConsole.Core.Helpers
{
    public enum EmailType
    {
        /// <summary>
        /// The values are explicit, so inserting or reordering members does not change the number
        /// stored or sent for an existing kind.
        /// </summary>
        NewUser = 0,
        NewActiveDirectoryUser = 1,
        PasswordReminder = 2,
        LocalServerCertificate = 3,
        LocalServerCertificateFail = 4,
        ChangeRequestRejected = 5,
        NewChangeRequests = 6,
        BuildChangeNotification = 7,
        LargeSupportFileNotification = 8,
        DormantProjectWarning = 9,
        ProjectAssignmentNotification = 10,
        OAuthInvalidNotification = 11,
        ProjectChangesWithoutPermission = 12,
        MultipleDormantProjectsWarning = 13,
        RepeatedlyErroringTasks = 14,
        AutoCreatedBIM360Project = 15,
        AutoDeactivatedProjects = 16,
        AutoAdjustedWorkingFolderProjects = 17,
    }
}
