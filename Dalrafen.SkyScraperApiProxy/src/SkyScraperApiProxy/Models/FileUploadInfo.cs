using System.IO;

namespace Dalrafen.SkyScraperApiProxy.Models
{
    /// <summary>
    /// What is uploaded to one storage object: its key, length and the stream it is read from.
    /// Above DEFAULTMAXCHUNK_L bytes it goes up in parts.
    /// </summary>
    public class FileUploadInfo
    {
        public string Key { get; private set; }
        public long Length { get; private set; }
        public Stream InputStream { get; private set; }

        public bool NeedsChunking => Length > HTTPClientRequestConsts.DEFAULTMAXCHUNK_L;

        public static FileUploadInfo CreateFromFile(string key, string fileName)
        {
            return CreateFromStream(key, File.OpenRead(fileName));
        }

        public static FileUploadInfo CreateFromStream(string key, Stream stream)
        {
            return new FileUploadInfo { Key = key, InputStream = stream, Length = stream.Length - stream.Position };
        }

        public static FileUploadInfo CreateFromBytes(string key, byte[] data)
        {
            return CreateFromStream(key, new MemoryStream(data));
        }

        public override string ToString() => $"{Key} ({Length} bytes)";
    }
}
