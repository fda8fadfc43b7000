
namespace CentralServerWebServices.Models.REST
{
    /// <summary>
    /// One part of a file uploaded in parts within an upload session.
    /// </summary>
    public class FileChunk
    {
        public string SessionId { get; set; }
        public long StartIndex { get; set; }
        public long TotalSize { get; set; }
    }
}
