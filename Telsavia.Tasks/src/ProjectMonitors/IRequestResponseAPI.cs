/*
 * Declares a settable verbose-logging flag and a request timeout for request APIs.
 */
namespace Telsavia.Tasks.ProjectMonitors
{
    internal interface IRequestResponseAPI
    {
        bool EnableVerboseLoggingOfRequestApis { get; set; }
        int RequestTimeout { get; set; }
    }
}
