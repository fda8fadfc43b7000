/*
 * Measures the disk use of a Revit Server model folder and splits it into the model's own files
 * and everything else. The whole folder is summed first. The version manager under "Data" then
 * names the latest stream and history files, and these together with four permission databases
 * make up the model size. The remainder is reported as the support size.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Dalrafen.VersionManager;
using RVTReader.RVT;

namespace Telsavia.Tasks.RVT
{
    internal static class RevitServerStorageInfo
    {
        /// <summary>
        /// Gets the model size for RSN from the file system
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="fileSize"></param>
        /// <param name="supportFileSize"></param>
        /// <returns></returns>
        internal static bool GetRevitServerModelSize(DataFormatVersion version, string folder, out long fileSize, out long supportFileSize)
        {
            // Both outputs stay -1 whenever the method returns false.
            fileSize = -1;
            supportFileSize = -1;

            // The full recursive total is taken before any check, so a missing folder throws here
            // rather than returning false.
            long totalDir = getDirectorySize(folder);

            string dataFolder = Path.Combine(folder, "Data");
            if (!Directory.Exists(dataFolder))
                return false;

            ModelDataVersionManager mgr = new ModelDataVersionManager(dataFolder, version);

            IDictionary<string, string> basicFiles = new Dictionary<string, string>();
            IDictionary<int, string> histories = new Dictionary<int, string>();
            if (!mgr.GetLatestStreamFiles(ref basicFiles, ref histories))
                return false;

            List<string> rfaFiles = new List<string>();
            rfaFiles.AddRange(basicFiles.Values);
            rfaFiles.AddRange(histories.Values);
            rfaFiles.Add(Path.Combine(folder, "Permissions", "UserTable.db3"));
            rfaFiles.Add(Path.Combine(folder, "Permissions", "RequestQueue.db3"));
            rfaFiles.Add(Path.Combine(folder, "Permissions", "WorksetPermissions.db3"));
            rfaFiles.Add(Path.Combine(folder, "Permissions", "ElementPermissions.db3"));

            fileSize = 0;
            // Listed files that do not exist add nothing to the model size.
            foreach (string f in rfaFiles)
            {
                FileInfo info = new FileInfo(f);
                if (info.Exists)
                    fileSize += info.Length;
            }

            // For example, 40 MB of stream files plus 2 MB of permission databases in a 100 MB
            // folder give fileSize 42 MB and supportFileSize 58 MB.
            supportFileSize = ((totalDir - fileSize));

            return true;
        }

        /// <summary>
        /// Return size of directory in bytes
        /// </summary>
        /// <param name="folder"></param>
        /// <returns>long</returns>
        private static long getDirectorySize(string folder)
        {
            long size = 0;
            foreach (string file in Directory.EnumerateFiles(folder, "*.*", SearchOption.AllDirectories))
            {
                FileInfo info = new FileInfo(file);
                try
                {
                    // Refresh rereads the file's attributes, so the length is that of the file as
                    // it is now.
                    info.Refresh();
                    size += info.Length;
                }
                catch (FileNotFoundException)
                {
                    //a file found in the directory may be gone by the time its length is read, so skip it
                    continue;
                }
            }

            return size;
        }
    }
}
