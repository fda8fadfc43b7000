/*
 * Resolves who an archive request comes from. The exact string "API" marks a programmatic request,
 * and any other id is looked up as a user when the object is constructed. Read-only flags then
 * derive validity and whether to send email from that id and lookup.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using System.Data.OleDb;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Models
{
    public class ArchiveSettings
    {
        /// <summary>
        ///  either a userId or "API"
        /// </summary>
        private string userId;
        private RevitUser _revitUser;

        public ArchiveSettings(string userId)
        {
            this.userId = userId;
            
            // For "API" no lookup runs, so _revitUser stays null.
            if (!IsAPIRequest)
            {
                populateRevitUser();
            }

        }

        private void populateRevitUser()
        {
            RevitUserDataRepository repo = new RevitUserDataRepository(DatabaseConnectionStrings.DatabaseConnectionString);
            _revitUser = repo.GetUser(userId);
        }

        /// <summary>
        /// Email is sent only for a non-API id whose user was found.
        /// </summary>
        public bool SendEmail => IsUserRequest && IsValid;

        public bool IsAPIRequest => userId == "API";

        /// <summary>
        /// returns true if either the userId is API, or a valid user
        /// </summary>
        public bool IsValid => !string.IsNullOrEmpty(userId) && (IsAPIRequest || _revitUser != null);

        public bool IsUserRequest => !IsAPIRequest;

        /// <summary>
        /// An API request reports "API" in place of a real address.
        /// </summary>
        public string UserEmail => !IsUserRequest ? "API" : _revitUser.Email;

        public string UserFirstName => !IsUserRequest ? "API" : _revitUser.Firstname;
    }
}
