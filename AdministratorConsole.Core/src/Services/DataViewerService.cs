/*
 * Builds a downloadable Power BI project package by extracting a stored template ZIP into a
 * temporary folder, putting the given OData URL into the semantic model file, and zipping the
 * folder again in memory. The template's folder comes from a system setting, and the returned
 * bytes are a whole new archive rather than a patched copy.
 */
using AdministratorConsole.Core.Helpers;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;

namespace AdministratorConsole.Core.Services
{
    /// <summary>
    /// Plain data holder with nullable timestamps so that a missing modification or export time
    /// stays empty instead of taking a default date.
    /// </summary>
    public class DataViewerModel
    {
        public int Id { get; set; }
        public int ProjectId { get; set; }
        public string ProjectName { get; set; }
        public string ModelName { get; set; }
        public DateTime? LastModified { get; set; }
        public DateTime? LastExport { get; set; }
    }

    public static class PowerBITemplateService
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public static byte[] GetPowerBIProjectFile(string odataUrl)
        {
            string templatesLocation = SystemSettingsHelper.GetSystemSetting("Templates Location");
            // The template lives under the configured location in a "PowerBI" subfolder, for
            // example templates location D:\T gives D:\T\PowerBI\ plus the ZIP name.
            string zipPath = Path.Combine(templatesLocation, "PowerBI", "PowerBIDalrafenProjectTemplate.zip");
            string tempExtractPath = Path.Combine(Path.GetTempPath(), "TempZipExtraction");

            // File to update name and path
            const string searchString = "[ODataEndpoint]";
            const string fileRelativePath = "DalrafenProjectTemplate.SemanticModel\\model.bim"; // Relative path inside the ZIP archive

            // Clearing the folder first keeps files left by an earlier extraction out of the new
            // archive, and lets ExtractToDirectory run without meeting files that already exist.
            if (Directory.Exists(tempExtractPath))
            {
                Directory.Delete(tempExtractPath, true);
            }
            Directory.CreateDirectory(tempExtractPath);
            
            ZipFile.ExtractToDirectory(zipPath, tempExtractPath);
            string fileToUpdatePath = Path.Combine(tempExtractPath, fileRelativePath);
            
            // Check if the file exists
            if (File.Exists(fileToUpdatePath))
            {
                // Read the content of the file
                string fileContent = File.ReadAllText(fileToUpdatePath);

                // Replace the specified string
                fileContent = fileContent.Replace(searchString, odataUrl);

                // Write the modified content back to the file
                File.WriteAllText(fileToUpdatePath, fileContent);
            }
            else
            {
                _Log.Debug($"model.bim not found!");
                // Without the model file the package would have no endpoint, so the method stops
                // here instead of returning the untouched template.
                throw new Exception("Error tryong to download PowerBI template: model.bim not found");
            }

            using (var memoryStream = new MemoryStream())
            {
                // The archive leaves the memory stream open when disposed, because ToArray is read
                // after this using block, once disposal has written the archive's central
                // directory.
                using (var archive = new ZipArchive(memoryStream, ZipArchiveMode.Create, true))
                {
                    var files = Directory.GetFiles(tempExtractPath, "*", SearchOption.AllDirectories);

                    foreach (var file in files)
                    {
                        // Strips the temp folder and its separator so entries keep their relative
                        // paths, for example TempZipExtraction\a\b.json becomes a\b.json.
                        var entryName = file.Substring(tempExtractPath.Length + 1);

                        using (var entryStream = archive.CreateEntry(entryName).Open())
                        using (var fileStream = File.OpenRead(file))
                        {
                            fileStream.CopyTo(entryStream);
                        }
                    }
                }

                return memoryStream.ToArray();
            }          
        }
    }
}
