/*
 * Uploads a local file, a byte array or a FileStream into a BIM360 or A360 project folder, and
 * copies an item's latest version into another folder, by calling the Data Management REST
 * endpoints through HTTPClientRequest. Every upload takes the same path: create a storage
 * location, find out whether a same-named item already exists in the folder, push the content
 * through BIM360UploadDirectToS3, then create either a new item (first version) or a new version
 * of the found item. The _typeOfUpload field is set near the start of each upload and copy call
 * from the project id prefix, and is later read by isRevitModel, getFileType and getVersionsType.
 * It is state kept on the instance between calls. Most failures surface as ApplicationException.
 */
using System;
using System.IO;
using Dalrafen.SkyScraperApiProxy.Models;
using Dalrafen.SkyScraperMonitor.Models;
using Dalrafen.SkyScraperMonitor.Utils;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Dalrafen.SkyScraperApiProxy
{
	public class BIM360Upload
	{
		/// <summary>
		/// Invoked once per outgoing request, so each request carries whatever token the delegate
		/// returns at that moment.
		/// </summary>
		private readonly Func<string> _getAccessToken;
		private readonly HTTPClientRequest _reqRespHelper;
		private readonly ILog _log;
		/// <summary>
		/// Holds "A360" or "BIM360". Until a public upload or copy method assigns it, it is null,
		/// and the type helpers then take the BIM360 branch because they only test for "A360".
		/// </summary>
		private string _typeOfUpload;

		public BIM360Upload(Func<string> getAccessToken, HTTPClientRequest reqRespHelper, ILog log)
		{
			_getAccessToken = getAccessToken;
			_reqRespHelper = reqRespHelper;
			_log = log;
		}

		/// <summary>
		/// Completes a signed S3 upload for the given bucket and object, passing length 0 and no
		/// eTags. Success is judged only by a non-empty location on the completion result.
		/// </summary>
		public bool CompleteS3Upload(string uploadKey, string bucketKey, string objectKey)
		{
			BIM360SignedS3UrlGenerator signedUploadGenerator = new BIM360SignedS3UrlGenerator(new[] { bucketKey, objectKey }, _getAccessToken, _reqRespHelper, _log);
			SignedS3CompletedUpload r =  signedUploadGenerator.completeUpload(uploadKey,0,null);
			return !String.IsNullOrEmpty(r.location);
		}

		/// <summary>
		/// Copies the tip version of sourceFileUrn into targetFolderId. If an item with the same
		/// display name and a matching extension type is already there, a new version is added to
		/// it; otherwise a new item is created. Returns true or throws.
		/// </summary>
		public bool CopyFile(string apiProjectId, string sourceFileUrn, string targetFolderId)
		{
			string _ = string.Empty;
			VersionDetailsForCopy versionDetails = getLatestVersionInformation(apiProjectId, sourceFileUrn);
			if (versionDetails == null)
			{
				throw new ApplicationException("Unable to find latest version information for source file " + sourceFileUrn);
			}

			// Project ids beginning with "b." are treated as BIM360 and all others as A360. The
			// value chooses the item and version type strings used later in this call.
			_typeOfUpload = "A360";
			if (apiProjectId.StartsWith("b."))
			{
				_typeOfUpload = "BIM360";
			}

			// Both types are passed through BIM360Utils.removeStartString with "items" and
			// "versions" and compared case-insensitively. An empty type on either side rejects the
			// match, and getFile then throws InvalidDataException for the same-named item instead
			// of returning it.
			string itemId = getFile(apiProjectId, targetFolderId, versionDetails.FileName, ft =>
			{
				// ensure that the target file being replaced is of the same file type as revit.
				if (string.IsNullOrEmpty(ft)) return false;
				if (string.IsNullOrEmpty(versionDetails.ExtensionType)) return false; // don't know what file types are currently in the folder, so can't check that we are uploading the same source type as what already exists
				var rft = BIM360Utils.removeStartString(ft,"items","versions");
				var cft = BIM360Utils.removeStartString(versionDetails.ExtensionType,"items","versions");
				return rft.ToLower() == cft.ToLower();
			});
			// An empty id means that no page of the folder held an item with this display name.
			if (string.IsNullOrEmpty(itemId)) // OK to CreateFirstCopy
			{
				if (!createFirstCopy(apiProjectId, targetFolderId, versionDetails))
				{
					throw new ApplicationException("Unable to create first version of copy: " + versionDetails.FileName);
				}
			}
			else // update version of model with copy already type matching
			{
				if (!createNewVersionWithCopy(itemId, apiProjectId, targetFolderId, versionDetails))
				{
					throw new ApplicationException("Unable to create a new version of file: " + versionDetails.FileName);
				}
			}
			return true;
		}

		/// <summary>
		/// The storage location is created before anything else. The item id comes from
		/// uploadDocDetails.Id unless NeedsIdLookup asks for a folder search. Returns null when the
		/// storage id does not split into two keys, and throws when the S3 upload reports failure.
		/// </summary>
		public TipVersion UploadFile(string apiProjectId, string folderId, UploadingDocumentDetails uploadDocDetails)
		{
			string storageLocationId = string.Empty;
			string storageUrl = string.Empty;
			if (!createAStorageLocation(apiProjectId, folderId, uploadDocDetails.FileName, out storageLocationId))
			{
				throw new ApplicationException("Unable to create a storage location in BIM360");
			}

			_typeOfUpload = "A360";
			if (apiProjectId.StartsWith("b."))
			{
				_typeOfUpload = "BIM360";
			}

			string itemId = uploadDocDetails.Id;
			if ( uploadDocDetails.NeedsIdLookup )
				itemId = getFile(apiProjectId, folderId, uploadDocDetails.FileName, ft => isRevitModel(ft));

			// The storage id must split into exactly a bucket key and an object key. Any other
			// result returns null instead of throwing, even though the storage location already
			// exists.
			string[] bucketAndObjectKey = BIM360Storage.GetBucketAndObjectKey(storageLocationId);
			if (bucketAndObjectKey == null || bucketAndObjectKey.Length != 2)
			{
				return null;
			}
			BIM360UploadDirectToS3 uploadDirectToS3 = new BIM360UploadDirectToS3(_getAccessToken, _reqRespHelper, _log);

			// Upload may replace storageLocationId with the completed object's id, and
			// CreateVersion receives that value.
			if (uploadDirectToS3.Upload(bucketAndObjectKey, uploadDocDetails.ProjectScope, uploadDocDetails.FileName, ref storageLocationId, ref storageUrl))
			{
				return CreateVersion(apiProjectId, uploadDocDetails.FileName, folderId, storageLocationId, itemId);
			}

			throw new ApplicationException("Unable to add the file " + Path.GetFileName(uploadDocDetails.FileName) + " to storage location.");
		}

		/// <summary>
		/// Same sequence as UploadFile, but the content comes from the in-memory array.
		/// </summary>
		public TipVersion UploadBytes(string apiProjectId, byte[] data, string folderId, UploadingDocumentDetails uploadDocDetails)
		{

			string storageLocationId = string.Empty;
			string storageUrl = string.Empty;
			if (!createAStorageLocation(apiProjectId, folderId, uploadDocDetails.FileName, out storageLocationId))
			{
				throw new ApplicationException("Unable to create a storage location in BIM360");
			}

			_typeOfUpload = "A360";
			if (apiProjectId.StartsWith("b."))
			{
				_typeOfUpload = "BIM360";
			}

			string itemId = uploadDocDetails.Id;

			if (uploadDocDetails.NeedsIdLookup)
				itemId = getFile(apiProjectId, folderId, uploadDocDetails.FileName, ft => isRevitModel(ft));

			string[] bucketAndObjectKey = BIM360Storage.GetBucketAndObjectKey(storageLocationId);
			if (bucketAndObjectKey == null || bucketAndObjectKey.Length != 2)
			{
				return null;
			}
			BIM360UploadDirectToS3 uploadDirectToS3 = new BIM360UploadDirectToS3(_getAccessToken, _reqRespHelper, _log);

			if (uploadDirectToS3.Upload(bucketAndObjectKey, uploadDocDetails.ProjectScope, data, ref storageLocationId, ref storageUrl))
			{
				return CreateVersion(apiProjectId, uploadDocDetails.FileName, folderId, storageLocationId, itemId);
			}

			throw new ApplicationException("Unable to add the file " + Path.GetFileName(uploadDocDetails.FileName) + " to storage location.");
		}

		/// <summary>
		/// Same sequence as UploadFile, but the content is read from the given FileStream.
		/// </summary>
		public TipVersion UploadStream(string apiProjectId, FileStream streamData, string folderId, UploadingDocumentDetails uploadDocDetails)
		{
			string storageLocationId = string.Empty;
			string storageUrl = string.Empty;
			if (!createAStorageLocation(apiProjectId, folderId, uploadDocDetails.FileName, out storageLocationId))
			{
				throw new ApplicationException("Unable to create a storage location in BIM360");
			}

			_typeOfUpload = "A360";
			if (apiProjectId.StartsWith("b."))
			{
				_typeOfUpload = "BIM360";
			}

			string itemId = uploadDocDetails.Id;

			if ( uploadDocDetails.NeedsIdLookup )
				itemId = getFile(apiProjectId, folderId, uploadDocDetails.FileName, ft => isRevitModel(ft));

			string[] bucketAndObjectKey = BIM360Storage.GetBucketAndObjectKey(storageLocationId);
			if (bucketAndObjectKey == null || bucketAndObjectKey.Length != 2)
			{
				return null;
			}
			BIM360UploadDirectToS3 uploadDirectToS3 = new BIM360UploadDirectToS3(_getAccessToken, _reqRespHelper, _log);

			if (uploadDirectToS3.UploadStream(bucketAndObjectKey, uploadDocDetails.ProjectScope, streamData, ref storageLocationId, ref storageUrl))
			{
				return CreateVersion(apiProjectId, uploadDocDetails.FileName, folderId, storageLocationId, itemId);
			}

			throw new ApplicationException("Unable to add the file " + Path.GetFileName(uploadDocDetails.FileName) + " to storage location.");
		}

		/// <summary>
		/// With no item id, it tries to create a new item. A ForgeDocumentExistsException, which
		/// createFirstVersion raises on HTTP 409, makes it look the item up by name and fall
		/// through to adding a version. If that lookup also finds nothing, null is returned.
		/// </summary>
		private TipVersion CreateVersion(string apiProjectId, string filename, string folderId, string storageId, string itemId)
		{
			TipVersion newFileVersion = null;
			if (string.IsNullOrEmpty(itemId))
			{
				try
				{
					newFileVersion = createFirstVersion(storageId, apiProjectId, folderId, filename);
					if (newFileVersion == null || string.IsNullOrEmpty(newFileVersion.VersionUrn))
					{
						throw new ApplicationException("Unable to create first version of file: " + Path.GetFileName(filename));
					}
				}
				catch (ForgeDocumentExistsException)
				{
					// This lookup can itself throw InvalidDataException when the existing item has
					// a different type.
					itemId = getFile(apiProjectId, folderId, filename, ft => isRevitModel(ft));
				}
			}

			// This branch is reached either with a caller-supplied id or with the id found after a
			// conflict.
			if (!string.IsNullOrEmpty(itemId))
			{
				newFileVersion = updateFileVersion(itemId, storageId, apiProjectId, filename);
				if (newFileVersion == null || string.IsNullOrEmpty(newFileVersion.VersionUrn))
				{
					throw new ApplicationException("Unable to create a new version of file: " + Path.GetFileName(filename));
				}
			}

			return newFileVersion;
		}

		/// <summary>
		/// Uploads the local file named by filename into bucketKey under the URL-encoded
		/// fileUploadInfo.Key, with no project scope. It returns the completed upload's location;
		/// only the Key is taken from fileUploadInfo.
		/// </summary>
		public string AddFilesToBucket(String bucketKey, FileUploadInfo fileUploadInfo, String filename)
		{
			if (bucketKey == null) throw new ArgumentNullException("Bucket Key");
			if (fileUploadInfo == null) throw new ArgumentNullException("FileUploadInfo");
			if (fileUploadInfo.Key == null) throw new ArgumentException("FileUpload Key is null?");
			_log.Debug("Adding files to bucket.");

			string storageLocationId = string.Empty;
			string storageUrl = string.Empty;
			var uploadDirectToS3 = new BIM360UploadDirectToS3(_getAccessToken, _reqRespHelper, _log);

			if (uploadDirectToS3.Upload(new[] { bucketKey, System.Web.HttpUtility.UrlEncode(fileUploadInfo.Key) }, null, filename, ref storageLocationId, ref storageUrl))
			{
				return storageUrl;
			}

			throw new ApplicationException("Unable to add the file " + Path.GetFileName(filename) + " to storage location.");
		}

		/// <summary>
		/// Posts a new version whose copyFrom is the source version. SendPostRequest returning true
		/// and a parseable JSON body count as success; the version number is only logged, and
		/// failing to read it does not fail the copy.
		/// </summary>
		private bool createNewVersionWithCopy(string itemId, string projectId, string targetFolderId,
				VersionDetailsForCopy versionDetails)
		{
			_log.Info("Creating new copy version of file " + versionDetails.FileName);
			IRestResponse response = null;
			// The body gets the id after removeEndVersion, while the copyFrom query keeps the full
			// UrnAndVersion.
			var versionId = BIM360JSONHelper.removeEndVersion(versionDetails.UrnAndVersion);
			var body = CreateJSONHelper.CreateUpdateCopyVersionJSON(itemId, projectId, targetFolderId, versionDetails.FileName, versionDetails.ExtensionType, versionId);

			if (
			_reqRespHelper.SendPostRequest($"/data/v1/projects/{projectId}/versions?copyFrom={versionDetails.UrnAndVersion}", 
				_getAccessToken(), body, "application/vnd.api+json", ref response))
			{
				// Any exception in this block, including the bare one for a null parse, is
				// replaced by the generic parse-failure message.
				try
				{
					var danyResponse = JsonConvert.DeserializeObject<JObject>(response.Content);
					if (danyResponse == null)
					{
						throw new ApplicationException();
					}
					else
					{
						var versionNumber = "UNKNOWN";
						try
						{
							var n = JSONUtils.LookupJSONValue(danyResponse, "data.attributes.displayName");
							var id = JSONUtils.LookupJSONValue(danyResponse, "data.id");
							versionNumber = BIM360JSONHelper.getTipVersionNumber(id);
							_log.Info("Copied File = " + n + " V" + versionNumber);
						}
						catch (Exception ae)
						{
							_log.Warn("Unable to aquire version number from api : " + ae.Message);
						}

						return true;
					}
				}
				catch
				{
					throw new ApplicationException("Unable to parse response to update the new file version " +
												   versionDetails.FileName);
				}
			}

			//throw a custom error for some types of copying error
			if (response.StatusCode.Equals(System.Net.HttpStatusCode.Forbidden) && response.Content.Contains("conflict between source and target"))
			{
				throw new ApplicationException(ResponseFormatter.FormatResponseMinimum("The type of file is not allowed in the destination folder",
					response));
			}

			throw new ApplicationException(ResponseFormatter.FormatResponseMinimum("Request to update file version failed with: ", response));
		}

		/// <summary>
		/// Creates a new item in targetFolderId copied from the source version. The response must
		/// contain a non-empty data.id; otherwise, or when parsing fails, an ApplicationException
		/// is thrown.
		/// </summary>
		private bool createFirstCopy(string projectId, string targetFolderId, VersionDetailsForCopy versionDetails)
		{
			IRestResponse response = null;
			_log.Info("Creating first copy of file " + versionDetails.FileName);
			var versionId = BIM360JSONHelper.removeEndVersion(versionDetails.UrnAndVersion);
			var body = CreateJSONHelper.CreateNewCopyVersionJSON(projectId, targetFolderId, versionDetails.FileName, versionDetails.ExtensionType, versionId);

			if (
			_reqRespHelper.SendPostRequest($"/data/v1/projects/{projectId}/items?copyFrom={versionDetails.UrnAndVersion}", 
				_getAccessToken(), body, "application/vnd.api+json", ref response))
			{
				try
				{
					var danyResponse = JsonConvert.DeserializeObject<JObject>(response.Content);
					if (danyResponse == null)
					{
						throw new ApplicationException();
					}
					else
					{
						if (!string.IsNullOrEmpty(JSONUtils.LookupJSONValue(danyResponse, "data.id")))
						{
							return true;
						}
						
						throw new ApplicationException("Unable to parse the response for the new file id" +
														versionDetails.FileName);
					}
				}
				catch
				{
					throw new ApplicationException("Unable to parse response to create a new file version " +
												   versionDetails.FileName);
				}
			}

			//throw a custom error for some types of copying error
			if (response.StatusCode.Equals(System.Net.HttpStatusCode.Forbidden) && response.Content.Contains("conflict between source and target"))
			{
				throw new ApplicationException(ResponseFormatter.FormatResponseMinimum("The type of file is not allowed in the destination folder",
					response));
			}

			throw new ApplicationException(
				ResponseFormatter.FormatResponseMinimum("Request to create first copy of file failed with: ", response));
		}

		/// <summary>
		/// GETs the item's tip version. The version number is read from attributes.versionNumber,
		/// or derived from data.id when that is empty, and is used only for logging. A failed
		/// request logs a warning and returns null, which CopyFile turns into an exception.
		/// </summary>
		private VersionDetailsForCopy getLatestVersionInformation(string apiProjectId, string sourceFileUrn)
		{
			IRestResponse response = null;
			if (_reqRespHelper.SendGETRequest($"/data/v1/projects/{apiProjectId}/items/{sourceFileUrn}/tip", _getAccessToken(), null,
				ref response))
			{
				JObject danyResponse;
				danyResponse = JsonConvert.DeserializeObject<JObject>(response.Content);

				var n = "";
				var id = JSONUtils.LookupJSONValue(danyResponse, "data.id");

				if (!string.IsNullOrEmpty(JSONUtils.LookupJSONValue(danyResponse, "data.attributes.versionNumber")))
				{
					n = JSONUtils.LookupJSONValue(danyResponse, "data.attributes.versionNumber");
				}

				if (string.IsNullOrEmpty(n))
				{
					n = BIM360JSONHelper.getTipVersionNumber(id);
				}

				_log.Info("Source file = " + JSONUtils.LookupJSONValue(danyResponse, "data.attributes.displayName") + " V" + n);
				// UrnAndVersion keeps the tip's full data.id, which the copy methods use as the
				// copyFrom source.
				return new VersionDetailsForCopy
				{
					ExtensionType = JSONUtils.LookupJSONValue(danyResponse, "data.attributes.extension.type"),
					FileName = JSONUtils.LookupJSONValue(danyResponse, "data.attributes.displayName"),
					UrnAndVersion = id
				};
			}

			_log.Warn(ResponseFormatter.FormatResponseShort("Getting Item Size and Path for BIM360 item " + sourceFileUrn +
															" returned error: ", response));
			return null;
		}

		/// <summary>
		/// Posts a new version that links itemId to the uploaded storage id. If building the
		/// TipVersion from the response throws, a warning is logged and null is returned;
		/// CreateVersion treats null as a failure.
		/// </summary>
		private TipVersion updateFileVersion(string itemId, string storageId, object projectId, string filename)
		{
			_log.Debug("Creating new version of file " + filename);
			IRestResponse response = null;
			TipVersion newFileVersion = null;
			var body = CreateJSONHelper.CreateUpdateVersionJSON(itemId, storageId, filename, getVersionsType());

			if (_reqRespHelper.SendPostRequest("/data/v1/projects/" + projectId + "/versions",
							_getAccessToken(), body, "application/vnd.api+json", ref response))
			{
				try
				{
					var danyResponse = JsonConvert.DeserializeObject<JObject>(response.Content);
					if (danyResponse == null)
					{
						throw new ApplicationException();
					}
					else
					{
						try
						{
							var id = JSONUtils.LookupJSONValue(danyResponse, "data.id");
							// The version URN, item URN and version number are all derived from
							// the same data.id through the BIM360JSONHelper functions.
							newFileVersion = new TipVersion(JSONUtils.LookupJSONValue(danyResponse, "data.attributes.displayName"),
								BIM360JSONHelper.removeEndVersion(id), BIM360JSONHelper.removeExtraUrn(id),
								BIM360JSONHelper.getTipVersionNumber(id),
								JSONUtils.LookupJSONValue(danyResponse, "data.attributes.storageSize"),
								JSONUtils.LookupJSONDateValue(danyResponse, "data.attributes.lastModifiedTime"));
							_log.Debug("New File = " + newFileVersion.Name + " V" + newFileVersion.Version);
						}
						catch (Exception ae)
						{
							_log.Warn("Unable to aquire version number from api : " + ae.Message);
						}

						return newFileVersion;
					}
				}
				catch
				{
					throw new ApplicationException("Unable to parse response to update the new file version " +
												   Path.GetFileName(filename));
				}
			}

			throw new ApplicationException(
				ResponseFormatter.FormatResponseMinimum("Request to update file version failed with: ", response));
		}

		/// <summary>
		/// Posts a new item together with its first version. A 409 response becomes
		/// ForgeDocumentExistsException, which CreateVersion relies on to switch to adding a
		/// version. Any exception thrown while parsing, including the ForgeApiException raised
		/// here, is rewrapped as ApplicationException with its message.
		/// </summary>
		private TipVersion createFirstVersion(string storageId, string projectId, string folderId, string filename)
		{
			IRestResponse response = null;
			TipVersion newFileVersion = null;
			var body = CreateJSONHelper.CreateNewVersionJSON(storageId, projectId, folderId, filename, getFileType(),
						getVersionsType());

			if (
			_reqRespHelper.SendPostRequest("/data/v1/projects/" + projectId + "/items", _getAccessToken(),
				body, "application/vnd.api+json", ref response))
			{
				try
				{
					var jsonResponse = JsonConvert.DeserializeObject<JObject>(response.Content);
					if (jsonResponse == null)
					{
						throw new ApplicationException();
					}
					else
					{
						// lookups
						var id = JSONUtils.LookupJSONValue(jsonResponse, "data.relationships.tip.data.id");
						JArray incl = (JArray)jsonResponse["included"];
						// Exactly one entry is expected in "included"; the storage size is read
						// from it rather than from data.
						if (incl == null || incl.Count != 1)
						{
							throw new ForgeApiException("Unable to parse 'included' returned from BIM360 item api");
						}
						var attribs = (JObject)incl.First;
						newFileVersion = new TipVersion(JSONUtils.LookupJSONValue(jsonResponse, "data.attributes.displayName"),
							BIM360JSONHelper.removeEndVersion(id),
							BIM360JSONHelper.removeExtraUrn(JSONUtils.LookupJSONValue(jsonResponse, "data.id")),
							BIM360JSONHelper.getTipVersionNumber(id),
							JSONUtils.LookupJSONValue(attribs, "attributes.storageSize"),
							JSONUtils.LookupJSONDateValue(jsonResponse, "data.attributes.lastModifiedTime"));

						if (!string.IsNullOrEmpty(JSONUtils.LookupJSONValue(jsonResponse, "data.id")))
						{
							return newFileVersion;
						}
						
						throw new ForgeApiException("Unable to parse the response for the new file id" +
														Path.GetFileName(filename));
					}
				}
				catch (Exception ae)
				{
					throw new ApplicationException("Unable to parse response to create a new file version " +
													Path.GetFileName(filename) + ". Error Details: " + ae.Message + ".");
				}
			}

			if (response.StatusCode.Equals(System.Net.HttpStatusCode.Conflict))
				throw new ForgeDocumentExistsException(
					ResponseFormatter.FormatResponseMinimum("The type of file exists in the destination folder", response));
			throw new ApplicationException(ResponseFormatter.FormatResponseMinimum("Failed to create a new file version " + 
								Path.GetFileName(filename), response));
		}

		/// <summary>
		/// Walks the folder's item pages from page 0 and compares each display name with the file
		/// name of filename, both trimmed and lowercased. For example, "C:\models\Tower.RVT"
		/// matches " Tower.rvt ". The first name match returns the item id if its type is
		/// acceptable and throws InvalidDataException if not. Returns empty when no page matches.
		/// </summary>
		private string getFile(string projectId, string folderId, string filename, Func<string, bool> isAcceptableFileType)
		{
			IRestResponse response = null;
			for (int pageNumber = 0; ; pageNumber++)
			{
				// A non-success response on any page throws instead of returning empty.
				if (_reqRespHelper.SendGETRequest("data/v1/projects/" + projectId + "/folders/" + folderId + "/contents?filter[type]=items&page[number]=" + pageNumber,
								_getAccessToken(), null, ref response))
				{
					try
					{
						var jsonContent = JsonConvert.DeserializeObject<JObject>(response.Content);
						if (jsonContent == null)
						{
							throw new ApplicationException();
						}
						else
						{
							JArray arr = (JArray)jsonContent["data"];
							if (arr != null)
							{
								foreach (JObject obj in arr)
								{
									// Each page of the folder contents is examined in turn.
									var n = JSONUtils.LookupJSONValue(obj, "attributes.displayName").Trim().ToLower();
									if (n == Path.GetFileName(filename).Trim().ToLower())
									{
										// got a candidate file
										var fileType = JSONUtils.LookupJSONValue(obj, "attributes.extension.type");
										// The type is lowercased before the predicate sees it.
										if (isAcceptableFileType(JSONUtils.LookupJSONValue(obj, "attributes.extension.type").ToLower()))
										{
											var versionNumber = "UNKNOWN";
											try
											{
												versionNumber =
													BIM360JSONHelper.getTipVersionNumber(JSONUtils.LookupJSONValue(obj,
														"relationships.tip.data.id"));
											}
											catch (Exception ae)
											{
												_log.Warn("Unable to aquire version number from api : " + ae.Message);
											}

											_log.Debug("Initial File = " + n + " V" + versionNumber);
											return obj["id"].ToString();
										}
										else
											throw new InvalidDataException("Unable replace " + filename +
																" because it already exists with a different BIM360 file type : " +
																BIM360Utils.PrintableFileType(fileType) + ".");
									}
								}
							}
							// The loop ends only when the page has no next link; otherwise the
							// page number advances and the next page is requested.
							if (string.IsNullOrEmpty((string)jsonContent.SelectToken("links.next.href"))) break;
						}
					}
					catch (InvalidDataException)
					{
						// Rethrown unchanged so that callers can tell a type clash apart from a
						// parse failure, which the next handler wraps.
						throw;
					}
					catch (Exception ae)
					{
						throw new ApplicationException("Unable to parse response to find file " + Path.GetFileName(filename) +
														". Details: " + ae.Message);
					}
				}
				else
				{
					throw new ApplicationException(
						ResponseFormatter.FormatResponseMinimum("Get File from storage request failed with: " + " ", response));
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Requires an exact, case-insensitive match with the item type for the current upload
		/// kind.
		/// </summary>
		private bool isRevitModel(string ft)
		{
			var typeToLookFor = _typeOfUpload == "A360" ? "items:autodesk.core:File" : "items:autodesk.bim360:File";
			_log.Debug($"Checking uploaded file type {ft} against {typeToLookFor}");
			return ft.ToLower() == typeToLookFor.ToLower();
		}
		private string getFileType()
		{
			return _typeOfUpload == "A360" ? "items:autodesk.core:File" : "items:autodesk.bim360:File";
		}

		/// <summary>
		/// Returns the version type string that pairs with getFileType for the same upload kind.
		/// </summary>
		private string getVersionsType()
		{
			return _typeOfUpload == "A360" ? "versions:autodesk.core:File" : "versions:autodesk.bim360:File";
		}

		/// <summary>
		/// Returns true with the new data.id. It returns false only when the response parses but
		/// has no id, and it throws for a failed request or an unparseable body.
		/// </summary>
		private bool createAStorageLocation(string projectId, string folderId, string file, out string storageLocationId)
		{
			IRestResponse response = null;
			storageLocationId = string.Empty;

			var body = CreateJSONHelper.CreateStorageLocationJSON(file, folderId);
			if (
			_reqRespHelper.SendPostRequest("/data/v1/projects/" + projectId + "/storage", _getAccessToken(),
				body, "application/vnd.api+json", ref response))
			{
				try
				{
					var jsonResponse = JsonConvert.DeserializeObject<JObject>(response.Content);
					if (jsonResponse == null)
					{
						throw new ApplicationException();
					}
					else
					{
						storageLocationId = JSONUtils.LookupJSONValue(jsonResponse, "data.id");

						if (!string.IsNullOrEmpty(storageLocationId))
						{
							return true;
						}
					}
				}
				catch (Exception ex)
				{
					throw new ApplicationException(
						"Unable to parse response when creating a storage location for file: " + Path.GetFileName(file), ex);
				}
			}
			else
			{
				throw new ApplicationException(
					ResponseFormatter.FormatResponseMinimum("Request to create a storage location failed.", response));
			}

			return false;
		}

		/// <summary>
		/// Carries the tip version's id, display name and extension type from
		/// getLatestVersionInformation to the copy methods.
		/// </summary>
		private class VersionDetailsForCopy { public string UrnAndVersion { get; set; } public string FileName { get; set; } public string ExtensionType { get; set; } }
	}
}
