/*
 * Wraps the Aconex REST API behind blocking and async calls that share one HttpClient. GetClient
 * builds that client with a region-based address and a bearer token, and builds a Refit proxy on
 * top of it that reads and writes XML. The read operations call the proxy on the thread pool and
 * block for the result. The upload and supersede methods skip Refit: each reads the whole file,
 * turns the metadata into XML with GenerateXml, hand-builds a multipart/mixed body, and posts it
 * through the shared client. RefreshToken changes that shared client's Authorization header, so
 * both paths pick up the new token.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Xml;
using System.Xml.Serialization;
using DalrafenAconexApi.Models;
using Refit;

namespace DalrafenAconexApi
{
    public class AconexClient
    {
        /// <summary>
        /// Holds the Authorization default header that RefreshToken replaces; the upload methods
        /// send through it directly.
        /// </summary>
        HttpClient _httpClient;
        IAconexClient _aconexClient;

        /// <summary>
        /// RefreshToken only changes this HttpClient, so the Refit calls see a new token only if
        /// aconexClient was built on this same HttpClient, as GetClient does.
        /// </summary>
        public AconexClient(HttpClient httpClient, IAconexClient aconexClient) {
            _httpClient = httpClient;
            _aconexClient = aconexClient;
        }

        public static AconexClient GetClient(string region, string accessToken)
        {
            var httpClient = new HttpClient
            {
                BaseAddress = new Uri($"https://{region}.aconex.com/api"),
                DefaultRequestHeaders =
                {
                    Authorization = new AuthenticationHeaderValue("Bearer", accessToken)
                }
            };

            // Refit's XML serializer makes the proxy send and parse XML bodies, matching the XML
            // models such as AconexBackgroundJobStatus.
            var refitSettings = new RefitSettings {
                ContentSerializer = new XmlContentSerializer()
            };

            // The proxy is bound to the same HttpClient, so it shares its base address and its
            // default Authorization header.
            var aconexClient = RestService.For<IAconexClient>(httpClient, refitSettings);

            return new AconexClient(httpClient, aconexClient);
        }

        public void RefreshToken(string accessToken)
        {
            _httpClient.DefaultRequestHeaders.Remove("Authorization");
            // Changes a default header, so every later request from both the proxy and the upload
            // methods carries the new token.
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        }

        public ProjectResults GetProjects() {
            // Task.Run moves the async call off the caller's synchronization context before
            // .Result blocks. A failure arrives wrapped in an AggregateException.
            return System.Threading.Tasks.Task.Run(() => _aconexClient.GetProjects()).Result;
        }

        public AconexRegisterSearch GetDocuments(long projectId, string searchQuery, int page, int pageSize, string returnFields = "") {
            // Only the empty string selects the default field list; null fails this test and is
            // passed on unchanged.
            if (returnFields == "") {
                returnFields = "approved,asBuiltRequired,attribute1,attribute2,attribute3,attribute4,author,authorisedBy,category,check1,check2,comments,comments2,confidential,contractDeliverable,contractnumber,contractordocumentnumber,contractorrev,current,date1,date2,discipline,docno,doctype,filename,fileSize,fileType,forreview,markupLastModifiedDate,milestonedate,modifiedby,numberOfMarkups,packageNumber,percentComplete,plannedsubmissiondate,printSize,projectField1,projectField2,projectField3,received,reference,registered,reviewed,reviewSource,reviewstatus,revision,revisiondate,selectlist1,selectlist2,selectlist3,selectlist4,selectlist5,selectlist6,selectlist7,selectlist8,selectlist9,selectlist10,scale,statusid,tagNumber,title,toclient,trackingid,versionnumber,vdrcode,vendordocumentnumber,vendorrev,versionnumber";
            }
            
            // The proxy takes pageSize before page, the reverse of this method's parameter order,
            // and always asks for the PAGED search type.
            return System.Threading.Tasks.Task.Run(() => _aconexClient.GetDocuments(projectId, searchQuery, returnFields, "PAGED", pageSize, page)).Result;
        }

        /// <summary>
        /// Asks for the project-wide register schema; the overload below narrows it to one document
        /// type. Either result can feed GenerateXml through the upload methods.
        /// </summary>
        public RegisterSchema GetDocumentSchema(long projectId) {
            return System.Threading.Tasks.Task.Run(() => _aconexClient.GetDocumentSchema(projectId)).Result;
        }

        public RegisterSchema GetDocumentSchema(long projectId, long documentTypeId) {
            return System.Threading.Tasks.Task.Run(() => _aconexClient.GetDocumentSchema(projectId, documentTypeId)).Result;
        }

        public RegisterDocument GetDocumentMetadata(long projectId, long documentId) {
            return System.Threading.Tasks.Task.Run(() => _aconexClient.GetDocumentMetadata(projectId, documentId)).Result;
        }

        /// <summary>
        /// Blocks until the proxy returns the file's content stream; the caller reads it from
        /// there.
        /// </summary>
        public Stream DownloadDocument(long projectId, long documentId) {
            return System.Threading.Tasks.Task.Run(() => _aconexClient.DownloadDocument(projectId, documentId)).Result;
        }

        public Stream DownloadDocumentAsZip(long projectId, long documentId) {
            return System.Threading.Tasks.Task.Run(() => _aconexClient.DownloadDocumentAsZip(projectId, documentId)).Result;
        }

        public AconexProjectFieldResult GetProjectFields(long projectId) {
            return System.Threading.Tasks.Task.Run(() => _aconexClient.GetProjectFields(projectId)).Result;
        }
        
        /// <summary>
        /// Pass a job id of the kind carried in AconexChunkUploadResult.JobId to read the job's
        /// state as an AconexBackgroundJobStatus.
        /// </summary>
        public AconexBackgroundJobStatus GetUploadJobStatus(long projectId, long jobId)
        {
            return System.Threading.Tasks.Task.Run(() => _aconexClient.GetUploadJobStatus(projectId, jobId)).Result;
        }
        
        public async System.Threading.Tasks.Task<HttpResponseMessage> UploadDocument(long projectId, string file, RegisterSchema schema, AconexUploadDocumentModel documentMetadata) {
            // Aconex does not support multipart documents anymore so we need to do it manually.

            var fileName = Path.GetFileName(file);
            // The whole file is held in memory and base64 grows it by a third: every 3 bytes
            // become 4 characters, so a 30 MB file becomes a 40 MB string.
            var b64 = Convert.ToBase64String(System.IO.File.ReadAllBytes(file));
            // DocumentNumber is kept here, because excludeDocumentNumber stays false for a new
            // registration.
            var xml = GenerateXml(schema, documentMetadata);

            var request = new HttpRequestMessage(HttpMethod.Post, $"api/projects/{projectId}/register");
            request.Headers.Add("X-Filename", fileName);

            // The first part has an empty header block and carries the metadata XML. The second
            // part carries an X-Filename header and then the base64 file text. Each delimiter is
            // the literal myboundary, which must match the boundary named in the Content-Type
            // below.
            var content = new StringContent(
                "--myboundary\r\n" +
                "\r\n" +
                xml + "\r\n" +
                "--myboundary\r\n" +
                "X-Filename: " + fileName + "\r\n" +
                "\r\n" +
                b64 +
                "\r\n" +
                "\r\n--myboundary\r\n"
            );
            request.Content = content;
            // StringContent sets its own text/plain Content-Type, so it is removed first and
            // replaced with the multipart type that names myboundary.
            content.Headers.Remove("Content-Type");
            content.Headers.TryAddWithoutValidation("Content-Type", "multipart/mixed; boundary=myboundary");

            // Returns the raw response without checking its status; the caller must inspect it.
            return await _httpClient.SendAsync(request);
        }
        
	    public async System.Threading.Tasks.Task<HttpResponseMessage> UploadDocumentWithFilenameOverride(long projectId, string file, string fileNameOverride, RegisterSchema schema, AconexUploadDocumentModel documentMetadata) {
	        // Aconex does not support multipart documents anymore so we need to do it manually.
		
            var fileName = Path.GetFileName(file);
            var b64 = Convert.ToBase64String(System.IO.File.ReadAllBytes(file));
            var xml = GenerateXml(schema, documentMetadata);
		
            var request = new HttpRequestMessage(HttpMethod.Post, $"api/projects/{projectId}/register");
            // The name sent to Aconex comes from fileNameOverride, both in this header and in the
            // body part, while the bytes still come from file.
            request.Headers.Add("X-Filename", fileNameOverride);
		
            var content = new StringContent(
                "--myboundary\r\n" +
                "\r\n" +
                xml + "\r\n" +
                "--myboundary\r\n" +
                "X-Filename: " + fileNameOverride + "\r\n" +
                "\r\n" +
                b64 +
                "\r\n" +
                "\r\n--myboundary\r\n"
            );
            request.Content = content;
            content.Headers.Remove("Content-Type");
            content.Headers.TryAddWithoutValidation("Content-Type", "multipart/mixed; boundary=myboundary");
		
            return await _httpClient.SendAsync(request);
        }
	    
        public async System.Threading.Tasks.Task<AconexChunkUploadResult> UploadDocumentInChunksWithFilenameOverride(long projectId, string file, string fileNameOverride, RegisterSchema schema, AconexUploadDocumentModel documentMetadata) {
            // Aconex does not support multipart documents anymore so we need to do it manually.

            var fileName = Path.GetFileName(file);
            var b64 = Convert.ToBase64String(System.IO.File.ReadAllBytes(file));
            var xml = GenerateXml(schema, documentMetadata);

            // asyncLargeFileRegister=true asks for the asynchronous register, whose reply is
            // parsed below as an AconexChunkUploadResult rather than returned raw.
            var request = new HttpRequestMessage(HttpMethod.Post, $"api/projects/{projectId}/register?asyncLargeFileRegister=true");
            request.Headers.Add("X-Filename", fileNameOverride);
            // Added on the request headers; the Content-Length removed below is then not sent
            // alongside the chunked encoding.
            request.Headers.Add("Transfer-Encoding", "chunked");

            var content = new StringContent(
                "--myboundary\r\n" +
                "\r\n" +
                xml + "\r\n" +
                "--myboundary\r\n" +
                "X-Filename: " + fileNameOverride + "\r\n" +
                "\r\n" +
                b64 +
                "\r\n" +
                "\r\n--myboundary\r\n"
            );
            request.Content = content;
            content.Headers.Remove("Content-Type");
            content.Headers.TryAddWithoutValidation("Content-Type", "multipart/mixed; boundary=myboundary");
            content.Headers.Remove("Content-Length");

            var httpresponse = await _httpClient.SendAsync(request);
            // The body is read before the status check, so a failure can carry the server's text
            // in its exception.
            var response = await httpresponse.Content.ReadAsStringAsync();

            if (httpresponse.IsSuccessStatusCode) {
                // XmlSerializer expects the RegisterDocumentResult root with no namespace; any
                // other root makes Deserialize throw InvalidOperationException.
                var serializer = new XmlSerializer(typeof(AconexChunkUploadResult));
                using (StringReader sr = new StringReader(response)) {
                    return (AconexChunkUploadResult)serializer.Deserialize(sr);
                }
            }
            else {
                // A failed status becomes a plain Exception whose message is the response body;
                // the status code is not kept.
                throw new Exception(response);
            }
        }
        
        /// <summary>
        /// Same request as UploadDocumentInChunksWithFilenameOverride, except the name sent is
        /// taken from the file path.
        /// </summary>
        public async System.Threading.Tasks.Task<AconexChunkUploadResult> UploadDocumentInChunks(long projectId, string file, RegisterSchema schema, AconexUploadDocumentModel documentMetadata) {
            // Aconex does not support multipart documents anymore so we need to do it manually.

            var fileName = Path.GetFileName(file);
            var b64 = Convert.ToBase64String(System.IO.File.ReadAllBytes(file));
            var xml = GenerateXml(schema, documentMetadata);

            var request = new HttpRequestMessage(HttpMethod.Post, $"api/projects/{projectId}/register?asyncLargeFileRegister=true");
            request.Headers.Add("X-Filename", fileName);
            request.Headers.Add("Transfer-Encoding", "chunked");

            var content = new StringContent(
                "--myboundary\r\n" +
                "\r\n" +
                xml + "\r\n" +
                "--myboundary\r\n" +
                "X-Filename: " + fileName + "\r\n" +
                "\r\n" +
                b64 +
                "\r\n" +
                "\r\n--myboundary\r\n"
            );
            request.Content = content;
            content.Headers.Remove("Content-Type");
            content.Headers.TryAddWithoutValidation("Content-Type", "multipart/mixed; boundary=myboundary");
            content.Headers.Remove("Content-Length");

            var httpresponse = await _httpClient.SendAsync(request);
            var response = await httpresponse.Content.ReadAsStringAsync();

            if (httpresponse.IsSuccessStatusCode) {
                var serializer = new XmlSerializer(typeof(AconexChunkUploadResult));
                using (StringReader sr = new StringReader(response)) {
                    return (AconexChunkUploadResult)serializer.Deserialize(sr);
                }
            }
            else {
                throw new Exception(response);
            }
        }

        public async System.Threading.Tasks.Task<HttpResponseMessage> SupersedeDocument(long projectId, long documentId, string file, RegisterSchema schema, AconexUploadDocumentModel documentMetadata) {
            var fileName = Path.GetFileName(file);
            var b64 = Convert.ToBase64String(System.IO.File.ReadAllBytes(file));
            // Passing true drops DocumentNumber from the XML, so any number set in the metadata is
            // not written for a supersede.
            var xml = GenerateXml(schema, documentMetadata, true);

            var request = new HttpRequestMessage(HttpMethod.Post,
                $"api/projects/{projectId}/register/{documentId}/supersede");
            request.Headers.Add("X-Filename", fileName);

            var content = new StringContent(
                "--myboundary\r\n" +
                "\r\n" +
                xml + "\r\n" +
                "--myboundary\r\n" +
                "X-Filename: " + fileName + "\r\n" +
                "\r\n" +
                b64 +
                "\r\n" +
                "\r\n--myboundary\r\n"
            );
            request.Content = content;
            content.Headers.Remove("Content-Type");
            content.Headers.TryAddWithoutValidation("Content-Type", "multipart/mixed; boundary=myboundary");

            return await _httpClient.SendAsync(request);
        }

        /// <summary>
        /// Combines the supersede path with the asynchronous register flag and returns the parsed
        /// job result, throwing on a failed status like the other InChunks methods.
        /// </summary>
        public async System.Threading.Tasks.Task<AconexChunkUploadResult> SupersedeDocumentInChunks(long projectId, long documentId, string file, RegisterSchema schema, AconexUploadDocumentModel documentMetadata) {
            var fileName = Path.GetFileName(file);
            var b64 = Convert.ToBase64String(System.IO.File.ReadAllBytes(file));
            var xml = GenerateXml(schema, documentMetadata, true);

            var request = new HttpRequestMessage(HttpMethod.Post,
                $"api/projects/{projectId}/register/{documentId}/supersede?asyncLargeFileRegister=true");
            request.Headers.Add("X-Filename", fileName);
            request.Headers.Add("Transfer-Encoding", "chunked");

            var content = new StringContent(
                "--myboundary\r\n" +
                "\r\n" +
                xml + "\r\n" +
                "--myboundary\r\n" +
                "X-Filename: " + fileName + "\r\n" +
                "\r\n" +
                b64 +
                "\r\n" +
                "\r\n--myboundary\r\n"
            );
            request.Content = content;
            content.Headers.Remove("Content-Type");
            content.Headers.TryAddWithoutValidation("Content-Type", "multipart/mixed; boundary=myboundary");
            content.Headers.Remove("Content-Length");

            var httpresponse = await _httpClient.SendAsync(request);
            var response = await httpresponse.Content.ReadAsStringAsync();

            if (httpresponse.IsSuccessStatusCode) {
                var serializer = new XmlSerializer(typeof(AconexChunkUploadResult));
                using (StringReader sr = new StringReader(response)) {
                    return (AconexChunkUploadResult)serializer.Deserialize(sr);
                }
            }
            else {
                throw new Exception(response);
            }
        }

        /// <summary>
        /// Builds the Document XML from the public properties of AconexUploadDocumentModel. A
        /// property is written only if the schema has a single- or multi-value field with its
        /// element name, or if the name is AutoNumber. It is also skipped when its value is null,
        /// or when it is DocumentNumber and excludeDocumentNumber is true.
        /// </summary>
        static string GenerateXml(RegisterSchema schema, AconexUploadDocumentModel documentMetadata, bool excludeDocumentNumber = false) {
            // Get the valid metadata to write for this Document Schema. Any other values can cause upload errors.

            // Create writer settings so the XML declaration is omitted
            XmlWriterSettings settings = new XmlWriterSettings();
            // Leaving out the declaration keeps the output a bare fragment that starts with the
            // Document element, fit to sit inside a multipart body part.
            settings.OmitXmlDeclaration = true;

            String output;

            using (StringWriter stringWriter = new StringWriter()) {
                using (XmlWriter writer = XmlWriter.Create(stringWriter, settings)) {
                    writer.WriteStartElement("Document");

                    // Use reflection to get through required properties the document upload model.
                    foreach (var prop in typeof(AconexUploadDocumentModel).GetProperties()) {
                        // The element name defaults to the property name; the schema lookup below
                        // uses the same resolved name.
                        var propName = prop.Name;

                        // Check if the property has a Xml element name provided.
                        var elem = (XmlElementAttribute)Attribute.GetCustomAttribute(prop, typeof(XmlElementAttribute));
                        // For example, a property Foo marked [XmlElement("Bar")] is written as a
                        // Bar element and matched against a schema field whose Identifier is Bar.
                        if (elem != null && !string.IsNullOrEmpty(elem.ElementName)) {
                            propName = elem.ElementName;
                        }

                        // If schema fields exist the metadata value we're trying to populate.
                        var schemaField = schema.EntityCreationSchemaFields.Items.FirstOrDefault(i =>
                            i is RegisterSchemaEntityCreationSchemaFieldsMultiValueSchemaField
                                ? ((RegisterSchemaEntityCreationSchemaFieldsMultiValueSchemaField)i).Identifier ==
                                  propName
                                : (i is RegisterSchemaEntityCreationSchemaFieldsSingleValueSchemaField) &&
                                  ((RegisterSchemaEntityCreationSchemaFieldsSingleValueSchemaField)i).Identifier ==
                                  propName);

                        // Schema items of any other type never match, so schemaField stays null
                        // for them. AutoNumber is the one name written without a matching schema
                        // field.
                        if (schemaField != null || propName == "AutoNumber") {
                            // Skips only when both excludeDocumentNumber is true and the name is
                            // DocumentNumber; every other combination writes the property.
                            if (!excludeDocumentNumber || propName != "DocumentNumber") {
                                // Include it in the upload XML
                                var val = prop.GetValue(documentMetadata, null);
                                // bool and DateTime values box to non-null, so a qualifying
                                // property of those types is always written. Only null references
                                // and empty nullables are left out.
                                if (val != null) {
                                    writer.WriteStartElement(propName);

                                    // The test matches only bool itself; a bool? property goes to
                                    // the final branch and is written through ToString.
                                    if (prop.PropertyType == typeof(bool)) {
                                        // Boolean values MUST be in lowercase
                                        writer.WriteString(val.ToString().ToLower());
                                    }
                                    else if (prop.PropertyType == typeof(DateTime)) {
                                        // Aconex requires dates to be in a specific format: yyyy-MM-ddTHH:mm:ss.fffZ
                                        // A date and time is sent in UTC; a date-only field (DataType date) keeps its day.
                                        var date = (DateTime)val;
                                        // A value with Kind Local or Unspecified is converted to
                                        // UTC: local 10:00 at UTC+2 becomes 08:00. A date-only
                                        // field skips this, so local 01:00 at UTC+2 does not roll
                                        // back to 23:00 on the previous day.
                                        if (elem == null || elem.DataType != "date") {
                                            date = date.ToUniversalTime();
                                        }
                                        // T and Z are copied as literal characters, and fff gives
                                        // milliseconds. The invariant culture keeps the digits and
                                        // colon separators fixed whatever the machine's locale.
                                        writer.WriteString(date.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture));
                                    }
                                    else {
                                        // If the schema field has values then we need to convert the text value to its relevant ID.
                                        if (schemaField is RegisterSchemaEntityCreationSchemaFieldsMultiValueSchemaField) {
                                            // Looks for a schema value whose Value text equals the
                                            // metadata text, ignoring case.
                                            var matchingValue =
                                                ((RegisterSchemaEntityCreationSchemaFieldsMultiValueSchemaField)
                                                        schemaField)
                                                    .SchemaValues.FirstOrDefault(x =>
                                                        x.Value.ToLower() == val.ToString().ToLower());
                                            // With no match, the caller's text is sent unchanged.
                                            if (matchingValue == null) {
                                                writer.WriteString(val.ToString());
                                            }
                                            else {
                                                // When a value has an Id, the Id is sent: input
                                                // approved that matches Approved with Id 7 writes 7.
                                                // Without an Id, the schema's own spelling Approved
                                                // is written.
                                                if (!matchingValue.IdSpecified) {
                                                    writer.WriteString(matchingValue.Value);
                                                }
                                                else {
                                                    writer.WriteString(matchingValue.Id.ToString());
                                                }
                                            }
                                        }
                                        else {
                                            // By default just write whatever value was passed. Most text field schemas will be handled this way.
                                            writer.WriteString(val.ToString());
                                        }
                                    }

                                    // Closes the element for this property, and so pairs with the
                                    // WriteStartElement above.
                                    writer.WriteEndElement();
                                }
                            }
                        }
                    }

                    // Closes the Document root opened before the loop.
                    writer.WriteEndElement();
                }

                // Read only after the inner using has disposed the XmlWriter, which flushes it;
                // reading earlier could miss buffered output.
                output = stringWriter.ToString();
            }

            return output;
        }
    }
}
