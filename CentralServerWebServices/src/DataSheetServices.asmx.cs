/*
 * Answers data-sheet requests for a project over SOAP: the ids of items in a category, a table of
 * category data, printable HTML for one item, and the list of available templates. Each method
 * checks the license and then the service token before its try block, so those faults reach the
 * caller unchanged. Inside the try, a missing project and any other error are logged with the
 * project and category and replaced by a generic fault. The printable path renders the template
 * HTML, rewrites retired image handler names to their data-sheet replacements, and turns
 * root-relative src attributes into absolute URLs on the request's host.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.Services.Models;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;

namespace CentralServerWebServices
{
    /// <summary>
    /// Summary description for DatasheetServices
    /// </summary>
    [WebService(Namespace = "http://www.services.example/DatasheetServices")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class DatasheetServices : WebService
    {
        // regex to match URLs like "/GetBlankableImage/{id}"
        private static Regex _ImagePattern = new Regex(@"/(GetBlankableImage|GetNotifyingImage|GetFile)/([^""']+)", RegexOptions.Compiled);

        // regex to find "src=\"/" or "src='/" so the request host name can be inserted and our img tags have valid links
        private static Regex _SrcPattern = new Regex(@" src=(""|')/", RegexOptions.Compiled);
        private static ILog _Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        [WebMethod]
        public string[] GetDataSheetItems(string serviceToken, string category, string template, string projectId)
        {
            // Created before the license and token checks, and its construction sits outside the
            // try, so an exception here is not turned into a DataError fault.
            var projectRepo = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
            }

            // Both checks sit outside the try, so the InvalidLicense and InvalidToken faults reach
            // the caller as thrown.
            if (!SecurityHelper.ServiceTokenValid(serviceToken))
            {
                _Log.Info("Invalid service token received");
                throw new SoapException("Invalid service token", new XmlQualifiedName("InvalidToken"));
            }
            try
            {
                var project = projectRepo.GetProject(projectId);

                if (project == null)
                {
                    // Caught by the handler below, so an unknown project reaches the caller as the
                    // generic DataError fault.
                    throw new ApplicationException("The specified ProjectId did not exist?");
                }
                _Log.Debug("GetDataSheetItems - Finding GetProjectDataTableIds(" + category + ", " + template + ", " + project.ProjectDatabase + ")");
                // Compared after ToUpper, so "roomtype" or "RoomType" also take the room-type
                // branch; a null category throws here and ends in DataError.
                if (category.ToUpper() == "ROOMTYPE")
                {
                    return projectRepo.GetRoomTypeIds(project).ToArray();
                }
                else
                {
                    // The project's database name is passed rather than the project object, along
                    // with the category and template as received.
                    return projectRepo.GetProjectDataTableIds(category, template, project.ProjectDatabase).ToArray();
                }
            }
            catch (Exception ex)
            {
                _Log.Error("Exception while retrieving DataSheet Items for Project: " + projectId + " Category: " + category, ex);
                throw new SoapException("Error Retrieving Data Items. See Server Logs for more details.", new XmlQualifiedName("DataError"));
            }
        }

        [WebMethod]
        public DataSet GetDataSheetTables(string serviceToken, string category, string template, string projectId)
        {
            var projectRepo = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.ServiceTokenValid(serviceToken))
            {
                _Log.Info("Invalid service token received");
                throw new SoapException("Invalid service token", new XmlQualifiedName("InvalidToken"));
            }
            try
            {
                var project = projectRepo.GetProject(projectId);

                if (project == null)
                {
                    throw new ApplicationException("The specified ProjectId did not exist?");
                }
                var ds = new DatasheetService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

                // Plural template names are reduced to their singular form before the lookup, e.g.
                // "Rooms" becomes "room"; any other value is passed on unchanged, and a null
                // template throws and ends in DataError.
                if (template.ToLower() == "rooms")
                {
                    template = "room";
                }
                else if (template.ToLower() == "areas")
                {
                    template = "area";
                }
                else if (template.ToLower() == "spaces")
                {
                    template = "space";
                }
                // An empty filter list is passed, so this call applies no room filters.
                var dt =  ds.GetCategoryDataTable(template, project, new List<AdministratorConsole.Core.Models.DB.RoomFilter>());
                // The single table is wrapped in a new DataSet because the web method returns a
                // DataSet.
                return new DataSet { Tables = { dt } };
            }
            catch (Exception ex)
            {
                _Log.Error("Exception while retrieving DataSheet Tables for Project: " + projectId + " Category: " + category, ex);
                throw new SoapException("Error Retrieving Data. See Server Logs for more details.", new XmlQualifiedName("DataError"));
            }
        }


        [WebMethod]
        public string GetDataSheetPrintable(string serviceToken, string category, string template, string projectId, string uniqueId)
        {
            var projectRepo = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.ServiceTokenValid(serviceToken))
            {
                _Log.Info("Invalid service token received");
                throw new SoapException("Invalid service token", new XmlQualifiedName("InvalidToken"));
            }

            // Checked outside the try so this fault reaches the caller directly instead of being
            // replaced by DataError.
            if (string.IsNullOrEmpty(template))
            {
                _Log.Error("A template was not supplied for the Data Sheet");
                throw new SoapException("A template was not supplied for the Data Sheet",new XmlQualifiedName("Missing argument"));
            }
           
            IDataSheet datasheet = null;
            try
            {
                var project = projectRepo.GetProject(projectId);

                if (project == null)
                {
                    throw new ApplicationException("The specified projectId did not exist?");
                }
                var cs = DatabaseConnectionStrings.DatabaseConnectionString;
                // The project connection string holds a "[DatabaseName]" placeholder that is
                // replaced with the project's own database name.
                datasheet = DataSheetFactory.GetDataSheet(category, template, project, uniqueId, cs, DatabaseConnectionStrings.ProjectConnectionString.Replace("[DatabaseName]", project.ProjectDatabase));
                // Plugins are loaded here only when GetPluginCount returns a negative number; the
                // folder setting has trailing backslashes trimmed first.
                if (DatasheetPluginService.GetPluginCount() < 0)
                {
                    var pluginsPath = SystemSettingsHelper.GetSystemSetting(cs, "Task Action Plugins Location").TrimEnd(new char[] { '\\' });
                    _Log.Info("Loading datasheet plugins....");
                    DatasheetPluginService.LoadPlugins(pluginsPath);
                }
            }

            catch (Exception ex)
            {
                _Log.Error("Exception while retrieving DataSheet Printable Content for Project: " + projectId + " Template: " + template + " Id: " + uniqueId, ex);
                throw new SoapException("Error Retrieving DataSheet for Item. See Server Logs for more details.", new XmlQualifiedName("DataError"));
            }
            // Checked after the try, so a null data sheet or one with no file name reaches the
            // caller as InvalidTemplate rather than DataError.
            if ((datasheet == null) || (datasheet.GetFilename() == null))
            {
                _Log.Info("Invalid template received: category: " + category + " template: " + template + " project: " + projectId);
                throw new SoapException("Invalid template", new XmlQualifiedName("InvalidTemplate"));
            }
            try
            {
                var content = DataSheetHTMLHelper.RetrieveDatasheetTemplateHtml(datasheet, false);

                // We need to fix img tags since the WebForms handlers "GetBlankableImage" and "GetNotifyingImage" no longer exist.
                var matches = _ImagePattern.Matches(content);
                if (matches != null)
                {
                    foreach (Match match in matches)
                    {
                        if (match.Success)
                        {
                            // For "/GetFile/Office/Revit/Spaces/e-locker.jpg" this gives imgType
                            // "GetFile" and imgId "Office/Revit/Spaces/e-locker.jpg".
                            var imgType = match.Groups[1].Value;
                            var imgId = match.Groups[2].Value;

                            // "GetBlankableImage" no longer exists... changing to "GetDataSheetBlankableImage"
                            if (imgType == "GetBlankableImage")
                            {
                                // Replace rewrites every occurrence of the handler name in the
                                // whole document at once, so later matches of the same handler
                                // find nothing left to change.
                                content = content.Replace(imgType, "GetDataSheetBlankableImage");
                            }

                            // "GetNotifyingImage" no longer exists... changing to "GetDataSheetNotifyingImage"
                            if (imgType == "GetNotifyingImage")
                            {
                                content = content.Replace(imgType, "GetDataSheetNotifyingImage");
                            }

                            // The image must have been uploaded in the contents dialogue (maybe?).
                            // It creates URLs like this /Datasheet/GetFile/Office/Revit/Spaces/e-locker.jpg
                            if (imgType == "GetFile")
                            {
                                // Do a quick check to see if GetFile is being used to link to an image
                                var ext = imgId.ToUpper();
                                // The suffix test runs on the upper-cased path, so ".jpg", ".Png"
                                // and ".GIF" all count as images.
                                if (ext.EndsWith(".JPG") || ext.EndsWith(".PNG") || ext.EndsWith(".GIF"))
                                {
                                    // Only this image link is renamed; links to non-image files
                                    // keep the GetFile handler.
                                    content = content.Replace(match.Value, match.Value.Replace("/" + imgType + "/", "/GetDataSheetNotifyingImage/"));
                                }
                            }
                        }
                    }
                }
                // sample match " src=\"/foo/bar/baz.jpg\"
                // we need to insert a host for this to work in Word.
                matches = _SrcPattern.Matches(content);
                // Only root-relative src values match; sources that already carry a scheme and
                // host do not start with a slash and are left alone.
                if (matches != null && matches.Count > 0 && matches[0].Groups.Count > 1)
                {
                    _Log.Info("Received Request which had a src tag with no server...");

                    // this should be the server host name
                    var target = Context.Request.Url.Host;
                    _Log.Info("Trying to insert host: " + target + " into " + matches.Count + " spot(s).");
                    foreach (Match match in matches)
                    {
                        var quote = match.Groups[1].Value;
                        content = content.Replace(match.Value, " src=" + quote + "http://" + target + "/");
                    }
                }
                return content;
            }
            catch (Exception ex)
            {
                _Log.Error("Exception while retrieving DataSheet Printable Content for Project: " + projectId + " Template: " + template + " Id: " + uniqueId, ex);
                throw new SoapException("Error Retrieving DataSheet for Item. See Server Logs for more details.", new XmlQualifiedName("DataError"));
            }

        }

        [WebMethod]
        public string[] GetDataSheetTemplates(string serviceToken, string category, string projectId)
        {
            var projectRepo = new ProjectDataRepository(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);

            if (!LicensingHelper.LicenseAvailable)
            {
                _Log.Info("A valid Dalrafen license is unavailable");
                throw new SoapException("A valid Dalrafen license is unavailable", new XmlQualifiedName("InvalidLicense"));
            }

            if (!SecurityHelper.ServiceTokenValid(serviceToken))
            {
                _Log.Info("Invalid service token received");
                throw new SoapException("Invalid service token", new XmlQualifiedName("InvalidToken"));
            }

            try
            {
                var project = projectRepo.GetProject(projectId);
                if (project == null)
                {
                    throw new ApplicationException("The specified projectId did not exist?");
                }
                // Only "rooms", in any case, is renamed; every other category goes through as
                // given, and a null category throws and ends in DataTemplateError.
                if (category.ToUpper() == "ROOMS")
                {
                    category = "room";
                }
                // The project id string is passed here, not the project that was looked up; that
                // lookup only confirms the project exists.
                return DatasheetHelper.GetDatasheetTemplates(DatabaseConnectionStrings.DatabaseConnectionString, projectId, category);
            }

            catch (Exception ex)
            {
                _Log.Error("Exception while retrieving Datasheet Template List for Project: " + projectId + " Category: " + category, ex);
                throw new SoapException("Error Retrieving DataSheet Templates for Project. See Server Logs for more details.", new XmlQualifiedName("DataTemplateError"));
            }
        }

    }
}
