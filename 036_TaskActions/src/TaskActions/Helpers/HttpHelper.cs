using System.Net.Http;

namespace TaskActions.Helpers
{
    /// <summary>
    /// Declares no members, so nothing here touches HttpClient.
    /// </summary>
    public static class HttpHelper
    {
    }
}
