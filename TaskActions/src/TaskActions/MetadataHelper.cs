/*
 * Pairs task output files with sidecar XML metadata files and uses that metadata to fill in folder
 * templates. updateFilesAndMetadata must run first: it moves each sidecar out of the output list
 * and into the file-to-metadata map. parseFolderWithMetadata later reads that map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;
using TaskActionAPI;


namespace TaskActions
{
    class MetadataHelper
    {
        /// <summary>
        /// An XML file counts as metadata when its name equals another output's base name plus
        /// .XML, compared case-insensitively; for example, C:\out\Plan.pdf and C:\out\PLAN.xml pair
        /// up. Only file names are compared, not folders. Both arguments are mutated.
        /// </summary>
        public static void updateFilesAndMetadata(List<string> outputFiles, Dictionary<string, string> filesAndMetadata)
        {
            // Search for potential metadata files
            List<string> metadataToRemove = new List<string>();
            foreach (var potentialMetadataFile in outputFiles)
            {
                if (Path.GetExtension(potentialMetadataFile).ToUpper() != ".XML")
                    continue;

                string potentialMetadataBaseName = Path.GetFileName(potentialMetadataFile).ToUpper();
                foreach (var potentialSourceFile in outputFiles)
                {
                    // If the XML is a file that exists on its own, it's not a metadata file
                    if (string.Equals(potentialSourceFile, potentialMetadataFile, StringComparison.OrdinalIgnoreCase))
                        continue;

                    if (potentialMetadataBaseName == Path.GetFileNameWithoutExtension(potentialSourceFile).ToUpper() + ".XML")
                    {
                        // Removal waits until after the scan, because removing from outputFiles
                        // while it is being enumerated would throw.
                        metadataToRemove.Add(potentialMetadataFile);
                        filesAndMetadata[potentialSourceFile] = potentialMetadataFile;
                        break;
                    }
                }
            }

            // Remove metadata files from consideration
            foreach (var toRemove in metadataToRemove)
                outputFiles.Remove(toRemove);
        }

        /// <summary>
        /// Returns the template unchanged, with a log note, when the file has no sidecar or when
        /// parsing throws. The exception is never rethrown.
        /// </summary>
        public static string parseFolderWithMetadata(string file, Dictionary<string, string> filesAndMetadata, string folderTemplate, TaskActionAPI.Task t)
        {
            try
            {
                if (!filesAndMetadata.ContainsKey(file))
                {
                    t.AddToLog("NOTE: No corresponding metadata file was found for this file. Unable to further parse folder: " + file);
                    return folderTemplate;
                }

                return new AttributeXMLMapper().ParseFromMetadata(folderTemplate, filesAndMetadata[file]);
            }
            catch (Exception ex)
            {
                t.AddToLog("Error while attempting to parse folder with metadata: " + ex.GetType().Name + ": " + ex.Message);
                return folderTemplate;
            }
        }
    }
}
