/*
 * Uploads a task's output files as documents to a remote project register, and answers project and
 * schema lookups for the same service. Execute gets an OAuth token and refreshes it when it is
 * close to expiry. It loads region, project and field settings into instance fields and pairs XML
 * metadata outputs with the files they describe. It then uploads each remaining file with a model
 * built by MapValues from fixed values or mapped XML attributes. Token, settings and log live in
 * shared instance fields, so GetConfiguration must run before any client is built from _region.
 */
using log4net.Core;
using System;
using System.IO;
using System.Collections.Generic;
using TaskActionAPI;
using System.Text;
using DalrafenAconexApi;
using static Newtonsoft.Json.JsonConvert;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Security.Policy;
using System.Reflection;
using System.Xml.Serialization;
using DalrafenAconexApi.Models;
using System.Net;


namespace TaskActions
{
    /// <summary>
    /// One configured schema field: id is matched against a model property's XmlElement name or
    /// property name, fillOption picks "AutoNumber", "FixedValue" or "Mapped" handling, and value
    /// holds the fixed text.
    /// </summary>
    public class AconexUploadActionField
    {
        public string id { get; set; }
        public string name { get; set; }
        public string fillOption { get; set; }
        public string value { get; set; }
    }
    public class AconexUploadAction : ITaskActionProcessor
    {
        /// <summary>
        /// Starts empty so lookups work when no "fields" parameter exists; GetConfiguration
        /// replaces the whole list when it does.
        /// </summary>
        private List<AconexUploadActionField> _fields = new List<AconexUploadActionField>();
        /// <summary>
        /// Shared by every method; ValidationOauthToken may swap it for a re-fetched token or null,
        /// and callers treat null afterwards as a failed refresh.
        /// </summary>
        private Token _oauthToken;
        private String _region;
        /// <summary>
        /// Stays at its previous value, 0 on a fresh instance, when "projectId" is absent or
        /// unparsable, because GetConfiguration swallows the parse error.
        /// </summary>
        private Int64 _projectId;
        private String _virtualFolder;
        private Logging _logging;


        /// <summary>
        /// Returns false on any token failure, a Mapped-without-metadata setup, or any file that
        /// fails; on token failures message is the full log, but on the normal path it is only a
        /// completion line.
        /// </summary>
        public bool Execute(TaskActionConfig action, Task task, out string message)
        {

            _logging = new Logging(task, GetName());

            _oauthToken = action.GetToken("ACONEX", action.CurrentProjectId);

            if (_oauthToken == null)
            {
                message = "You must authenticate Dalrafen with ACONEX.";
                return false;
            }

            _logging.Add("Checking ACONEX authenticated by " + _oauthToken.AuthenticatedBy, true);

            if (_oauthToken.IsInvalid)
            {
                _logging.Add("Your ACONEX access token has become invalid. A Dalrafen Administrator must re-authorize on the Server Settings/OAuth page.", true);
                message = _logging.ToString();

                return false;
            }

            // Re-fetches the token when it expires within ten minutes; the re-fetch can return
            // null, which the next check catches.
            ValidationOauthToken(action);

            if (_oauthToken == null)
            {
                _logging.Add("The Aconex token has expired and may need refreshing", true);
                message = _logging.ToString();
                return false;
            }

            string tokenName =  _oauthToken.Name;

            // Must run before GetClient, since _region and _projectId are filled here.
            GetConfiguration(action);
            var client = AconexClient.GetClient(_region, _oauthToken.AuthToken);

            _logging.Add("Region: " + _region, true);
            _logging.Add("Project ID: " + _projectId, true);
            _logging.Add("Virtual Path: " + _virtualFolder, true);
            _logging.Add("Fields: " + string.Join(",",_fields.Select(f => f.id)), true);
            _logging.Add("OutputRootFolder: " + task.OutputRootFolder, true);

            var success = true;
            int cnt = 0;
            int cnt_error = 0;
            int cnt_success = 0;

            //Load Up all the XML metadata files
            var action_map = action.GetMetadataMapping("Aconex");

            System.Collections.Generic.List<AttributeMappingDetail> metaFilesToUpload = new System.Collections.Generic.List<AttributeMappingDetail>();
            // Walks backwards so RemoveAt(i) does not shift the indexes of entries not yet
            // visited.
            for (int i = task.OutputFiles.Count - 1; i >= 0; i--)
            {
                if (Path.GetExtension(task.OutputFiles[i]).Equals(".xml", StringComparison.OrdinalIgnoreCase))
                {
                    var item_xml = task.OutputFiles[i];

                    AttributeMappingDetail found = null;
                    foreach (var item_file in task.OutputFiles)
                    {
                        // Pairing is case-insensitive, the inequality stops an XML file from
                        // pairing with itself, and only the first matching file is taken.
                        if (AttributeMappingDetail.Matches(item_file.ToLower(), item_xml.ToLower()) && item_xml != item_file)
                        {
                            found = new AttributeMappingDetail()
                            {
                                AttributeXMLFile = task.OutputFiles[i],
                                Actualfile = item_file,
                            };
                            break;
                        }
                    }
                    if (found != null)
                    {
                        metaFilesToUpload.Add(found);
                        // Removing the paired XML keeps metadata from being uploaded as a
                        // document; XML files with no partner stay in the list and are uploaded
                        // like any other file.
                        task.OutputFiles.RemoveAt(i);
                    }
                }
            }

            _logging.Add(metaFilesToUpload.Count.ToString() + " metadata attribute files located", false);

            // "Mapped" fields need at least one metadata file, so with none the run stops before
            // any upload and reports false.
            if (metaFilesToUpload.Count == 0)
            {
                if (_fields.Any(f=>f.fillOption == "Mapped"))
                {
                    _logging.Add("Cannot upload to Aconex when asking for Mapped Fields when no Metadata was provided with the files", true);
                    message = _logging.ToString();
                    return false;
                }

            }

            //Get the current schema
            var schema = client.GetDocumentSchema(_projectId);

            _logging.Add(string.Format( "Uploading files to Region {0}, Project {1}.", _region, _projectId.ToString()), true);

            // Files go up in case-insensitive name order; cnt is the position shown as "n/total"
            // in the log.
            foreach (string fileLocation in task.OutputFiles.OrderBy(f => f.ToLower()))
            {
                try
                {
                    cnt++;
                    string fileName = Path.GetFileName(fileLocation);

                    _logging.Add(string.Format("Uploading file {0}/{1} - {2} ...", cnt, task.OutputFiles.Count(), fileName), true);

                    //Validate that the token is still valid
                    try
                    {
                        // Rechecked before each file so a long batch refreshes its token once it
                        // comes within ten minutes of expiry; a failed refresh or an exception
                        // stops the remaining files and returns false.
                        ValidationOauthToken(action);

                        if (_oauthToken == null)
                        {
                            _logging.Add("Aconex authentication token " + tokenName + " could not be refeshed", true);
                            message = _logging.ToString();
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        _logging.Add("Error validating OAuth token: " + ex.Message, true);
                        message = _logging.ToString();
                        return false;
                    }
                    

                    // Parsed again for each file using the task's project name; null when no
                    // mapping is configured, which MapValues treats as "no Mapped values
                    // available".
                    var o_attributeMapping = action_map != null? AttributeMappingConfig.Parse(action_map, task.ProjectName) : null;
                    // Files without paired metadata pass null here, so only FixedValue and
                    // AutoNumber fields reach their model.
                    var model = MapValues(o_attributeMapping, metaFilesToUpload.FirstOrDefault(d => d.Actualfile == fileLocation));

                    // A vanished file counts as an error but the loop moves on to the next file.
                    if (!File.Exists(fileLocation)){
                        _logging.Add("Unable to upload file: " + fileLocation + " file was not found", true);
                        cnt_error++;
                        success = false;
                        continue;
                    }

                    var fileInfo = new FileInfo(fileLocation);
                    var file_size = fileInfo.Length;

                    _logging.Add("Uploading " + fileName + " to ACONEX, Size: " + file_size + " bytes", false);
                    // Blocks on the async upload with .Result; a transport failure surfaces as an
                    // exception and lands in the generic catch below.
                    var response = client.UploadDocument(_projectId, fileLocation, schema, model).Result;

                    Console.WriteLine(string.Format("Response: {0}", response.StatusCode));

                    // Only 200 OK counts as success; any other status, including other 2xx codes,
                    // is an error and its response body is logged.
                    if (response.StatusCode == HttpStatusCode.OK){

                        cnt_success++;
                    }else{
                        cnt_error++;
                        success = false;
                        _logging.Add("Unable to upload file: " + fileLocation + " Status Code: " + response.StatusCode.ToString(), true);

                        string error = response.Content.ReadAsStringAsync().Result;
                        _logging.Add("Error: " +  error, true);
                    }
                }
                catch (IOException)
                {
                    cnt_error++;
                    success = false;
                    _logging.Add(($"Unable upload file: " + fileLocation + ". The process cannot access the file because it is being used by another process: " + TaskActions.Helpers.FileLockingHelper.FindLockerAppName(fileLocation)), true);
                }
                catch (Exception ex)
                {
                    cnt_error++;
                    success = false;
                    _logging.Add("Unable to upload file: " + fileLocation + " Exception: " + ex.GetType().Name + ": " + ex.Message, true);
                }
            }



            // Per-file errors appear only in _logging and the false return; this message does not
            // carry them.
            message = GetName() + ": Completed.";
            return success;
        }

        /// <summary>
        /// Builds the upload model by reflecting over every public property and matching it to a
        /// configured field by XmlElement name, or by property name when there is none. FixedValue
        /// text is parsed to bool, uint, long or DateTime, or assigned as is for string and object;
        /// unparsable text silently leaves the default. Mapped values come from the paired XML
        /// file, and missing keys, parse failures or other property types are collected and logged
        /// together. For example, a "DocumentNumber" field set to "AutoNumber" sets the AutoNumber
        /// flag instead of a value.
        /// </summary>
        private AconexUploadDocumentModel MapValues(AttributeMappingConfig attributeMappingConfig, AttributeMappingDetail mappingDetail)
        {
            var failedFields = new List<string>();
            var metaFieldsMapped = 0;

            var model = new AconexUploadDocumentModel();

            // Set on every model, since each call here is for an upload that carries a file.
            model.HasFile = true;

            foreach (var prop in typeof(AconexUploadDocumentModel).GetProperties())
            {
                string propName = prop.Name;
                XmlElementAttribute xmlEl = (XmlElementAttribute)Attribute.GetCustomAttribute(prop, typeof(XmlElementAttribute));
                if (xmlEl != null)
                {
                    // An XmlElement attribute with no ElementName falls back to the property name.
                    if (!string.IsNullOrEmpty(xmlEl.ElementName))
                    {
                        propName = xmlEl.ElementName;
                    }
                }

                var field = _fields.FirstOrDefault(f => f.id == propName);
                if (field != null)
                {
                    // AutoNumber is honoured only for DocumentNumber; on any other property that
                    // option matches none of the branches and is skipped.
                    if (propName == "DocumentNumber" && field.fillOption == "AutoNumber")
                    {
                        //set the AutoNumber Flag
                        model.AutoNumber = true;
                    }
                    else if (field.fillOption == "FixedValue")
                    {
                        // Unlike the Mapped branch, parse failures here are not recorded in
                        // failedFields.
                        if (prop.PropertyType == typeof(bool))
                        {
                            if (bool.TryParse(field.value, out bool result))
                            {
                                prop.SetValue(model, result);
                            }

                        }
                        else if (prop.PropertyType == typeof(uint))
                        {
                            if (UInt32.TryParse(field.value, out UInt32 result))
                            {
                                prop.SetValue(model, result);
                            }
                        }
                        else if (prop.PropertyType == typeof(long))
                        {
                            if (Int64.TryParse(field.value, out Int64 result))
                            {
                                prop.SetValue(model, result);
                            }
                        }
                        else if (prop.PropertyType == typeof(DateTime))
                        {
                            if (DateTime.TryParse(field.value, out DateTime result))
                            {
                                prop.SetValue(model, result);
                            }
                        }
                        else if (prop.PropertyType == typeof(string) || prop.PropertyType == typeof(object))
                        {
                            prop.SetValue(model, field.value);
                        }

                    }
                    else if (field.fillOption == "Mapped" && attributeMappingConfig != null && mappingDetail != null && mappingDetail.AttributeXMLFile != null)
                    {
                        // The XML file is read again for every Mapped property; keys of the result
                        // are compared with the property or element name.
                        var environmentData = AttributeXMLMapper.GetEnvironmentDataFromXMLFile(mappingDetail.AttributeXMLFile, attributeMappingConfig);

                        if (environmentData.ContainsKey(propName))
                        {
                            metaFieldsMapped++;

                            if (prop.PropertyType == typeof(bool))
                            {
                                if (bool.TryParse(environmentData[propName], out bool result))
                                {
                                    prop.SetValue(model, result);
                                } else
                                {
                                    failedFields.Add(propName);
                                }

                            }
                            else if (prop.PropertyType == typeof(uint))
                            {
                                if (UInt32.TryParse(environmentData[propName], out UInt32 result))
                                {
                                    prop.SetValue(model, result);
                                }
                                else
                                {
                                    failedFields.Add(propName);
                                }
                            }
                            else if (prop.PropertyType == typeof(long))
                            {
                                if (Int64.TryParse(environmentData[propName], out Int64 result))
                                {
                                    prop.SetValue(model, result);
                                }
                                else
                                {
                                    failedFields.Add(propName);
                                }
                            }
                            else if (prop.PropertyType == typeof(DateTime))
                            {
                                if (DateTime.TryParse(environmentData[propName], out DateTime result))
                                {
                                    prop.SetValue(model, result);
                                }
                                else
                                {
                                    failedFields.Add(propName);
                                }
                            }
                            else if (prop.PropertyType == typeof(string) || prop.PropertyType == typeof(object) )
                            {
                                prop.SetValue(model, environmentData[propName]);
                            }
                            else
                            {

                                //the property is not one of types we are matching 
                                failedFields.Add(propName);
                            }

                        }
                        else
                        {
                            // A key missing from the metadata is reported as failed instead of
                            // being left silently at its default.
                            failedFields.Add(propName);
                        }
                    }
                }
            }

            // Failures are only logged; the model is still returned and the upload goes ahead with
            // those properties at their defaults.
            if (failedFields.Count > 0)
            {
                _logging.Add("Fields " + string.Join(",", failedFields) + " could not be mapped to the metadata.", true);
            }

            

            return model;

        }
        /// <summary>
        /// Runs a lookup named by methodName, trimmed and compared without case: "getprojects" and
        /// "getdocumentschema" return JSON, any other name throws. Every failure, token problems
        /// included, is rethrown as a plain Exception whose message holds the method name, the
        /// original message and the log so far, so the original exception type is not kept.
        /// </summary>
        public string ExecuteMethod(TaskActionConfig actionConfig, string methodName, out string log)
        {
            StringBuilder logBuilder = new StringBuilder();
            try
            {
                _oauthToken = actionConfig.GetToken("Aconex", actionConfig.CurrentProjectId);

                if (_oauthToken == null)
                {
                    throw new Exception("An Aconex token is not available.");
                }

                logBuilder.AppendLine("Checking Aconex Authenticated by " + _oauthToken.AuthenticatedBy);

                if (_oauthToken.IsInvalid)
                {
                    throw new Exception("Your Aconex access token has become invalid. A Dalrafen Administrator must re-authorize on the Server Settings/OAuth page.");
                }

                ValidationOauthToken(actionConfig);

                if (_oauthToken == null)
                {
                    throw new Exception("Unable to refresh Aconex access, try reauthenticating.");
                }

                switch (methodName.Trim().ToLower())
                {
                    case "getprojects":
                        logBuilder.AppendLine("Retrieving projects from Aconex");
                        // Loads region so the client targets the right endpoint; the schema case
                        // also needs the project ID.
                        GetConfiguration(actionConfig);
                        string projects = GetProjects(logBuilder);
                        log = logBuilder.ToString();
                        return projects;
                    case "getdocumentschema":
                        logBuilder.AppendLine("Retrieving document schema from Aconex");
                        GetConfiguration(actionConfig);
                        string schema = GetDocumentSchema(logBuilder);
                        log = logBuilder.ToString();
                        return schema;
                    case "searchfiles":
                    // "searchfiles" falls through to default and is rejected like an unknown name.
                    default:
                        throw new Exception("Unable to retrieve action method: " + methodName);

                }
            }
            catch (Exception ex)
            {
                log = logBuilder.ToString();
                throw new Exception("Error executing method \"" + methodName + "\": " + ex.Message + ":" + log);
            }
        }

        /// <summary>
        /// Reports the action as asynchronous whatever the configuration.
        /// </summary>
        public bool GetIsSynchronous(TaskActionConfig actionConfig)
        {
            return false;
        }

        public string GetName()
        {
            return "Aconex Upload";
        }

        public string GetDisplayName()
        {
            return GetName();
        }

        /// <summary>
        /// Also overwrites the shared _oauthToken as a side effect; returns an empty string when no
        /// token exists.
        /// </summary>
        public string GetOAuthUser(TaskActionConfig actionConfig)
        {
            _oauthToken = actionConfig.GetToken("Aconex", actionConfig.CurrentProjectId);
            if (_oauthToken != null)
            {
                return _oauthToken.AuthenticatedBy;
            }
            else
            {
                return String.Empty;
            }


        }
        public bool TestBeforeExecute()
        {
            
            
            return true;
        }

        /// <summary>
        /// Checks token and settings by fetching the live document schema. Every schema field whose
        /// Identifier is not among the configured field ids is logged as missing, but that does not
        /// fail the test, which still returns true with the log as message. Any exception, such as
        /// a bad region or project ID, yields false with a generic message; the exception text goes
        /// only into the log, which is not returned.
        /// </summary>
        public bool TestConfiguration(TaskActionConfig action, out string message)
        {
            // Logging is created without a task because a configuration test runs outside any
            // task.
            _logging = new Logging();

            try
            {

                _oauthToken = action.GetToken("ACONEX", action.CurrentProjectId);

                if (_oauthToken == null)
                {
                    message = "You must authenticate Dalrafen with ACONEX.";
                    return false;
                }

                if (_oauthToken.IsInvalid)
                {
                    message = "Your ACONEX access token has become invalid. A Dalrafen Administrator must re-authorize on the Server Settings/OAuth page.";
                    return false;
                }

                ValidationOauthToken(action);
                GetConfiguration(action);


                var client = AconexClient.GetClient(_region, _oauthToken.AuthToken);
                var schema = client.GetDocumentSchema(_projectId);
                foreach (var field in schema.EntityCreationSchemaFields.Items)
                {
                    var propId = "";
                    var name = "";
                    // Schema items arrive as either multi-value or single-value field types; any
                    // other type leaves propId and name empty.
                    if(field is RegisterSchemaEntityCreationSchemaFieldsMultiValueSchemaField)
                    {
                        propId = ((RegisterSchemaEntityCreationSchemaFieldsMultiValueSchemaField)field).Identifier;
                        name  = ((RegisterSchemaEntityCreationSchemaFieldsMultiValueSchemaField)field).FieldName;
                        
                    }else if(field is RegisterSchemaEntityCreationSchemaFieldsSingleValueSchemaField)
                    {
                        propId = ((RegisterSchemaEntityCreationSchemaFieldsSingleValueSchemaField)field).Identifier;
                        name = ((RegisterSchemaEntityCreationSchemaFieldsSingleValueSchemaField)field).FieldName;
                    }

                    if (!_fields.Any(f=>f.id == propId))
                    {
                        _logging.Add("Configuration missing field: " + name, true);
                        message = _logging.ToString();
                        
                    }

                }

                _logging.Add("A valid configuration is available", true);
                message = _logging.ToString();
                return true;
            }
            catch (Exception ex)
            {
                _logging.Add("Error during test of post task action. Error: " + ex.Message, true);
                message = "Unable to access project information.";
                return false;
            }
        }

        /// <summary>
        /// Builds a new client from the current region and token and returns the project list
        /// serialized to JSON.
        /// </summary>
        private string GetProjects(StringBuilder logBuilder)
        {
            AconexClient client = AconexClient.GetClient(_region, _oauthToken.AuthToken);

            var response = client.GetProjects();
            return SerializeObject(response);
        }

        /// <summary>
        /// Needs _projectId from GetConfiguration; the returned schema is serialized to JSON for
        /// the caller.
        /// </summary>
        private string GetDocumentSchema(StringBuilder logBuilder)
        {
            AconexClient client = AconexClient.GetClient(_region, _oauthToken.AuthToken);

            var response = client.GetDocumentSchema(_projectId);
            return SerializeObject(response);
        }

        /// <summary>
        /// Compares expiry with UTC now plus ten minutes, for example a token expiring in 9 minutes
        /// is re-fetched and one expiring in 11 is kept; the re-fetched value can be null.
        /// </summary>
        private void ValidationOauthToken(TaskActionConfig action)
        {
            if (_oauthToken.Expires <= DateTime.UtcNow.AddMinutes(10))
            {
                _oauthToken = action.GetToken("Aconex", action.CurrentProjectId);
            }
        }

        /// <summary>
        /// Reads "region", "projectId" and "fields" into instance fields; absent keys keep earlier
        /// values, so settings persist across calls on the same instance. An unparsable projectId
        /// keeps the old value, while unparsable fields JSON resets the list to empty.
        /// </summary>
        private void GetConfiguration(TaskActionConfig config)
        {


            if (config.Parameters.ContainsKey("region"))
            {
                try
                {
                    _region = config.Parameters["region"];
                }
                catch (Exception) { }
            }

            if (config.Parameters.ContainsKey("projectId"))
            {
                try
                {
                    _projectId = Int64.Parse(config.Parameters["projectId"]);
                }
                catch (Exception) { }
            }

            if (config.Parameters.ContainsKey("fields"))
            {
                try
                {
                    _fields = DeserializeObject<List<AconexUploadActionField>>(config.Parameters["fields"]);
                }
                catch (Exception) { _fields = new List<AconexUploadActionField>(); }
            }

        }

    }



}
