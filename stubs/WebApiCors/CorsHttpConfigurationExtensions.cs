// Stand-in for Microsoft.AspNet.WebApi.Cors (System.Web.Http.Cors), which is not served.
// EnableCors() only switches CORS on; the policies come from [EnableCors] attributes on
// controllers or actions. The apps here carry no such attribute, so there is no policy to
// apply and no CORS header to add: switching it on changes no answer.
namespace System.Web.Http
{
    public static class CorsHttpConfigurationExtensions
    {
        public static void EnableCors(this HttpConfiguration httpConfiguration)
        {
            if (httpConfiguration == null)
            {
                throw new ArgumentNullException(nameof(httpConfiguration));
            }
        }
    }
}
