/*
 * Parses command-line options, then runs a single SQL file, a versioned folder update, or both
 * through one Controller. The outcome maps to an exit code: 0 on success or help, 2 when no
 * recognized option is given, 3 when any exception escapes.
 */
using System;
using System.IO;
using System.Reflection;

namespace Dalrafen.SQLUpdate
{
    internal class Program
    {
        private static int Main(string[] args)
        {
            Logger.WriteLine("VelbeDor Dalrafen SQL Updater v" + Assembly.GetExecutingAssembly().GetName().Version);
            Logger.WriteLine("(C) Example Software, Inc. 2014");

            string fileToExecute = null;
            string folderVersions = null;

            if (args.Length > 0)
            {
                // Help is recognized only as the first argument.
                if(args[0].ToUpper() == "-H" || args[0] == "/?")
                {
                    printUsage();
                    return 0;
                }
            }
            // Arguments are read in pairs; "-F" and "-D" may both be given, as the usage text
            // shows.
            if(args.Length >= 2)
            {
                // A trailing unpaired argument is ignored, unknown flags are passed over, and a
                // repeated flag keeps its last value.
                for (int i = 0; i + 1 < args.Length; i += 2)
                {
                    if(args[i].ToUpper() == "-F")
                        fileToExecute = args[i + 1];
                    if (args[i].ToUpper() == "-D")
                        folderVersions = args[i + 1];
                }

                if(fileToExecute == null && folderVersions == null)
                {
                    Console.WriteLine("Invalid Arguments???");
                    return 2;
                }
            }
            if(args.Length == 0)
            {
                // With no arguments the folder holding the executable is used as the version root.
                folderVersions = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                Logger.WriteLine("Trying default folder: "+ folderVersions);
            }

            try
            {
                // Constructed inside the try, so a missing registry key or web.config ends in exit
                // code 3 rather than an unhandled exception.
                Controller controller = new Controller();
                // When both options are given, the single file runs before the folder update.
                if(fileToExecute !=null)
                {
                    if(File.Exists(fileToExecute) == false)
                        throw new FileNotFoundException("The specified file is not found: "+ fileToExecute);

                    controller.RunSingleFile(fileToExecute);
                }
                if(folderVersions !=null)
                {
                    if(Directory.Exists(folderVersions) == false)
                        throw new DirectoryNotFoundException("The specified folder is not found! "+ folderVersions);

                    var versions = Directory.GetDirectories(folderVersions);
                    // At least one subfolder is required, though Update later skips any whose name
                    // is not a version.
                    if(versions == null || versions.Length == 0)
                        throw new ArgumentException("The specified Folder: "+ folderVersions + " does not have any subfolder versions!");

                    controller.Update(folderVersions);
                }
                return 0;
            }
            catch(Exception exc)
            {
                Logger.WriteException("Exception during processing of SQLUpdate", exc);
                return 3;
            }
        }

        private static void printUsage()
        {
            Console.WriteLine("Usage: Dalrafen.SQLUpdate [-F <Filename>] [-D <Folder>]");
            Console.WriteLine("        NOTE: Without the specified filename, the application will attempt to use the folder where this executable resides as the target folder.");
        }
    }
}
