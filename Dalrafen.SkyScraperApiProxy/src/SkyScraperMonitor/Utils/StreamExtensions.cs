/*
 * Returns a stream's contents as a byte array.
 */
using System.IO;

namespace Dalrafen.SkyScraperMonitor.Utils
{
    public static class StreamExtensions
    {
        public static byte[] ReadAllBytes(this Stream instream)
        {
            // MemoryStream.ToArray returns the whole buffer whatever its Position, while the
            // CopyTo path copies only from the current position onward.
            if (instream is MemoryStream)
                return ((MemoryStream)instream).ToArray();

            using (var memoryStream = new MemoryStream()) {
                instream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
