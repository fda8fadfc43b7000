/*
 * Wraps RestSharp calls: the compatibility class exposes HTTP method values, builds POST requests,
 * executes requests with the result cast to the concrete RestResponse types, and copies request
 * parameters into string-only wrappers. RestResponseWrapper decides success from both the HTTP
 * status and RestSharp's transport status.
 */
using System.Collections.Generic;

using RestSharp;

namespace Dalrafen.SkyScraperApiProxy
{
    class RestParameterWrapper
    {
        /// <summary>
        /// Calls ToString on both Value and Type, so the parameter's Value must be non-null.
        /// </summary>
        public static RestParameterWrapper Get(Parameter p)
        {
            var t = new RestParameterWrapper();

            t.Name = p.Name;
            t.Value = p.Value.ToString();
            t.Type = p.Type.ToString();

            return t;
        }

        public string Name { get; internal set; }

        public string Value { get; internal set; }

        public string Type { get; internal set; }
    }

    class RestRequestCompatibility
    {
        public Method MethodPOST => Method.POST;
        public Method MethodGET => Method.GET;
        public Method MethodPUT => Method.PUT;
        public Method MethodPATCH => Method.PATCH;
        public Method MethodDELETE => Method.DELETE;

        internal RestRequest GetPostRequest(string req)
        {
            return new RestRequest(req, MethodPOST);
        }

        internal RestResponse Execute(IRestClient restClient, IRestRequest request, IList<string> needsHeaders = null)
        {
            // The cast expects the client to return a RestResponse; any other IRestResponse
            // implementation throws InvalidCastException.
            return (RestResponse)restClient.Execute(request);

        }

        internal RestResponse<T> Execute<T>(IRestClient restClient, IRestRequest request, IList<string> needsHeaders = null)
        {         
                return (RestResponse<T>)restClient.Execute<T>(request);
        }

        /// <summary>
        /// A call with only a client and a request binds here, because C# prefers the overload that
        /// needs no default arguments.
        /// </summary>
        internal RestResponse<T> Execute<T>(IRestClient restClient, IRestRequest request)
        {
            return (RestResponse<T>)restClient.Execute<T>(request);
        }

        internal IList<RestParameterWrapper> ConvertToParameterWrapper(IList<Parameter> pc)
        {
            IList<RestParameterWrapper> ret = new List<RestParameterWrapper>();

            foreach (var p in pc)
            {
                ret.Add(new RestParameterWrapper { Name = p.Name, Type = p.Type.ToString(), Value = p.Value.ToString() });
            }

            return ret;
        }
    }

    public class RestResponseWrapper
    {
        internal static bool IsSuccessful(System.Net.HttpStatusCode sc, ResponseStatus rs)
        {
            // Requires a 2xx status and a Completed response: 204 with Completed gives true, while
            // 200 with Error or 404 with Completed gives false.
            return ((int)sc >= 200 && (int)sc <= 299 && rs == ResponseStatus.Completed);
        }
    }
}
