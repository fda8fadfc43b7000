using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.ServiceProcess;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Helpers
{
    /// <summary>
    /// This class is used to manage OpenVPN on the local machine.
    /// </summary>
    public class OpenVpnHelper
    {
        /// <summary>
        /// Method is used to read the certificates issued from OpenVPN.
        /// </summary>
        /// <returns>Returns an array of LocalCertificate objects.</returns>
        public static LocalCertificate[] ReadIssuedCertificates(string openVpnPath)
        {
            List<LocalCertificate> results = new List<LocalCertificate>();        //Holds the results.
            // The path is concatenated without adding a separator, so openVpnPath must already end
            // with a backslash; embedded newlines are removed first.
            string path = openVpnPath.Replace(Environment.NewLine, "") + @"easy-rsa\keys\index.txt";
            if (File.Exists(path))
            {   //The file was there.
                string[] certs = File.ReadAllLines(path);
                foreach (string certificate in certs)
                {   //Loop through the certs found.
                    // Each line of index.txt is tab-separated; empty fields are dropped, so the
                    // first field is the status flag and the last is taken as the certificate
                    // name.
                    string[] info = certificate.Split(new string[] { "\t" }, StringSplitOptions.RemoveEmptyEntries);
                    LocalCertificate cert;
                    // Only a "v" status counts as valid; any other flag is treated as not valid. A
                    // blank line would make First throw.
                    if (info.First().ToLower() == "v")
                        cert = new LocalCertificate(true, info.Last());
                    else
                        cert = new LocalCertificate(false, info.Last());

                    // This name is left out of the results, compared case-insensitively after
                    // trimming.
                    if (cert.CertificateName.Trim().ToLower() != "dalrafencentralserver")
                        results.Add(cert);
                }
                return results.ToArray();
            }
            // A missing index file gives an empty array, never null.
            return new LocalCertificate[0];     //Returning empty results.
        }

        /// <summary>
        /// Method is used to revoke a local certificate
        /// </summary>
        public static void RevokeCertificate(string certificateName, string country, string state, string city, string company, string department, string email, string openVpnPath, string commandWorkingDirectory)
        {
            // Each argument passes through SanitizeArgument because the whole line is typed into
            // cmd.exe, where characters like & or | would start another command. Arguments are
            // separated by single spaces, so a value containing a space becomes two arguments.
            string cmd = @"""" + openVpnPath.Replace(Environment.NewLine, "") + @"easy-rsa\revoke-client-key.bat"" " + SanitizeArgument(certificateName) + " " + SanitizeArgument(country) + " " + SanitizeArgument(state) + " " + SanitizeArgument(city) + " " + SanitizeArgument(company) + " " + SanitizeArgument(department) + " " + SanitizeArgument(email);
            Process p = System.Diagnostics.Process.Start(new ProcessStartInfo("cmd.exe")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
                RedirectStandardError = true,
                WorkingDirectory = commandWorkingDirectory.Replace(Environment.NewLine, "")
            });
            // The command runs inside an interactive cmd.exe, and "exit" is sent so the shell ends
            // and the output reads below can finish.
            p.StandardInput.WriteLine(cmd);
            p.StandardInput.WriteLine("exit");

            //Read any output.
            p.StandardOutput.ReadToEnd();
            
            //Read any errors
            p.StandardError.ReadToEnd();
        }

        /// <summary>
        /// Method is used to refresh the OpenVPN service.
        /// </summary>
        public static void RestartOpenVpn()
        {
            // The service is stopped, if it is not already stopped, and then started again. Any
            // error is swallowed.
            ServiceController sc = new ServiceController("OpenVPNService", Environment.MachineName);
            if (sc != null)
            {
                try
                {
                    sc.Refresh();
                    if (sc.Status != ServiceControllerStatus.Stopped)
                    {
                        sc.Stop();
                        sc.WaitForStatus(ServiceControllerStatus.Stopped);
                    }
                    sc.Start();
                    sc.Close();
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Method is used to stop OpenVPN.
        /// </summary>
        public static void StopOpenVpn()
        {
            // Failures, such as the service being missing or already stopped, are swallowed, so
            // callers get no signal.
            ServiceController sc = new ServiceController("OpenVPNService", Environment.MachineName);
            if (sc != null)
            {
                try
                {
                    sc.Stop();
                    sc.Close();
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Method is used to start OpenVPN.
        /// </summary>
        public static void StartOpenVpn()
        {
            ServiceController sc = new ServiceController("OpenVPNService", Environment.MachineName);
            if (sc != null)
            {
                try
                {
                    sc.Start();
                    sc.Close();
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Removes characters that the command shell would treat as command syntax.
        /// </summary>
        private static string SanitizeArgument(string value)
        {
            // Null and empty values are returned unchanged.
            if (string.IsNullOrEmpty(value))
                return value;
            StringBuilder builder = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                // Quotes, percent signs, parentheses, redirection and chaining characters and line
                // breaks are removed rather than escaped, so they vanish from the value.
                if ("&|<>^\"%()\r\n".IndexOf(c) < 0)
                    builder.Append(c);
            }
            return builder.ToString();
        }
    }
}
