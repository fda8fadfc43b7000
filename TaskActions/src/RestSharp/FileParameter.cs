using System;
using System.IO;

namespace RestSharp
{
	/// <summary>
	/// Parameter container for REST requests
	/// </summary>
	public class FileParameter
	{	// if there are optional parameters, they should be set by the caller after calling Create()
		public long ContentLength { get; set; }
		public Action<Stream> Writer { get; set; }
		public string FileName { get; set; }
		public string ContentType { get; set; }
		public string Name { get; set; }

		public static FileParameter Create(string name, byte[] data, string filename, string contentType)
		{
            FileParameter p = new FileParameter();
            // The lambda captures the array itself, so changes made to data before sending are
            // what gets written.
            p.Writer = (s) => { s.Write(data, 0, data.Length); };
            p.FileName = filename;
            p.ContentType = contentType;
            // ContentLength is fixed from data.Length at creation time.
            p.ContentLength = data.Length;
            p.Name = name;
            return p;
        }


        /// <summary>
        /// Content type is left null for the transport to decide.
        /// </summary>
        public static FileParameter Create(string name, byte[] data, string filename) {
            return Create(name, data, filename, null);
        }

        
        /// <summary>
        /// Create a streamed file parameter.
        /// </summary>
        /// <param name="name">Parameter name aka form field name</param>
        /// <param name="writer">Function to write the the bytes.</param>
        /// <param name="contentLength">The total number of bytes.</param>
        /// <param name="fileName">File name parameter</param>
        /// <param name="contentType">content type aka mime type.</param>
        /// <returns>A parameter to be used with no writing begin and end form field operations.</returns>
        public static FileParameter Create(string name, Action<Stream> writer, long contentLength, string fileName, string contentType = null) {
            // contentLength must equal what writer actually writes; nothing here checks that.
            var p = new FileParameter();
            p.Name = name;
            p.FileName = fileName;
            p.ContentType = contentType;
            p.Writer = writer;
            p.ContentLength = contentLength;
            return p;
        }
    }
}
