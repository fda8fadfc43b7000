using System.IO;

namespace System.IO
{
    public static class ExtendedMethod
    {
        public static void Rename(this FileInfo fileInfo, string newName)
        {
            // Renames a file in its own directory by moving it, joining the path with a backslash.
            fileInfo.MoveTo(fileInfo.Directory.FullName + @"\" + newName);
        }
    }
}
