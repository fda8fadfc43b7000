/*
 * Categories of log entry: logins and account changes, file access, check-ins and change requests,
 * errors, OData access and service-user events.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace AdministratorConsole.Core.Models.DB
{
    public enum LogType
    {
        Login,
        LoginFailed,
        AccountLocked,
        AccountDisabled,
        AccountUpdated,
        FileView,
        FileDownload,
        Delete,
        Checkin,
        ChangeRequest,
        Error,
        ODataLogin,
        ODataInvalidAccess,
        ProjectTypeUpdated,
        UserLogin,
        RevitUserIdChange,
        ChangesRequestedState,
        DalrafenServiceUser,
        DalrafenServiceUserMissingAccess,
        DalrafenServiceUserSuccessFailure,
        ODataRequest,
        ODataRequestFailure,
        /// <summary>
        /// This last member has implicit value 22, so appending after it keeps every existing value
        /// unchanged.
        /// </summary>
        ODataUnauthorisedProjectRequest
    }
}
