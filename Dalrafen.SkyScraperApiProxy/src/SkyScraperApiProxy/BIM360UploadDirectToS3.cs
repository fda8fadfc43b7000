/*
 * Sends content to a signed S3 upload for a bucket/object key pair, taking the content from a file
 * path, a stream or a byte array, then completes the upload and hands back the object id and
 * location through ref parameters. The three entry points wrap their source in a FileUploadInfo,
 * build a BIM360SignedS3UrlGenerator and delegate to upload. When chunking is needed, upload
 * requests one signed URL per part and PUTs the parts in sequence with retry, collecting eTags for
 * completion. Otherwise it PUTs the whole stream to a single URL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dalrafen.SkyScraperApiProxy.Models;
using Dalrafen.SkyScraperMonitor.Utils;
using log4net;
using RestSharp;

namespace Dalrafen.SkyScraperApiProxy
{
	internal class BIM360UploadDirectToS3 {

		private readonly Func<string> _getAccessToken;
		private readonly ILog _log;
		private readonly HTTPClientRequest _reqRespHelper;

		internal BIM360UploadDirectToS3(Func<string> getAccessToken, HTTPClientRequest reqRespHelper, ILog log)
		{
			_getAccessToken = getAccessToken;
			_reqRespHelper = reqRespHelper;
			_log = log;
		}

		/// <summary>
		/// bucketAndObjectKey needs at least two entries; index 1 becomes the object key of the
		/// FileUploadInfo.
		/// </summary>
		internal bool Upload(string[] bucketAndObjectKey, string projectScoped, string fileName, ref string storageId, ref string storageUrl)
		{
			_log.Debug("Creating URLs for Direct-To-S3 Upload for File " + Path.GetFileName(fileName));

			// Acquire an upload key
			BIM360SignedS3UrlGenerator signedS3UrlGenerator = new BIM360SignedS3UrlGenerator(bucketAndObjectKey, projectScoped, _getAccessToken, _reqRespHelper, _log);

			return upload(signedS3UrlGenerator, FileUploadInfo.CreateFromFile(bucketAndObjectKey[1], fileName)
										 , ref storageId, ref storageUrl);
		}

		internal bool UploadStream(string[] bucketAndObjectKey, string projectScoped, Stream stream,
															 ref string storageId, ref string storageUrl)
		{
			_log.Debug("Creating URLs for Direct-To-S3 Upload for Stream");

			// Acquire an upload key
			BIM360SignedS3UrlGenerator signedS3UrlGenerator =
				new BIM360SignedS3UrlGenerator(bucketAndObjectKey, projectScoped, _getAccessToken, _reqRespHelper, _log);

			return upload(signedS3UrlGenerator, FileUploadInfo.CreateFromStream(bucketAndObjectKey[1], stream), ref storageId,
							ref storageUrl);
		}

		internal bool Upload(string[] bucketAndObjectKey, string projectScoped, byte[] data, ref string storageId, ref string storageUrl)
		{
			_log.Debug("Creating URLs for Direct-To-S3 Upload for Stream");

			// Acquire an upload key
			BIM360SignedS3UrlGenerator signedS3UrlGenerator = new BIM360SignedS3UrlGenerator(bucketAndObjectKey, projectScoped, _getAccessToken, _reqRespHelper, _log);

			return upload(signedS3UrlGenerator, FileUploadInfo.CreateFromBytes(bucketAndObjectKey[1], data)
										, ref storageId, ref storageUrl);
		}

		/// <summary>
		/// storageId is cleared first, so a false return leaves it empty. In the chunked path, any
		/// exception is rethrown as ForgeApiException with the last response attached.
		/// </summary>
		internal bool upload(BIM360SignedS3UrlGenerator urlGenerator, FileUploadInfo fileUploadInfo
												 , ref string storageId, ref string storageUrl)
		{
			storageId = "";
			if (fileUploadInfo == null) return false;

			IList<string> eTags = new List<string>();
			IRestResponse response = null;
			if (fileUploadInfo.NeedsChunking)
			{
				try {
					// The part count is derived from the total length, and byteRangesUtil splits
					// that length across the same number of parts.
					int urls = BIM360SignedS3UrlGenerator.UploadUrlCount(fileUploadInfo.Length);
					_log.Info($"Aquiring {urls} Urls for uploading '{fileUploadInfo}'");
					FileUploadInfoByteRangesUtil byteRangesUtil =
						new FileUploadInfoByteRangesUtil(fileUploadInfo.Length, urls);
					// A single request fetches every part URL, starting at part 1, under one
					// upload key.
					SignedS3UrlUploadInfo signedS3UrlUploadInfo = urlGenerator.GetSignedUploadUrl(1, urls, "");

					using(BinaryReader inputBinaryReader = new BinaryReader(fileUploadInfo.InputStream)) {
						string eTag = "";
						int progressPercs = 0;
						int iteration = 0;
						long lastProgress = 0;
						var chunkRanges = new int[] { 25,50,75,100 };

						foreach (string url in signedS3UrlUploadInfo.Urls) {
							iteration++;
							long currentProgress = (100L*iteration) / urls;
							// Logs each threshold once, only after progress has passed it. With 8
							// URLs: iteration 3 gives 37, which is over 25, so "25%" is logged;
							// iteration 5 gives 62, logging 50%; iteration 7 gives 87, logging
							// 75%; iteration 8 gives 100, which is not over 100, so nothing more
							// is logged.
							if(lastProgress != currentProgress && currentProgress > chunkRanges[progressPercs]) { // ensures logging progress bits without as many
								_log.Info($"Uploading Progress of '{fileUploadInfo}': {chunkRanges[progressPercs]}%");
								lastProgress = currentProgress;
								progressPercs++;
							}
							// Reads exactly the current range's byte count from the shared reader,
							// so parts must be sent in the order of Urls.
							byte[] fileData = inputBinaryReader.ReadBytes((int)byteRangesUtil.CurrentIterationByteRange());
							_log.Debug($"Uploading BYTES...{iteration}/{urls} - {fileData.Length} bytes");

							/* run through retry with the exponential backoff */
							RetryHelper.RetryOnExceptionExpBackoff(ExponentialBackoff.GetDefaultExponentalBackoff(), () =>
							{
								/* if the put request was successful */
								if (_reqRespHelper.SendPUTRequestUploadSignedUrl(url, fileData, ref eTag, ref response))
								{
									eTags.Add(eTag);
								}
								/* throw an exception to trigger the wait and retry back off */
								else {
									// Throwing ForgeApiException, the type listed for the retry
									// helper, makes it wait with exponential backoff and run the
									// PUT again.
									throw new ForgeApiException(
										ResponseFormatter.FormatResponseMinimum("Unable to upload direct-to-s3 signed url", response));
								}

								/* if the retry is a false positive and we should not be running the wait and retry */
								if (!RetryHelper.RetryStatusCode((int)response.StatusCode))
								{
									throw new ForgeApiException(
										ResponseFormatter.FormatResponseMinimum("Bad Request returned from Forge upload direct to signed s3 data",
											response));
								}
							}, new List<Type> { typeof(ForgeApiException) });

							// Advances byteRangesUtil so that the next ReadBytes gets the
							// following part's size.
							byteRangesUtil.SetNextIteration(iteration);
						}
						_log.Debug($"Uploading BYTES Completing...");
					 
						// Completion receives the total length and the eTags gathered in part
						// order.
						SignedS3CompletedUpload result = urlGenerator.completeUpload(signedS3UrlUploadInfo.UploadKey, fileUploadInfo.Length,
									 eTags);

						storageId = result?.objectId;
						storageUrl = result?.location;
						return !string.IsNullOrEmpty(result.location);
					}
				}
				catch (Exception ex) {
					throw new ForgeApiException(ResponseFormatter.FormatResponseMinimum(ex.Message??"", response));
				}
			}

			// no chunking required
			string secondEtag = "";
			// The single-part path uses only the first returned URL and PUTs the whole input
			// stream to it.
			SignedS3UrlUploadInfo urlInfo = urlGenerator.GetSignedUploadUrl(1, 0, "");
			/* if the upload was successful */
			if (_reqRespHelper.SendPUTRequestUploadSignedUrl(urlInfo.Urls[0], fileUploadInfo.InputStream, ref secondEtag, ref response))
			{
				SignedS3CompletedUpload result = urlGenerator.completeUpload(urlInfo.UploadKey, fileUploadInfo.Length, null);
				storageId = result?.objectId;
				storageUrl = result?.location;
				return !string.IsNullOrEmpty(result.location);
			}
			// A failed single PUT returns false without completing the upload, and storageId stays
			// empty.
			return false;
		}
	}
}
