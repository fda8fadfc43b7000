/*
 * Decides whether a file on disk is a zip archive by reading its first four bytes and comparing
 * them with the standard zip local-file-header signature. A missing file, a file shorter than four
 * bytes, or any read error all give false.
 */
using log4net;
using System;
using System.IO;

namespace Dalrafen.SkyScraperMonitor.Utils
{
    static class ZipUtil
    {
        internal static bool IsZipFile (string fullFileName, ILog log)
        {
            try
            {
                try
                {
                    if (!File.Exists (fullFileName))
                        return false;

                    // Check the magic bytes for a zip file
                    byte[] zipBytes = new byte[4] { 0x50, 0x4B, 0x03, 0x04 };
                    // The stream is opened read-only and disposed before returning, so the file is
                    // not held open after the check.
                    using (FileStream fs = new FileStream (fullFileName, FileMode.Open, FileAccess.Read))
                    {
                        byte[] header = new byte[4];
                        // Fewer than four bytes read means the file cannot hold the signature.
                        if (fs.Read (header, 0, 4) < 4)
                            return false;

                        return header[0] == zipBytes[0]
                            && header[1] == zipBytes[1]
                            && header[2] == zipBytes[2]
                            && header[3] == zipBytes[3];
                    }
                }
                catch
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                if (log != null)
                    log.Warn ("Unable to determine if " + Path.GetFileName (fullFileName) + " is a zip file: " + ex.Message);
            }
            return false;
        }
    }
}
