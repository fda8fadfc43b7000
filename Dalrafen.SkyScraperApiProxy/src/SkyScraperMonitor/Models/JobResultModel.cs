/*
 * Shapes a command/job JSON response (data plus jsonapi). Its attributes reuse the Extension type,
 * and the top level reuses the Jsonapi type, both declared in VersionDerivativeJson.cs.
 */
namespace Dalrafen.SkyScraperMonitor.Models
{
    public class JobResultModel
    {
        public CommandData data { get; set; }
        public Jsonapi jsonapi { get; set; }
    }

    public class CommandAttributes
    {
        public string status { get; set; }
        public Extension extension { get; set; }
    }

    public class CommandData
    {
        public string type { get; set; }
        public string id { get; set; }
        public CommandAttributes attributes { get; set; }
    }


    public class CommandExtension
    {
        public string type { get; set; }
        public string version { get; set; }
    }

}
