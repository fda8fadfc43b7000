/*
 * Reassembles an uploaded file from chunks stored in a per-session folder under the system temp
 * path. Each chunk is saved as a file named Part plus its start index. A file counts as complete
 * when the sizes of all files in the session folder add up to the chunk's TotalSize. The parts are
 * then joined in ascending index order into the destination, and the folder is deleted. The
 * session folder must exist before chunks arrive, or AddChunk throws.
 */
using CentralServerWebServices.Models.REST;
using System;
using System.IO;
using System.Linq;

namespace CentralServerWebServices.Helpers
{
    public static class FileChunkHelper
    {
        /// <summary>
        /// Lets only one thread at a time check, merge and delete a session's parts.
        /// </summary>
        private static readonly object lockObject = new object();

        public static void AddChunk(FileChunk chunk,  byte [] content, string tempFolder)
        {
            var sessionDir = GetSessionDirectory(chunk.SessionId, tempFolder);

            if(!Directory.Exists(sessionDir))
            {
                throw new Exception("Session for id " + chunk.SessionId + " has not been started.");
            }

            // Naming by start index lets MergeFiles order the parts numerically. A chunk resent
            // with the same start index overwrites its earlier part.
            var partFileName = "Part" + chunk.StartIndex.ToString();
            File.WriteAllBytes(Path.Combine(sessionDir, partFileName), content);
        }

        public static bool IsFileComplete(FileChunk chunk, string tempFolder)
        {
            var sessionDir = GetSessionDirectory(chunk.SessionId, tempFolder);

            long totalSize = 0;

            if(Directory.Exists(sessionDir))
            {
                foreach (var sessionPartPath in Directory.GetFiles(sessionDir))
                {
                    FileInfo info = new FileInfo(sessionPartPath);

                    totalSize += info.Length;
                }
            }

            // Completion needs an exact match. For example, parts of 4 and 6 bytes with TotalSize
            // 10 are complete. A missing folder counts as zero bytes.
            return totalSize == chunk.TotalSize;
        }

        public static void MergeFiles(string filePath, string sessionId, string tempFolder)
        {
            var tempDir = GetSessionDirectory(sessionId, tempFolder);
            if(Directory.Exists(tempDir))
            {
                // Names that are not Part followed by an integer are skipped. Sorting by the
                // parsed integer puts Part10 after Part9, which a string sort would not do.
                var parts = Directory.GetFiles(tempDir)
                                 .Where(name => IsPartFile(name))
                                 .OrderBy(name => ParsePartNameToIndex(name))
                                 .ToArray();

                // Create truncates, so an existing longer file keeps no trailing bytes beyond
                // the merged length.
                using (Stream fileBytes = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite))
                {
                    foreach (var part in parts)
                    {
                        var data = File.ReadAllBytes(part);
                        fileBytes.Write(data, 0, data.Length);
                    }
                }
            }
        }

        private static bool IsPartFile(string fileName)
        {
            return ParsePartNameToIndex(fileName) != -1;
        }

        private static int ParsePartNameToIndex(string fileName)
        {
            // Strips every occurrence of Part from the bare file name, so Part1024 gives 1024 and
            // any non-numeric remainder gives -1.
            if (int.TryParse(Path.GetFileName(fileName).Replace("Part", ""), out int index))
            {
                return index;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// The checks for whether the file is complete, merges it, and deletes chunks if it is, those are the minority of cases so it 
        /// doesn't need to be locked out all the time. Just when it is complete, which varies based on whether REST or SOAP uploads
        /// finish first.
        /// </summary>
        internal static long? AddChunkAndMergeIfComplete(FileChunk chunk, byte[] fileContents, string localDestination, string tempFolder)
        {
            // The part is written outside the lock; only the completion check, merge and delete
            // are serialized.
            AddChunk(chunk, fileContents, tempFolder);

            lock(lockObject)
            {
                if (IsFileComplete(chunk, tempFolder))
                {
                    MergeFiles(localDestination, chunk.SessionId, tempFolder);
                    DeleteChunks(chunk.SessionId, tempFolder);

                    FileInfo info = new FileInfo(localDestination);
                    return info.Length;
                }
            }

            // Null tells the caller more chunks are still expected; otherwise the merged file's
            // length is returned.
            return null;
        }

        private static void DeleteChunks(string sessionId, string tempFolder)
        {
            var parent = GetSessionDirectory(sessionId, tempFolder);
            Directory.Delete(parent, recursive: true);
        }

        private static string GetSessionDirectory(string sessionId, string tempFolder)
        {
            // Resolves tempFolder under the temp path, then the session folder under that. Any
            // sessionId whose full path lands outside the base, such as one containing .., is
            // rejected. The trailing separator on the prefix stops a sibling like base2 from
            // matching base.
            var baseDir = Path.GetFullPath(Path.Combine(Path.GetTempPath(), tempFolder));
            var sessionDir = Path.GetFullPath(Path.Combine(baseDir, sessionId));
            var basePrefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? baseDir
                : baseDir + Path.DirectorySeparatorChar;

            if (!sessionDir.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception("Session id " + sessionId + " is not valid.");
            }

            return sessionDir;
        }
    }
}
