/*
 * Makes the ProjectWise native API loadable and initializes it. The constructor calls the
 * initialize routine. If the native library is missing or has the wrong bitness, it looks up the
 * install directory in the registry, prepends that directory's bin folder to the process Path, and
 * calls initialize again. The registry lookup picks the highest version at or above a minimum,
 * using different keys and minimums for 64-bit and 32-bit processes. Path is read and written
 * through kernel32, so changes apply to this process's environment.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace ProjectWiseBridge
{
	public class ProjectWiseWrapper
	{
		[DllImport("kernel32.dll")]
		private static extern uint GetEnvironmentVariable(string name, StringBuilder valueBuffer, uint bufferSize);

		[DllImport("kernel32.dll")]
		private static extern bool SetEnvironmentVariable(string name, string val);

		/// <summary>
		/// A pointer is 8 bytes only in a 64-bit process, so this reports the bitness of the
		/// process, not of the operating system.
		/// </summary>
		public static bool Is64Bit()
		{
			return IntPtr.Size == 8;
		}

		/// <summary>
		/// Starts true. When false, both catch handlers skip the Path repair and the finally block
		/// simply retries initialization.
		/// </summary>
		private bool _loadDmsDllOnStartup = true;

		public ProjectWiseWrapper()
		{
			try
			{
				ProjectWiseAPI.aaApi_Initialize(512u);
			}
			catch (DllNotFoundException ex)
			{
				_ = ex.Message;
				if (_loadDmsDllOnStartup)
				{
					AppendProjectWiseDllPathToEnvironmentPath();
				}
			}
			catch (BadImageFormatException ex2)
			{
				_ = ex2.Message;
				if (_loadDmsDllOnStartup)
				{
					AppendProjectWiseDllPathToEnvironmentPath();
				}
			}
			finally
			{
				// The finally block runs whether or not the first call succeeded, so
				// initialization is attempted again after any Path change. An exception from this
				// second call escapes the constructor.
				ProjectWiseAPI.aaApi_Initialize(512u);
			}
			try
			{
				// Any failure here is swallowed, so construction completes even if module
				// initialization fails.
				ProjectWiseAPI.aaApi_InitializeModules(0u);
			}
			catch
			{
			}
		}

		public static string GetProjectWiseBinPath()
		{
			// Path.Combine adds a trailing bin folder under whatever GetProjectWisePath returns.
			return Path.Combine(GetProjectWisePath(), "bin\\");
		}

		/// <summary>
		/// Scans each subkey under the listed registry keys for a Version value and keeps the
		/// PathName of the highest version not below the minimum. Because the test is &gt;=, a
		/// later subkey with an equal version replaces an earlier one. Any exception, such as a
		/// Version string the parser rejects, is swallowed and the value held so far is returned.
		/// </summary>
		public static string GetProjectWisePath()
		{
			string result = "C:\\\\Program Files\\\\Bentley\\\\ProjectWise\\\\bin\\\\";
			try
			{
				if (Is64Bit())
				{
					// 64-bit processes read only the native Explorer key and require at least
					// 08.11.
					Version version = new Version("08.11");
					string[] array = new string[1] { "SOFTWARE\\Bentley\\ProjectWise Explorer" };
					foreach (string name in array)
					{
						RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(name);
						if (registryKey == null)
						{
							continue;
						}
						string[] subKeyNames = registryKey.GetSubKeyNames();
						if (subKeyNames == null)
						{
							continue;
						}
						for (int j = 0; j < subKeyNames.Length; j++)
						{
							RegistryKey registryKey2 = registryKey.OpenSubKey(subKeyNames[j]);
							if (registryKey2 == null)
							{
								continue;
							}
							string s = (string)registryKey2.GetValue("Version");
							if (s == null)
							{
								continue;
							}
							Version version2 = new Version(s);
							// Raising the minimum to each accepted version keeps the highest one.
							// With subkeys at 08.11.9, then 10.0, then 08.11.5, the last is below
							// 10.0 and is skipped.
							if (version2 >= version)
							{
								result = (string)registryKey2.GetValue("PathName");
								version = version2;
							}
						}
						if (result != null)
						{
							break;
						}
					}
					if (result == null)
					{
						throw new ApplicationException("Registry search could not find installation directory for a ProjectWise version matching minimum required version '" + version + "'.\nMake sure a ProjectWise version matching the above version is installed on this system.");
					}
					return result;
				}
				// 32-bit processes check the Wow6432Node keys before the plain ones, for both
				// Explorer and Administrator, with a minimum of 08.01.
				Version version3 = new Version("08.01");
				string[] array2 = new string[4] { "SOFTWARE\\Wow6432Node\\Bentley\\ProjectWise Explorer", "SOFTWARE\\Wow6432Node\\Bentley\\ProjectWise Administrator", "SOFTWARE\\Bentley\\ProjectWise Explorer", "SOFTWARE\\Bentley\\ProjectWise Administrator" };
				foreach (string name2 in array2)
				{
					RegistryKey registryKey3 = Registry.LocalMachine.OpenSubKey(name2);
					if (registryKey3 == null)
					{
						continue;
					}
					string[] subKeyNames2 = registryKey3.GetSubKeyNames();
					if (subKeyNames2 == null)
					{
						continue;
					}
					for (int k = 0; k < subKeyNames2.Length; k++)
					{
						RegistryKey registryKey4 = registryKey3.OpenSubKey(subKeyNames2[k]);
						if (registryKey4 == null)
						{
							continue;
						}
						string s2 = (string)registryKey4.GetValue("Version");
						if (s2 == null)
						{
							continue;
						}
						Version version4 = new Version(s2);
						if (version4 >= version3)
						{
							result = (string)registryKey4.GetValue("PathName");
							version3 = version4;
						}
					}
					if (result != null)
					{
						break;
					}
				}
				if (result == null)
				{
					throw new ApplicationException("Registry search could not find installation directory for a ProjectWise version matching minimum required version '" + version3 + "'.\nMake sure a ProjectWise version matching the above version is installed on this system.");
				}
				return result;
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Any failure while finding the directory or editing Path is swallowed, so the constructor
		/// goes on to its retry either way.
		/// </summary>
		private void AppendProjectWiseDllPathToEnvironmentPath()
		{
			try
			{
				string projectWisePath = GetProjectWisePath();
				if (projectWisePath != null)
				{
					projectWisePath += "\\bin";
					AppendToEnvironmentPath(projectWisePath);
				}
			}
			catch (Exception)
			{
			}
		}

		private void AppendToEnvironmentPath(string path)
		{
			// 32767 characters is the largest value a Windows environment variable can hold, so
			// this buffer fits any Path that can be read.
			int num = 32767;
			StringBuilder stringBuilder = new StringBuilder(num);
			string val;
			if (GetEnvironmentVariable("Path", stringBuilder, (uint)num) > 0)
			{
				// This is a plain substring test, so the path counts as present if it appears
				// anywhere in Path, even inside a longer entry.
				if (stringBuilder.ToString().IndexOf(path) != -1)
				{
					return;
				}
				// Prepending puts the ProjectWise directory ahead of existing entries in the DLL
				// search. With Path 'A;B' and path 'P', the result is 'P;A;B'.
				val = path + ";" + stringBuilder.ToString();
				if (val.Length >= num)
				{
					throw new ApplicationException("Can not add to 'Path' environment variable because the resulting value would be too long.");
				}
			}
			else
			{
				// A zero return means Path is unset or empty, so the new value is just the
				// directory.
				val = path;
			}
			if (!SetEnvironmentVariable("Path", val))
			{
				throw new ApplicationException("Could not write to 'Path' environment variable.");
			}
		}
	}
}
