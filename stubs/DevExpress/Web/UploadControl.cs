// Stands in for DevExpress.Web's upload control types (not served): a posted file with its validity
// against the allowed extensions and size, and the upload-complete event arguments.
using System;
using System.IO;
using System.Linq;
using System.Web;

namespace DevExpress.Web
{
    /// <summary>
    /// These types only hold and check values: validity is fixed once, in UploadedFile's
    /// constructor, and nothing here receives uploads or raises the completion event.
    /// </summary>
    public class UploadControlValidationSettings
    {
        public string[] AllowedFileExtensions { get; set; } = new string[0];
        public long MaxFileSize { get; set; }

        public void Assign(UploadControlValidationSettings source)
        {
            AllowedFileExtensions = source.AllowedFileExtensions;
            MaxFileSize = source.MaxFileSize;
        }
    }

    public class UploadedFile
    {
        private readonly HttpPostedFileBase _file;

        public UploadedFile(HttpPostedFileBase file, UploadControlValidationSettings validationSettings)
        {
            _file = file;
            var extension = Path.GetExtension(file.FileName ?? string.Empty);
            IsValid = file.ContentLength > 0
                && (validationSettings.AllowedFileExtensions.Length == 0 || validationSettings.AllowedFileExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase))
                && (validationSettings.MaxFileSize == 0 || file.ContentLength <= validationSettings.MaxFileSize);
        }

        public bool IsValid { get; }
        public string FileName => Path.GetFileName(_file.FileName);
        public long ContentLength => _file.ContentLength;
        public string ContentType => _file.ContentType;
        public Stream FileContent => _file.InputStream;

        public void SaveAs(string fileName, bool allowOverwrite)
        {
            if (!allowOverwrite && File.Exists(fileName)) throw new IOException(fileName + " exists");
            _file.InputStream.Position = 0;
            using (var target = File.Create(fileName)) _file.InputStream.CopyTo(target);
        }
    }

    public class FileUploadCompleteEventArgs : EventArgs
    {
        public FileUploadCompleteEventArgs(UploadedFile uploadedFile) { UploadedFile = uploadedFile; }

        public UploadedFile UploadedFile { get; }
        public string CallbackData { get; set; }
        public bool IsValid { get; set; } = true;
        public string ErrorText { get; set; }
    }
}
