/*
 * Applies versioned SQL update scripts to a database, or runs one SQL file against it, using a
 * connection string read from a web.config under the IIS root. The constructor resolves that
 * connection string through the registry and the config file, so every later call depends on it
 * having succeeded. Update walks version-named subfolders in ascending version order, skips
 * versions already recorded in the Installshield table, runs each pending folder's scripts and
 * then records the version. All database work goes through two helpers that open and close a fresh
 * connection per call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.Win32;

namespace Dalrafen.SQLUpdate
{
    internal class Controller
    {
        /// <summary>
        /// Set only by findConnectionString during construction; each query helper receives it as
        /// an argument.
        /// </summary>
        private string _connectionString;

        internal Controller()
        {
            findConnectionString();
        }

        internal void Update(string folder)
        {
            var versionFolders = getFolderVersions(folder);

            Logger.WriteLine("Considering " + versionFolders.Count + " version(s) for update...");
            int cnt = 0;
            // Keys are Version values, so folders run in numeric order: 1.9 comes before 1.10,
            // which an ordinal string sort would reverse. A version that fails is not recorded,
            // and later versions are still tried.
            foreach (var versionSubFolder in versionFolders)
            {
                // Any exception from this lookup, such as a missing Installshield table,
                // propagates out of Update because executeGetQuery rethrows.
                bool present = isVersionAlreadyPresent(versionSubFolder.Value);
                Logger.WriteLine("  Version: " + versionSubFolder.Value +" Exists: "+ present);
                if(present == false)
                {
                    updateDatabase(folder, versionSubFolder.Value);
                    cnt++;
                }
            }
            Logger.WriteLine("There were " + cnt + " update(s) applied.");
        }

        internal void RunSingleFile(string filename)
        {
            Logger.WriteLine("Executing File: " + filename);
            var lines = File.ReadAllLines(filename);
            // The whole file goes to the server as one batch; batch separators that only client
            // tools understand are not split out here.
            var sql = String.Join("\r\n", lines);
            var success = executeWriteQuery(_connectionString, sql);
            Logger.WriteLine("      Success: "+ success);
        }

        private void updateDatabase(string mainFolder, string versionSubFolder)
        {
            var updateScripts = getUpdateScripts(mainFolder, versionSubFolder);
            Logger.WriteLine("  Preparing to execute "+ updateScripts.Count +" script(s)...");
            // Every script runs even after an earlier one fails; the flag only keeps the version
            // from being recorded, so the whole folder is attempted again on the next run.
            bool needPopulateIsVersion = true;
            foreach (var scriptFile in updateScripts)
            {
                Logger.WriteLine("      Executing Script: " + Path.GetFileName(scriptFile));
                var lines = File.ReadAllLines(scriptFile);
                var sql = String.Join("\r\n", lines);
                var success = executeWriteQuery(_connectionString, sql);
                Logger.WriteLine("      Success: " + success);
                if (!success)
                    needPopulateIsVersion = false;
            }
            if (needPopulateIsVersion)
            {
                Logger.WriteLine("   Updating table that version " + versionSubFolder + " has been applied.");
                // This row is what isVersionAlreadyPresent later finds, so the folder is skipped
                // on future runs.
                var success = executeWriteQuery(_connectionString, "INSERT INTO Installshield (ISSchema) VALUES (@version)", new SqlParameter("@version", versionSubFolder));
                Logger.WriteLine("   Version Update Success: " + success);
            }

        }

        /// <summary>
        /// Returns the folder's .sql files with one ending in CoreTables.sql first and one ending
        /// in UpdateScript.sql next, matched case-insensitively through ToUpper; the rest keep the
        /// order Directory.GetFiles returned. Example: a.sql, updatescript.sql, CoreTables.sql
        /// becomes CoreTables.sql, updatescript.sql, a.sql.
        /// </summary>
        private IList<string> getUpdateScripts(string mainFolder, string versionSubFolder)
        {
            var full = Path.Combine(mainFolder, versionSubFolder);
            var files = Directory.GetFiles(full, "*.sql");
            List<string> ret = new List<string>(files);

            // We want to move the CoreTables solution to the top
            var tblSolution = ret.FirstOrDefault(s=>s.ToUpper().EndsWith("CORETABLES.SQL")); 
            if(tblSolution !=null)
            {
                ret.Remove(tblSolution);
                ret.Insert(0, tblSolution);

            }

            // And the installshield solution to the top, right after CoreTables if present
            var instSolution = ret.FirstOrDefault(s=>s.ToUpper().EndsWith("UPDATESCRIPT.SQL")); 
            if(instSolution!=null)
            {
                ret.Remove(instSolution);
                // Index 1 is right after CoreTables, which was moved to index 0 above; without
                // CoreTables the script goes to the front.
                if(tblSolution!=null)
                    ret.Insert(1, instSolution);

                if(tblSolution==null)
                    ret.Insert(0, instSolution);
            }
            return ret;
        }

        private bool isVersionAlreadyPresent(string ver)
        {
            var table = executeGetQuery(_connectionString, "SELECT * FROM Installshield WHERE IsSchema = @version", new SqlParameter("@version", ver));
            if (table == null || table.Rows.Count == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Names that Version.TryParse rejects, such as plain 2 or beta, are skipped. Two names
        /// that parse to the same Version, like 1.0 and 01.0, make Add throw.
        /// </summary>
        private SortedDictionary<Version, string> getFolderVersions(string folder)
        {
            var folders = Directory.GetDirectories(folder);
            var folderNames = new SortedDictionary<Version, string>();
            foreach (var subFolder in folders)
            {
                var dirInfo = new DirectoryInfo(subFolder);
                Version ver = null;

                if (Version.TryParse(dirInfo.Name, out ver))
                {
                    folderNames.Add(ver, dirInfo.Name);
                }
            }
            return folderNames;
        }

        private void findConnectionString()
        {
            var iisRootFolder = lookupIISRoot();
            var fullPath = Path.Combine(iisRootFolder, "CentralAdministrator", "web.config");
            if (!File.Exists(fullPath))
                throw new FileNotFoundException("The web.config file for Dalrafen is not found: "+ fullPath);

            XmlDocument config = new XmlDocument();
            config.Load(fullPath);
            // Selects the add element under connectionStrings whose name attribute is
            // SelvaTiaConnectionString; other entries are ignored.
            var node = config.SelectSingleNode("/configuration/connectionStrings/add[@name='SelvaTiaConnectionString']");
            if (node == null)
                throw new MissingFieldException("Unable to find SelvaTia Connection string entry in web config: "+ fullPath);

            var attrib = node.Attributes["connectionString"];
            _connectionString = attrib.Value;
            Logger.WriteLine("Database Connection String found.");
        }

        private static string lookupIISRoot()
        {
            try
            {
                // A missing InetStp key yields null here, so the GetValue call fails and the catch
                // logs and rethrows, which aborts Controller construction.
                RegistryKey localKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\InetStp");
                return localKey.GetValue("PathWWWRoot").ToString();
            }
            catch(Exception exc)
            {
                Logger.WriteLine("Unable to get the IIS Root Folder..."+ exc.GetType().Name +": "+ exc.Message);
                throw;
            }
        }

        /// <summary>
        /// Opens a new connection for this one command, loads all rows into a DataTable and closes
        /// the connection in finally; errors are logged and rethrown. The command timeout is 500
        /// seconds.
        /// </summary>
        private static DataTable executeGetQuery(string connectionString, string sqlQuery, params SqlParameter[] parameters)
        {
            var conn = new SqlConnection(connectionString);
            var cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandTimeout = 500;
            cmd.CommandText = sqlQuery;
            if (parameters != null)
                cmd.Parameters.AddRange(parameters);

            var ret = new DataTable();

            try
            {
                if (cmd.Connection.State != ConnectionState.Open)
                {
                    cmd.Connection.Open();
                }
                var reader = cmd.ExecuteReader();
                ret.Load(reader);
            }
            catch (Exception exc)
            {
                Logger.WriteException("ExecuteGetQuery(" + sqlQuery + "): An exception occured reading from the database.", exc);
                throw;
            }
            finally
            {
                if (cmd.Connection.State == ConnectionState.Open)
                {
                    cmd.Connection.Close();
                }

                cmd = null;
                conn = null;
            }

            return ret;
        }

        /// <summary>
        /// Same connection handling as executeGetQuery, but errors are logged and swallowed, so the
        /// caller learns of a failure only from the false return.
        /// </summary>
        private static bool executeWriteQuery(string connectionString, string sqlQuery, params SqlParameter[] parameters)
        {
            var conn = new SqlConnection(connectionString);
            var cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandTimeout = 500;
            cmd.CommandText = sqlQuery;
            if (parameters != null)
                cmd.Parameters.AddRange(parameters);

            bool success = false;

            try
            {
                if (cmd.Connection.State != ConnectionState.Open)
                {
                    cmd.Connection.Open();
                }
                cmd.ExecuteNonQuery();
                success = true;
            }
            catch (Exception exc)
            {
                Logger.WriteException("ExecuteGetQuery(" + sqlQuery + "): An exception occured reading from the database.", exc);
                success = false;
            }
            finally
            {
                if (cmd.Connection.State == ConnectionState.Open)
                {
                    cmd.Connection.Close();
                }

                cmd = null;
                conn = null;
            }

            return success;
        }
    }
}
