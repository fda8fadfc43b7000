/*
 * Handles a DevExpress upload-complete event. A valid uploaded file is saved under a random name
 * in the folder named by the "Certificate Temp Path" system setting, and the folder is created
 * first if it is missing. The file's details are then stored in a ParameterUploadInfo object kept
 * in session state under "ParameterUploadInfo", where other code in the same session can read
 * them. Callback data for the client is added only when the sender implements
 * IUrlResolutionService. Any exception is logged and swallowed, so the upload control receives no
 * error from this handler.
 */
using DevExpress.Web;
using log4net;
using System;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.UI;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.ProjectType.SpacePlanning.Web.ParametersImport;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.Paremeters;
using static AdministratorConsole.Core.Helpers.SystemSettingsHelper;
using AdministratorConsole.Core.Helpers;
using static AdministratorConsole.ProjectType.SpacePlanning.Web.SpacePlanningController;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers.Parameters
{
    internal class ParametersUploadHelper
    {
        static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static void UcParametersImport_FileUploadComplete(object sender, FileUploadCompleteEventArgs e)
        {
            try
            {
                // An invalid upload returns at once: nothing is saved and the session is left
                // unchanged.
                if (!e.UploadedFile.IsValid) return;

                string uploadIDFilesFolderPath = GetSystemSetting("Certificate Temp Path");

                if (!Directory.Exists(uploadIDFilesFolderPath))
                {
                    _Log.Debug("Directory: " + uploadIDFilesFolderPath + " does not exists, trying to create...");
                    Directory.CreateDirectory(uploadIDFilesFolderPath);
                }

                // The random 8.3-style name avoids clashes between uploads that share an original
                // name, and the original extension is appended, so a "params.xlsx" upload is saved
                // as the random name followed by ".xlsx".
                string uiidDocumentTempFileName = Path.GetRandomFileName() + Path.GetExtension(e.UploadedFile.FileName);
                string uiidDocumentTempFilePath = Path.Combine(uploadIDFilesFolderPath, uiidDocumentTempFileName);

                // The second argument allows overwriting an existing file with the same generated
                // name.
                e.UploadedFile.SaveAs(uiidDocumentTempFilePath, true);

                const string sessionName = "ParameterUploadInfo";

                // The info object is created once per session; later uploads reuse it and replace
                // only its Spreadsheet entry.
                if (HttpContext.Current.Session[sessionName] == null)
                {
                    HttpContext.Current.Session[sessionName] = new ParameterUploadInfo();
                }

                // FileSize uses integer division by 1024, so 1500 bytes gives "1 KB" and any file
                // under 1024 bytes gives "0 KB".
                var parameterSpreadsheet = new ParametersSpreadsheet
                {
                    OriginalFileName = e.UploadedFile.FileName,
                    FilePath = uiidDocumentTempFilePath,
                    FileName = uiidDocumentTempFileName,
                    FileSize = string.Format("{0} KB", e.UploadedFile.ContentLength / 1024), FileType = e.UploadedFile.ContentType
                };

                (HttpContext.Current.Session[sessionName] as ParameterUploadInfo).Spreadsheet = parameterSpreadsheet;

                if (sender is IUrlResolutionService)
                {
                    e.CallbackData = FileUploadHelper.GetCallbackData(e.UploadedFile);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged here, and the session may already hold a saved file path
                // when an exception is thrown after SaveAs.
                _Log.Error("Error occurred while uploading the Parameters", ex);
            }
        }

    }
}
