/*
 * Checks how BIM360Api and RetryHelper retry. A 429 with Retry-After 0 is retried until the
 * service answers or the default backoff's retries run out. RetryOnException retries only the
 * exception types listed. An expired token whose refresh fails stops a call before any request is
 * sent. Each test resets the shared FakeAutodeskService and counts what arrived through its
 * Requests queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrafen.OAuth;
using Xunit;

namespace Dalrafen.SkyScraperApiProxy.Tests
{
    public class RetryAndTokenTests
    {
        private static FakeAutodeskService Service => FakeAutodeskService.Instance;

        /// <summary>
        /// One hub whose region is EMEA; GetHubs should map it to a single hub with that Region.
        /// </summary>
        private const string Hubs = @"{""data"":[{""type"":""hubs"",""id"":""b.hub1"",""attributes"":{""name"":""Acme"",""region"":""EMEA""}}]}";

        [Fact]
        public void GetHubs_WaitsOutTooManyRequestsAndCountsThem()
        {
            int calls = 0;
            // The first two requests get a 429 with Retry-After 0 and the third gets the hub list,
            // so the retries run without waiting.
            Service.Reset(r => ++calls <= 2
                ? new FakeAutodeskService.Reply { Status = 429, Headers = { ["Retry-After"] = "0" } }
                : FakeAutodeskService.Reply.Json(Hubs));
            var api = Service.NewApi();
            api.Requests = new RequestCounter();

            var hubs = api.GetHubs();

            Assert.Equal("EMEA", hubs.Single().Region);
            Assert.Equal(3, calls);
            // All three attempts are counted, failures included, and the two 429s are summed into
            // one error line.
            Assert.Equal(3, api.Requests.NumRequests());
            Assert.Contains("429 GET /project/v1/hubs = 2", api.Requests.GetErrorRequests());
        }

        [Fact]
        public void GetHubs_GivesUpWhenTheServiceKeepsRefusing()
        {
            Service.Reset(r => new FakeAutodeskService.Reply { Status = 429, Headers = { ["Retry-After"] = "0" } });

            var hubs = Service.NewApi().GetHubs();

            Assert.Empty(hubs);
            // When every answer is a 429, the number of requests equals the default backoff's
            // MaxRetries, and GetHubs returns an empty list instead of throwing.
            Assert.Equal(ExponentialBackoff.GetDefaultExponentalBackoff().MaxRetries, Service.Requests.Count);
        }

        [Fact]
        public void RetryOnException_RetriesOnlyTheListedTypes()
        {
            int calls = 0;
            // ForgeForbiddenApiException is retried although only ForgeApiException is listed;
            // success on the third call ends the loop.
            RetryHelper.RetryOnException(3, TimeSpan.Zero, () => { if (++calls < 3) throw new ForgeForbiddenApiException("busy"); },
                new List<Type> { typeof(ForgeApiException) });
            Assert.Equal(3, calls);

            calls = 0;
            // A type not in the list is rethrown after the first call.
            Assert.Throws<InvalidOperationException>(() => RetryHelper.RetryOnException(3, TimeSpan.Zero, () => { calls++; throw new InvalidOperationException(); },
                new List<Type> { typeof(ForgeApiException) }));
            Assert.Equal(1, calls);

            calls = 0;
            // A listed type that keeps failing is thrown after 3 calls, so the first argument is
            // the total number of attempts.
            Assert.Throws<ForgeApiException>(() => RetryHelper.RetryOnException(3, TimeSpan.Zero, () => { calls++; throw new ForgeApiException("down"); },
                new List<Type> { typeof(ForgeApiException) }));
            Assert.Equal(3, calls);
        }

        [Fact]
        public void ExpiredTokenWhoseRefreshIsABadRequest_StopsTheCallWithAnAccessTokenError()
        {
            // The task engine's token source reports a refused refresh as BadRequestError.
            var tokens = new TokenSource(DateTime.UtcNow.AddHours(-1))
            {
                RefreshResult = new TokenResult { Success = false, FailureType = TokenResult.eFailureType.BadRequestError }
            };
            // A request that did reach the service would be recorded, so an empty Requests shows
            // the call stopped before sending.
            Service.Reset(r => null);

            var ex = Assert.Throws<AccessTokenException>(() => Service.NewApi(tokens).GetItemTip("b.p1", "urn:adsk.wipprod:dm.lineage:A1"));

            Assert.Contains("Bad Request", ex.Message);
            Assert.Empty(Service.Requests);
        }
    }
}
