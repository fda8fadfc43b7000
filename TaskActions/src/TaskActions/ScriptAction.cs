/*
 * Task action that runs a chosen script file as an external process, passing task details as
 * command-line arguments. TestConfiguration and Execute share the same preamble. A registry value
 * can disable scripting, getConfiguration loads the script path and timeout into fields, and
 * PassesSecurityChecks enforces trusted folders, all logging into the _logging instance each call
 * creates. Execute may write the task's output file list to a temp file, then starts the script
 * (through cscript for .vbs) and streams its output into the task log. It reports success only for
 * exit code zero.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Web;
using System.Diagnostics;
using TaskActionAPI;
using System.Linq;
using System.Threading.Tasks;
using log4net;
using log4net.Core;
using System.Reflection;

namespace TaskActions
{
    public class ScriptAction : ITaskActionProcessor
    {
        /// <summary>
        /// These fields and _logging are overwritten by every TestConfiguration or Execute call.
        /// </summary>
        private string _scriptFile;
        private int _timeout;

        private Logging _logging;

        public string GetName()
        {
            return "Run Script File";
        }

        public string GetDisplayName()
        {
            return GetName();
        }

        public bool GetIsSynchronous(TaskActionConfig actionConfig)
        {
            // Always run asynchronously
            return false;
        }

        public string GetOAuthUser(TaskActionConfig actionConfig)
        {
            return string.Empty;
        }

        public bool TestBeforeExecute()
        {
            return true;
        }

        /// <summary>
        /// Returns false when scripting is disabled, the file is missing, or the trust check fails;
        /// a non-.BAT extension only adds a warning. The message is the accumulated log text except
        /// in the first two cases.
        /// </summary>
        public bool TestConfiguration(TaskActionConfig action, out string message)
        {
            if (CheckScriptingDisabled())
            {
                message = "Scripting tasks are disabled";
                return false;
            }

            _logging = new Logging();
            getConfiguration(action);

            _logging.Add($"Testing the selected script file: {_scriptFile}");
            if (!System.IO.File.Exists(_scriptFile))
            {
                message = "FAILURE! Script file does not exist";
                return false;
            }

            if (!PassesSecurityChecks(action))
            {
                _logging.Add("FAILURE! The script will not be able to run");
                message = _logging.ToString();
                return false;
            }

            if (Path.GetExtension(_scriptFile).ToUpper() != ".BAT")
                _logging.Add("WARNING: Not clear if the script format will work!");

            _logging.Add("SUCCESS! The script should be able to run");
            message = _logging.ToString();
            return true;
        }

        public bool Execute(TaskActionConfig action, TaskActionAPI.Task t, out string message)
        {
            if (CheckScriptingDisabled())
            {
                message = "Scripting tasks are disabled";
                return false;
            }

            _logging = new Logging(t);
            getConfiguration(action);

            // Unlike TestConfiguration, a missing script throws here instead of returning false.
            if (!System.IO.File.Exists(_scriptFile))
                throw new FileNotFoundException($"ScriptFile Missing: {_scriptFile}");

            _logging.Add($"Preparing to call script: {Path.GetFileName(_scriptFile)}");

            if (!PassesSecurityChecks(action))
            {
                _logging.Add("Script could not be called");
                message = _logging.ToString();
                return false;
            }

            // Generate the optional OutputFiles reference file
            string fileReference = null;
            if (t.OutputFiles != null && t.OutputFiles.Count > 0)
            {
                // The tick count makes the name distinct per run. The file path becomes the last
                // script argument.
                fileReference = Path.Combine(Path.GetTempPath(), $"TaskFiles{DateTime.Now.Ticks}.txt");
                using (StreamWriter sw = new StreamWriter(fileReference))
                    foreach (string file in t.OutputFiles)
                        sw.WriteLine(file);
            }

            using (Process process = new Process())
            {
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.FileName = _scriptFile;

                // Setup arguments: taskId, taskName, taskServer, taskProject, fileReference
                List<string> args = new List<string>();
                // Arguments are positional: task id, name, server and project, then the list file
                // only when one was written.
                args.Add(t.Id.ToString());
                args.Add(t.Name);
                args.Add(t.Server);
                args.Add(t.ProjectName);
                if (!string.IsNullOrEmpty(fileReference))
                    args.Add(fileReference);

                // Actual args string with escapes applied
                for (int i = 0; i < args.Count; i++)
                    args[i] = quoteEscape(args[i]);
                string actualArgs = string.Join(" ", args);

                // VBS Format: If the script ends in VBS, run the script with CScript
                if (_scriptFile.EndsWith(".vbs", StringComparison.OrdinalIgnoreCase))
                {
                    process.StartInfo.FileName = "cscript";
                    actualArgs = $"\"{_scriptFile}\" {actualArgs}";
                }

                process.StartInfo.Arguments = actualArgs;

                process.StartInfo.CreateNoWindow = true;
                // Both streams are read asynchronously, so the child cannot stall on a full pipe.
                // Each non-null line goes to the task log.
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.WorkingDirectory = Path.GetDirectoryName(_scriptFile);
                process.OutputDataReceived += (sender, e) =>
                {
                    if (e.Data != null)
                        t.AddToLog(e.Data);
                };
                process.ErrorDataReceived += (sender, e) =>
                {
                    if (e.Data != null)
                        t.AddToLog(e.Data);
                };
                process.Start();
                // These calls must come after Start, because the streams exist only once the
                // process is running.
                process.BeginErrorReadLine();
                process.BeginOutputReadLine();

                int exitCode = -1;

                // The timeout is in seconds, so 0 makes the wait return at once. After a timed
                // wait succeeds, the parameterless WaitForExit lets the asynchronous output
                // handlers finish before ExitCode is read.
                if (process.WaitForExit(_timeout * 1000))
                {
                    process.WaitForExit();
                    exitCode = process.ExitCode;
                }
                else
                    exitCode = -9999; // Just an exit code we picked that is unused that means "did not complete gracefully"

                // Logged for every outcome, including the timeout case. Success is decided only by
                // the return value.
                _logging.Add("Script successfully called");
                _logging.Add($"Result Code: {exitCode}");
                message = _logging.ToString();

                return exitCode == 0;
            }
        }

        public string ExecuteMethod(TaskActionConfig actionConfig, string methodName, out string log)
        {
            throw new Exception("Unable to retrieve action method: " + methodName);
        }

        /// <summary>
        /// Reads HKLM through the 64-bit registry view, falling back to the 32-bit view. Scripting
        /// counts as disabled only when the value, found by a case-insensitive name match, reads
        /// "1". A missing key or value leaves scripting enabled.
        /// </summary>
        private bool CheckScriptingDisabled()
        {
            var key = @"SOFTWARE\VelbeDor_Technologies\Dalrafen_Central_Administrator";
            var valueName = "SCRIPTING_DISABLED";
            var result = string.Empty;

            var finalKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64).OpenSubKey(key);
            if (finalKey == null)
                finalKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32).OpenSubKey(key);

            if (finalKey != null)
            {
                foreach (var name in finalKey.GetValueNames())
                {
                    if (name.Trim().ToLower() == valueName.Trim().ToLower())
                    {
                        result = finalKey.GetValue(valueName).ToString();
                    }
                }
            }


            return result.Equals("1", System.StringComparison.OrdinalIgnoreCase);
        }
        private void getConfiguration(TaskActionConfig config)
        {
            _scriptFile = ActionUtilities.GetParam(config, "scriptFile");
            _timeout = ActionUtilities.GetParamInt(config, "timeoutSeconds");
        }

        /// <summary>
        /// With trusted paths, the script's full directory must lie inside one of them. Both sides
        /// end in a backslash, so C:\Scripts does not accept C:\ScriptsOld, while
        /// C:\Scripts\a\run.bat gives C:\Scripts\a\ and passes. Sandbox settings are only logged
        /// here.
        /// </summary>
        private bool PassesSecurityChecks(TaskActionConfig action)
        {
            if (action.SecurityRequiresTrustedPaths)
            {
                _logging.Add($"The applied security manfiest \"{action.SecurityManifestName}\" uses trust paths");
                _logging.Add("The following paths are valid:");
                foreach (var trustedPath in action.SecurityTrustedPaths)
                    _logging.Add(trustedPath);

                string containingPath = Path.GetDirectoryName(Path.GetFullPath(_scriptFile)).TrimEnd('\\') + "\\";
                if (action.SecurityTrustedPaths.Any(tp =>
                        containingPath.StartsWith(tp.TrimEnd('\\') + "\\", StringComparison.OrdinalIgnoreCase)))
                {
                    _logging.Add("The script is in a valid location");
                    if (action.SecurityRequiresSandbox)
                        _logging.Add("The script will run in a sandbox environment");
                    return true;
                }


                _logging.Add("The script cannot be ran as it is not in a trusted path");
                return false;
            }

            if (action.SecurityRequiresSandbox)
                _logging.Add($"The applied seurity manfiest \"{action.SecurityManifestName}\" will run in a sandbox environment");
            return true;
        }

        /// <summary>
        /// Escapes, then wraps in double quotes. Order matters: backslashes are doubled before
        /// quotes gain a backslash, and ^ is doubled before ^ becomes the prefix for &amp;, &lt;,
        /// &gt; and |, so added escapes are not escaped again. For example, a&amp;b becomes
        /// "a^&amp;b".
        /// </summary>
        private string quoteEscape(string original)
        {
            if (original == null)
                return null;

            var result = original;

            // Escape in this exact order:

            // <backslash> -> <backslash> followed by <backslash>
            result = result.Replace(@"\", @"\\");

            // % -> % followed by %
            result = result.Replace(@"%", @"%%");

            // ^ -> ^ followed by ^
            result = result.Replace("^", @"^^");

            // & -> ^ followed by &
            result = result.Replace("&", @"^&");

            // < -> ^ followed by <
            result = result.Replace("<", @"^<");

            // > -> ^ followed by >
            result = result.Replace(">", @"^>");

            // | -> ^ followed by |
            result = result.Replace(@"|", @"^|");

            // " -> \ followed by "
            result = result.Replace("\"", @"\""");

            return "\"" + result + "\"";
        }

        /// <summary>
        /// Clears the read-only flag before deleting. Returns true when the file was absent or
        /// deleted, and false on any exception.
        /// </summary>
        private bool cleanFile(string target)
        {
            if (!File.Exists(target)) return true;
            try
            {
                FileInfo fi = new FileInfo(target);
                if (fi.IsReadOnly)
                    fi.IsReadOnly = false;
                fi.Refresh();
                File.Delete(target);

                return true;
            }
            catch (Exception) { }
            return false;
        }
    }
}
