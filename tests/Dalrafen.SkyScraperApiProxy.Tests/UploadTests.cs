/*
 * Checks BIM360UploadDirectToS3.UploadStream against the fake service. It asks the signeds3upload
 * endpoint for signed URLs and PUTs the stream's bytes to them. It then POSTs the upload key and
 * the parts' ETags to the same endpoint to complete, filling in the object id and location. The
 * first test traces a payload split into three parts, the second a payload that goes up in one
 * PUT.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalrafen.SkyScraperMonitor;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dalrafen.SkyScraperApiProxy.Tests
{
    public class UploadTests
    {
        private static FakeAutodeskService Service => FakeAutodeskService.Instance;

        [Fact]
        public void UploadStream_SendsTheBytesInRangesToTheSignedUrlsAndCompletes()
        {
            // 9,000,001 bytes from a seeded Random, so every run sends the same bytes; the length
            // check below shows the last byte ends up alone in a third part.
            var data = new byte[9000001];
            new Random(5).NextBytes(data);
            // Keyed by part number, so Values come back in part order whatever order the PUTs
            // arrive in.
            var parts = new SortedDictionary<int, byte[]>();
            string completeBody = null;
            Service.Reset(r =>
            {
                // Starting the upload: the reply hands out three signed URLs that point back at
                // this service under /s3/1 to /s3/3.
                if (r.Method == "GET" && r.Path == "/oss/v2/buckets/wip.dm.prod/objects/up1.rvt/signeds3upload")
                    return FakeAutodeskService.Reply.Json($@"{{""uploadKey"":""key-1"",""uploadExpiration"":""2030-01-01T00:00:00Z"",""urlExpiration"":""2030-01-01T00:00:00Z"",
                        ""urls"":[""{Service.Url}/s3/1?X-Amz-Signature=s1"",""{Service.Url}/s3/2?X-Amz-Signature=s2"",""{Service.Url}/s3/3?X-Amz-Signature=s3""]}}");
                // Each PUT to /s3/n stores its body under n, with Substring(4) dropping "/s3/";
                // the reply's ETag is quoted, as ETag header values are.
                if (r.Method == "PUT" && r.Path.StartsWith("/s3/") && r.Query.Contains("X-Amz-Signature=s"))
                {
                    int n = int.Parse(r.Path.Substring(4));
                    parts[n] = r.Body;
                    return new FakeAutodeskService.Reply { Headers = { ["ETag"] = $"\"etag-{n}\"" } };
                }
                // Completion is a POST on the same path as the starting GET; its body is kept for
                // the checks below.
                if (r.Method == "POST" && r.Path == "/oss/v2/buckets/wip.dm.prod/objects/up1.rvt/signeds3upload")
                {
                    completeBody = r.BodyText;
                    return FakeAutodeskService.Reply.Json(@"{""bucketKey"":""wip.dm.prod"",""objectId"":""urn:adsk.objects:os.object:wip.dm.prod/up1.rvt"",
                        ""objectKey"":""up1.rvt"",""size"":9000001,""location"":""https://storage.example/up1.rvt""}");
                }
                return null;
            });
            var helper = new HTTPClientRequest(new Log4NetExt(log4net.LogManager.GetLogger(typeof(UploadTests)))) { BaseUrl = Service.Url };
            // The token function returns a fixed string, which the uploader is expected to send as
            // its access token.
            var upload = new BIM360UploadDirectToS3(() => "test-access-token", helper, log4net.LogManager.GetLogger(typeof(UploadTests)));
            string storageId = "", storageUrl = "";

            // GetBucketAndObjectKey turns the object URN into the bucket and key that the paths
            // above expect, wip.dm.prod and up1.rvt; storageId and storageUrl are passed by ref
            // and filled in on success.
            bool uploaded = upload.UploadStream(BIM360Storage.GetBucketAndObjectKey("urn:adsk.objects:os.object:wip.dm.prod/up1.rvt"), null,
                new MemoryStream(data), ref storageId, ref storageUrl);

            Assert.True(uploaded);
            // storageId is taken from the completion reply's objectId.
            Assert.Equal("urn:adsk.objects:os.object:wip.dm.prod/up1.rvt", storageId);
            // The starting request asks for 3 parts, beginning at part 1.
            Assert.Contains(Service.Requests, r => r.Method == "GET" && r.Query.Contains("parts=3") && r.Query.Contains("firstPart=1"));
            // The parts are 4,500,000, 4,500,000 and 1 bytes long, and joined in part order they
            // rebuild the original data exactly.
            Assert.Equal(new[] { 4500000, 4500000, 1 }, parts.Values.Select(p => p.Length));
            Assert.Equal(data, parts.Values.SelectMany(p => p).ToArray());
            var complete = JObject.Parse(completeBody);
            Assert.Equal("key-1", (string)complete["uploadKey"]);
            // The ETags are sent in part order, without the quotes the PUT replies put around
            // them.
            Assert.Equal(new[] { "etag-1", "etag-2", "etag-3" }, complete["eTags"].Select(x => (string)x));
        }

        [Fact]
        public void UploadStream_SmallPayloadGoesUpInOnePut()
        {
            var data = new byte[1000];
            byte[] put = null;
            Service.Reset(r =>
            {
                if (r.Method == "GET" && r.Path.EndsWith("/signeds3upload"))
                    return FakeAutodeskService.Reply.Json($@"{{""uploadKey"":""key-2"",""urls"":[""{Service.Url}/s3/only""]}}");
                if (r.Method == "PUT")
                {
                    put = r.Body;
                    return new FakeAutodeskService.Reply { Headers = { ["ETag"] = "\"e\"" } };
                }
                if (r.Method == "POST")
                    return FakeAutodeskService.Reply.Json(@"{""objectId"":""urn:adsk.objects:os.object:b/small.txt"",""location"":""https://storage.example/small.txt""}");
                return null;
            });
            var helper = new HTTPClientRequest(null) { BaseUrl = Service.Url };
            var upload = new BIM360UploadDirectToS3(() => "t", helper, log4net.LogManager.GetLogger(typeof(UploadTests)));
            string storageId = "", storageUrl = "";

            // The bucket and key can also be passed directly as a two-element array.
            Assert.True(upload.UploadStream(new[] { "b", "small.txt" }, null, new MemoryStream(data), ref storageId, ref storageUrl));

            Assert.Equal(1000, put.Length);
            // No parts= parameter is sent for a 1,000-byte payload.
            Assert.DoesNotContain(Service.Requests, r => r.Query.Contains("parts="));
            // storageUrl is taken from the completion reply's location.
            Assert.Equal("https://storage.example/small.txt", storageUrl);
        }
    }
}
