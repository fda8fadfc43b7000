using System.IO;
using System.Linq;

namespace CentralServerWebServices.Helpers
{
    public static class FileHelper
    {
        /// <summary>
        /// Whether a name can be used as one folder name: not empty, not "." or "..", no character
        /// that file names may not hold, and no leading or trailing blank.
        /// </summary>
        public static bool IsValidFolderName(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || name == "." || name == ".." || name.Trim() != name)
            {
                return false;
            }
            var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' });
            return name.IndexOfAny(invalid.ToArray()) < 0;
        }
    }
}
