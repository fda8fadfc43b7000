/*
 * Wraps the Egnyte public API for reading folders and uploading files, using the OAuth token
 * passed to the constructor. Each request runs inside HttpHelper.RetryOnException with 3 attempts,
 * a 4-second delay and RateLimitException as the listed exception type. Every request goes through
 * the RestClient that GetEgnyteAPIClient builds lazily from the token. The three folder readers
 * reshape Egnyte's reply into JObjects with the keys id, parent_id, isRoot, path and name, so
 * callers handle one shape for roots, children and single folders. Progress and failures are
 * written to the caller's StringBuilder log. The upload methods throw SystemException on failure
 * instead of returning false.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using TaskActionAPI;
using TaskActions.Helpers;

namespace TaskActions.Egnyte
{
    /// <summary>
    /// An instance is bound to one token, and its client and domain are fixed by the first request
    /// it makes.
    /// </summary>
    public class EgnyteDataAccess
    {
        /// <summary>
        /// Created on first use by GetEgnyteAPIClient and reused for every later request; stays
        /// null while _oauthToken is null.
        /// </summary>
        private RestClient _egnyteAPIClient;
        /// <summary>
        /// AuthToken is read on each request for the Bearer header; Additional supplies the Egnyte
        /// domain when the client is built.
        /// </summary>
        private Token _oauthToken;
        /// <summary>
        /// Passed to every RetryOnException call so retries can be logged.
        /// </summary>
        private Logging _logging;


        /// <summary>
        /// Egnyte public API base address; {domain} is replaced with the domain held by the OAuth token
        /// </summary>
        public static string EgnyteDevAPI = "https://{domain}.egnyte.com";

        /// <summary>
        /// Autodesk BIM360 Hub Name
        /// </summary>
        public string DefaultBIM360Hub { get; set; }
        /// <summary>
        /// Only stores its arguments; no client is built and no request is made until a method
        /// needs one.
        /// </summary>
        public EgnyteDataAccess(Logging logging, Token oauthToken)
        {
            _logging = logging;
            _oauthToken = oauthToken;
        }
        /// <summary>
        /// Gets the root folders and sub projects or action folders of a project where roots exist.
        /// </summary>
        /// <param name="log">A reference to a StringBuilder that may contain logged feedback from request method</param>
        /// <returns></returns>
        public JArray GetRootFolders(StringBuilder log)
        {
            // Starts empty and is filled only by the request inside the delegate; on failure it is
            // appended to the log as the error text.
            string folderResponse = String.Empty;
            log.AppendLine("Retrieving root folders from Egnyte");
            // Set only inside the retry delegate, so if no attempt completes it stays false and
            // the method takes the failure path.
            bool requestComplete = false;
            // The delegate exists to account for RateLimitExceptions (429).
            HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () =>
            {
                // Lists the top-level folders of the domain; these have no parent, which is why
                // parent_id is set to null below.
                requestComplete = RestHelper.GetWebRequest(GetEgnyteAPIClient(), "/pubapi/v1/fs/", new Dictionary<string, string>()
                {{"Authorization", "Bearer " + _oauthToken.AuthToken}}, out folderResponse);

            }, new List<Type>(){typeof(RateLimitException)} );

            if (requestComplete)
            {
                log.AppendLine("The Egnyte root folders retrieved.");
                JObject objFolders;
                try
                {
                    // A reply that is not JSON gives an empty array, the same result as a domain
                    // with no folders.
                    objFolders = JObject.Parse(folderResponse);
                }
                catch (Exception e)
                {

                    log.AppendLine("Unable to parse the response selected folder data");
                    return new JArray();
                }

                JArray jobFolders = new JArray();
                // A reply with no "folders" key yields an empty array rather than an error.
                if (objFolders["folders"] != null)
                {
                    foreach (JObject objFolder in (JArray)objFolders["folders"])
                           {
                        // isRoot true and a null parent_id mark these entries as top level, while
                        // GetFolders and GetFolderDetails always set isRoot false.
                        jobFolders.Add(new JObject()
                        {
                            { "id", objFolder["folder_id"]},
                            { "parent_id", null},
                            {"isRoot", true},
                            { "path", objFolder["path"]},
                            {"name", objFolder["name"]}
                        });
                    }

                }

                return jobFolders;
            }
            // Reached only when the request did not complete; the raw response goes into the log
            // for the receipt.
            log.AppendLine(folderResponse);
            return new JArray();
        }
        /// <summary>
        /// Gets the root folders and sub projects or action folders of a project where roots exist.
        /// </summary>
        /// <param name="log">A reference to a StringBuilder that may contain logged feedback from request method</param>
        /// <param name="folderId">The Egnyte id of the folder to select the folders from</param>
        /// <returns></returns>
        public JArray GetFolders(StringBuilder log, string folderId)
        {
            string folderResponse = String.Empty;
            log.AppendLine("Retrieving folders from Egnyte");
           bool requestComplete = false;
            // The delegate exists to account for RateLimitExceptions (429).
            HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () =>
            {
                // Same endpoint as GetFolderDetails, but only the "folders" array of the reply is
                // read, so the result holds the children of folderId and not the folder itself.
                requestComplete = RestHelper.GetWebRequest(GetEgnyteAPIClient(), "/pubapi/v1/fs/ids/folder/" + folderId, new Dictionary<string, string>()
                {{"Authorization", "Bearer " + _oauthToken.AuthToken}}, out folderResponse);

            }, new List<Type>(){typeof(RateLimitException)} );

            if (requestComplete)
            {
                log.AppendLine("The Egnyte folders retrieved.");
                JObject objFolders;
                try
                {
                    objFolders = JObject.Parse(folderResponse);
                }
                catch (Exception e)
                {

                    log.AppendLine("Unable to parse the response selected folder data");
                    // Here a parse failure returns null while a failed request returns an empty
                    // array, so callers must handle both.
                    return null;
                }

                JArray jobFolders = new JArray();
                if (objFolders["folders"] != null)
                {
                    foreach (JObject objFolder in (JArray)objFolders["folders"])
                           {
                        // parent_id is copied from each child as Egnyte returns it.
                        jobFolders.Add(new JObject()
                        {
                            { "id", objFolder["folder_id"]},
                            { "parent_id", objFolder["parent_id"]},
                            {"isRoot", false},
                            { "path", objFolder["path"]},
                            {"name", objFolder["name"]}
                        });
                    }

                }

                return jobFolders;
            }
            log.AppendLine(folderResponse);
            return new JArray();

        }
        /// <summary>
        /// Returns one folder in the same five-key shape as GetFolders, or null when the request
        /// fails or the reply cannot be parsed; no exception reaches the caller.
        /// </summary>
        public JObject GetFolderDetails(StringBuilder log, string folderId)
        {
            log.AppendLine("Retrieving folder details for " + folderId);
            string folderResponse = string.Empty;
            bool requestComplete = false;
            HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds( 4), () =>
            {
                requestComplete = RestHelper.GetWebRequest(GetEgnyteAPIClient(),
                    "/pubapi/v1/fs/ids/folder/" + folderId, new Dictionary<string, string>()
                        {{"Authorization", "Bearer " + _oauthToken.AuthToken}}, out folderResponse);
            },new List<Type>(){typeof(RateLimitException)});

            if (requestComplete)
            {
                log.AppendLine("The selected Egnyte folder exists for " + folderId);
                JObject objFolder;
                try
                {

                    objFolder =  JObject.Parse(folderResponse);
                    // isRoot is always false here, even when folderId names a top-level folder,
                    // because the reply is not checked for that.
                    return new JObject()
                    {
                        {"id", objFolder["folder_id"]},
                        {"parent_id", objFolder["parent_id"]},
                        {"isRoot", false},
                        {"path", objFolder["path"]},
                        {"name", objFolder["name"]}
                    };
                }
                catch (Exception e)
                {

                    log.AppendLine("Unable to parse the response selected folder data");
                    return null;
                }
            }

            log.AppendLine("Unable to retrieve selected folder data");
            return null;
        }

        /// <summary>
        /// Uploads a file to egnyte
        /// </summary>
        /// <param name="log">StringBuilder containing information for the event receipt</param>
        /// <param name="targetFolderPath">The folder the file should reside in.</param>
        /// <param name="uploadFilePath">The name and path of the file being uploaded</param>
        /// <returns></returns>
        public bool UploadSimple(StringBuilder log, string targetFolderPath, string uploadFilePath)
        {
            // Only the name is used here for the log; the file itself is handed to RestHelper as
            // an attachment.
            FileInfo uploadFileInfo = new FileInfo(uploadFilePath);
            log.AppendLine("Uploading the new model " + uploadFileInfo.Name + " to Egnyte" );
            string response = string.Empty;
            var uploadSuccessful = false;
            HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () =>
            {
                // targetFolderPath is appended with no separator, so it must begin with "/"; for
                // example "/Shared/Jobs" gives "/pubapi/v1/fs-content/Shared/Jobs".
                uploadSuccessful = RestHelper.PostWebRequest(GetEgnyteAPIClient(),"/pubapi/v1/fs-content" + targetFolderPath,
                    new Dictionary<string, string>()
                        {
                            {"Authorization", "Bearer " + _oauthToken.AuthToken}
                        }, out response,
                    null,
                    new List<FileInfo>()
                    {
                        uploadFileInfo
                    });
            },new List<Type>(){typeof(RateLimitException)});

            // Failure throws with the response text, so whenever the method returns, it returns
            // true.
            if (!uploadSuccessful)
            {
                throw new SystemException("Error uploading file: " + uploadFilePath + ": " + response);
            }

            return true;
        }
        /// <summary>
        /// A workaround for larger uploads that should receive a timeout from the server. The file uploads in chunks to Egnyte
        /// </summary>
        /// <param name="log">StringBuilder containing information for the event receipt</param>
        /// <param name="targetFolderPath">The folder the file should reside in.</param>
        /// <param name="uploadFilePath">The name and path of the file being uploaded</param>
        /// <returns></returns>
        public bool UploadChunked(StringBuilder log, string targetFolderPath, string uploadFilePath, int chunkSize)
        {
            // The length is read once and drives the loop and the size of the last chunk.
            FileInfo fileInfo = new FileInfo(uploadFilePath);
            // Chunk numbers start at 1; the first request opens the upload session and later
            // requests join it.
            int chunkNumber = 1;
            long totalBytesRead = 0;
            log.AppendLine("Uploading the new model " + fileInfo.Name + " to Egnyte");
            string uploadId = string.Empty;
            using (BinaryReader br = new BinaryReader(new FileStream(uploadFilePath, FileMode.Open, FileAccess.Read)))
            {
                // With chunkSize 10, a 25-byte file is sent as 10, 10 and 5 bytes, and only the
                // third chunk is flagged last. A 20-byte file is sent as 10 and 10 bytes. A
                // zero-length file sends nothing and returns true.
                while (totalBytesRead < fileInfo.Length)
                {
                    byte[] fileData;
                    bool lastChunk = false;
                    // The strict comparison makes a remainder that exactly fills a chunk count as
                    // the last chunk, so the final request always carries the last-chunk flag.
                    if (totalBytesRead + chunkSize < fileInfo.Length)
                        fileData = br.ReadBytes(chunkSize);
                    else
                    {
                        // The cast cannot overflow, because this branch runs only when the
                        // remaining bytes are at most chunkSize.
                        fileData = br.ReadBytes((int) (fileInfo.Length - totalBytesRead));
                        lastChunk = true;
                    }

                    var uploadSuccessful = false;
                    // The first chunk carries no upload id; the header name passed last asks
                    // RestHelper to return X-Egnyte-Upload-Id into uploadId, which every later
                    // chunk must send.
                    if (chunkNumber == 1)
                    {
                        
                        HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () =>
                        {
                            var firstChunkHeaders = new Dictionary<string, string>()
                            {
                                {"X-Egnyte-Chunk-Num", chunkNumber.ToString()},
                                {"Authorization", "Bearer " + _oauthToken.AuthToken}
                            };
                            // When the whole file fits in one chunk, the first request also closes
                            // the upload.
                            if (lastChunk)
                                firstChunkHeaders.Add("X-Egnyte-Last-Chunk", "true");
                            uploadSuccessful = RestHelper.PostWebRequest(GetEgnyteAPIClient(),
                                "/pubapi/v1/fs-content-chunked" + targetFolderPath, firstChunkHeaders, out uploadId,
                                new List<Parameter>()
                                {
                                    new Parameter("requestBody", fileData, ParameterType.RequestBody, true)
                                }, null, "X-Egnyte-Upload-Id");
                        }, new List<Type>(){typeof(RateLimitException)});
                        

                        // The first request's response text goes to uploadId, so this error
                        // message carries only the file path.
                        if (!uploadSuccessful)
                        {
                            throw new SystemException("Error starting file uploading: " + uploadFilePath);
                        }
                    }
                    else
                    {
                        string uploadRepsonse = String.Empty;
                        if (lastChunk)
                        {
                            // This request carries "X-Egnyte-Last-Chunk". The service needs it to
                            // finish the file; a single-chunk upload sends it with chunk 1.
                            HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () =>
                            {
                                uploadSuccessful = RestHelper.PostWebRequest(GetEgnyteAPIClient(),
                                    "/pubapi/v1/fs-content-chunked" + targetFolderPath, new Dictionary<string, string>()
                                    {
                                        {"X-Egnyte-Upload-Id", uploadId},
                                        {"X-Egnyte-Chunk-Num", chunkNumber.ToString()},
                                        {"X-Egnyte-Last-Chunk", "true"},
                                        {"Authorization", "Bearer " + _oauthToken.AuthToken}
                                    }, out uploadRepsonse,
                                    new List<Parameter>()
                                    {
                                        new Parameter("requestBody", fileData, ParameterType.RequestBody, true)
                                    }, null, null);
                            }, new List<Type>(){typeof(RateLimitException)});
                        }
                        else
                        {
                            // Middle chunks carry the upload id and chunk number but no last-chunk
                            // flag, so the upload stays open for the next chunk.
                            HttpHelper.RetryOnException(_logging,3, TimeSpan.FromSeconds(4), () =>
                            {
                                uploadSuccessful = RestHelper.PostWebRequest(GetEgnyteAPIClient(),
                                    "/pubapi/v1/fs-content-chunked" + targetFolderPath, new Dictionary<string, string>()
                                    {
                                        {"X-Egnyte-Upload-Id", uploadId},
                                        {"X-Egnyte-Chunk-Num", chunkNumber.ToString()},
                                        {"Authorization", "Bearer " + _oauthToken.AuthToken}
                                    }, out uploadRepsonse,
                                    new List<Parameter>()
                                    {
                                        new Parameter("requestBody", fileData, ParameterType.RequestBody, true)
                                    }, null, null);
                            }, new List<Type>(){typeof(RateLimitException)});
                        }

                        if (!uploadSuccessful)
                        {
                            throw new SystemException("Error uploading file: " + uploadFilePath + ": " + uploadRepsonse);
                        }
                    }

                    // Advancing by the bytes actually read keeps totalBytesRead in step with the
                    // stream position, and the loop stops once it reaches the file length.
                    totalBytesRead += fileData.Length;
                    chunkNumber++;
                }
            }


            return true;
        }

        /// <summary>
        /// Lazy loads the Egnyte client and sets the domain from the Oauth token
        /// </summary>
        /// <returns>The Egnyte Restharp client</returns>
        private RestClient GetEgnyteAPIClient()
        {
            // While the token is null, nothing is built and null is returned, and a later call
            // retries the build.
            if (_egnyteAPIClient == null)
                if (_oauthToken != null)
                {
                    _egnyteAPIClient = new RestClient(EgnyteDevAPI.Replace("{domain}", _oauthToken.Additional));
                }

            return _egnyteAPIClient;
        }
    }
}
