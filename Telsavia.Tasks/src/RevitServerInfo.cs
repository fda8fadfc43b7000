/*
 * Answers questions about server installations on the local machine, one version at a time, by
 * combining registry lookups, fixed folder layouts, environment variables and XML config files.
 * GetInstallLocation is the root of most paths: it reads the install folder from the registry or
 * falls back to a default folder under Program Files, and the build lookup, the config-file paths
 * and the installed checks all build on its result. Shared data lives in a per-version folder
 * under the common application data location, where the rsn.ini host list is read and rewritten.
 * The switches over RSVersionEnum name each member and throw on anything else, so a new member
 * needs a case in each of them and a line in IsAnyRevitServerInstalled. The only shared state is
 * the static logger.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;

using Microsoft.Win32;

using log4net;

namespace Telsavia.Tasks {

	public static class RevitServerInfo {

		/// <summary>
		/// Logger named after this class; it is the only static state and is shared by every method
		/// that logs a missing folder or config file.
		/// </summary>
		private static readonly log4net.ILog _log = LogManager.GetLogger
			( System.Reflection.MethodBase.GetCurrentMethod().DeclaringType );

		// NOTE: Add more version numbers here as necessary!
		public enum RSVersionEnum { RS2012, RS2013, RS2014, RS2015, RS2016, RS2017, RS2018, RS2019, RS2020, RS2021, RS2022, RS2023, RS2024 }

		/// <summary>
		/// Checks versions from oldest to newest and stops at the first one whose program folder
		/// and data service config both exist; a version not listed here is never checked, even if
		/// it is in the enum.
		/// </summary>
		public static bool IsAnyRevitServerInstalled() {
			if ( IsRevitServerInstalled( RSVersionEnum.RS2012 ) ) { return true; }
			if ( IsRevitServerInstalled( RSVersionEnum.RS2013 ) ) { return true; }
			if ( IsRevitServerInstalled( RSVersionEnum.RS2014 ) ) { return true; }
			if ( IsRevitServerInstalled( RSVersionEnum.RS2015 ) ) { return true; }
			if ( IsRevitServerInstalled( RSVersionEnum.RS2016 ) ) { return true; }
			if ( IsRevitServerInstalled( RSVersionEnum.RS2017 ) ) { return true; }
			if ( IsRevitServerInstalled( RSVersionEnum.RS2018 ) ) { return true; }
			if ( IsRevitServerInstalled( RSVersionEnum.RS2019 ) ) { return true; }
			if ( IsRevitServerInstalled( RSVersionEnum.RS2020 ) ) { return true; }
			if ( IsRevitServerInstalled( RSVersionEnum.RS2021 ) ) { return true; }
			if ( IsRevitServerInstalled( RSVersionEnum.RS2022 ) ) { return true; }
			if ( IsRevitServerInstalled( RSVersionEnum.RS2023 ) ) { return true; }
			if ( IsRevitServerInstalled( RSVersionEnum.RS2024 ) ) { return true; }

			return false;
		}

		// program Folder of the Installation from the registry key and then 
		// using that folder verify that the DataService config file exists...
		public static bool IsRevitServerInstalled( RSVersionEnum version ) {
			// Both the program folder and the data service DataStorageService.config must exist.
			// The folder check also covers the case where only the default path came back from
			// GetInstallLocation.
			string installLoc = GetInstallLocation( version );
			if ( !Directory.Exists( installLoc ) ) {
				_log.Debug( "The program folder for version " + version.ToString() + ": " + installLoc + " does not exist." );
				return false;
			}
			// For 2012 the config sits under the DataService folder, for 2013 and later under
			// ModelService; both paths are built from the same install location tested above.
			string file = getDataServiceConfigFile( version );
			if ( File.Exists( file ) ) {
				return true;
			}
			_log.Info( "The DataServiceConfig File for version " + version.ToString() + ": " + file + " does not exist." );
			return false;
		}

		/// <summary>
		/// Returns the product version from the file version resource of a version-specific service
		/// DLL, or the literal "???" when that DLL is absent; RS2012 reads a different DLL in a
		/// different folder than later versions.
		/// </summary>
		public static string GetRevitServerBuild( RSVersionEnum version ) {
			string dllPath = null;
			switch ( version ) {
			case RSVersionEnum.RS2012:
				dllPath = Path.Combine( GetInstallLocation( version ), @"Services\DataService\bin", @"DataStorage.Data.Service.dll" );
				break;
			case RSVersionEnum.RS2013:
			case RSVersionEnum.RS2014:
			case RSVersionEnum.RS2015:
			case RSVersionEnum.RS2016:
			case RSVersionEnum.RS2017:
			case RSVersionEnum.RS2018:
			case RSVersionEnum.RS2019:
			case RSVersionEnum.RS2020:
			case RSVersionEnum.RS2021:
			case RSVersionEnum.RS2022:
			case RSVersionEnum.RS2023:
			case RSVersionEnum.RS2024:
				dllPath = Path.Combine( GetInstallLocation( version ), @"Services\ModelService\bin", @"RS.Core.Model.dll" );
				break;
			default:
				throw new ApplicationException( "Unexpected RS Version: " + version.ToString() );
			}
			if ( !File.Exists( dllPath ) ) {
				return "???";
			}
			var versionInfo = FileVersionInfo.GetVersionInfo( dllPath );
			return versionInfo.ProductVersion;
		}

		// value of the DefaultStoragePath attribute of the data service configuration.
		public static string GetRevitServerProjectsLocation( RSVersionEnum version ) {
			// Unlike GetRevitServerCacheLocation, this path does not first check that the install
			// folder or config file exists, so a missing config surfaces as an exception from
			// File.ReadAllText.
			return getProjectsFolder( version );
		}

		public static string GetProgramDataFolder( RSVersionEnum version ) {
			// Returns the per-version folder path under the common application data location; the
			// folder itself is not required to exist.
			return getProgramDataFolder( version );
		}

		// value of the DefaultStoragePath attribute from this xml file:
		// Services\LocalService\Config\DataStorageService.config.
		public static string GetRevitServerCacheLocation( RSVersionEnum version ) {
			// Returns null rather than throwing when either the install folder or the local
			// service config is missing, so callers must handle a null result.
			string installLoc = GetInstallLocation( version );
			if ( !Directory.Exists( installLoc ) ) {
				_log.Info( "The program folder for version " + version.ToString() + ": " + installLoc + " does not exist." );
				return null;
			}
			string configFile = getLocalServiceConfigFile( version );
			if ( !File.Exists( configFile ) ) {
				_log.Info( "The LocalServiceConfig File for version " + version.ToString() + ": " + configFile + " does not exist." );
				return null;
			}
			// Reads the same DefaultStoragePath attribute as the projects location, but from the
			// LocalService config instead of the data service one.
			return readDataServiceLocation( configFile, version );
		}

		// using the RSROLE Environment variable...
		public static bool IsThisAHost( RSVersionEnum version ) {
			// RS2012 compares one variable holding a machine name with this machine's name,
			// ignoring case; later versions read a comma-separated role list from a per-year
			// variable. Example: RSROLE2016 = "Host,Accelerator" lowercases and splits to ["host",
			// "accelerator"], which contains "host". Entries are not trimmed, so the list is
			// expected to have no spaces around the commas.
			switch ( version ) {
			case RSVersionEnum.RS2012:
				return Environment.GetEnvironmentVariable( "REVIT2012CENTRALSERVER" ).ToLower() == Environment.MachineName.ToLower();
			case RSVersionEnum.RS2013:
				var roles2013 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2013" ).ToLower().Split( new char[] { ',' } ) );
				return roles2013.Contains( "host" );
			case RSVersionEnum.RS2014:
				var roles2014 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2014" ).ToLower().Split( new char[] { ',' } ) );
				return roles2014.Contains( "host" );
			case RSVersionEnum.RS2015:
				var roles2015 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2015" ).ToLower().Split( new char[] { ',' } ) );
				return roles2015.Contains( "host" );
			case RSVersionEnum.RS2016:
				var roles2016 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2016" ).ToLower().Split( new char[] { ',' } ) );
				return roles2016.Contains( "host" );
			case RSVersionEnum.RS2017:
				var roles2017 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2017" ).ToLower().Split( new char[] { ',' } ) );
				return roles2017.Contains( "host" );
			case RSVersionEnum.RS2018:
				var roles2018 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2018" ).ToLower().Split( new char[] { ',' } ) );
				return roles2018.Contains( "host" );
			case RSVersionEnum.RS2019:
				var roles2019 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2019" ).ToLower().Split( new char[] { ',' } ) );
				return roles2019.Contains( "host" );
			case RSVersionEnum.RS2020:
				var roles2020 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2020" ).ToLower().Split( new char[] { ',' } ) );
				return roles2020.Contains( "host" );
			case RSVersionEnum.RS2021:
				var roles2021 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2021" ).ToLower().Split( new char[] { ',' } ) );
				return roles2021.Contains( "host" );
			case RSVersionEnum.RS2022:
				var roles2022 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2022" ).ToLower().Split( new char[] { ',' } ) );
				return roles2022.Contains( "host" );
			case RSVersionEnum.RS2023:
				var roles2023 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2023" ).ToLower().Split( new char[] { ',' } ) );
				return roles2023.Contains( "host" );
			case RSVersionEnum.RS2024:
				var roles2024 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2024" ).ToLower().Split( new char[] { ',' } ) );
				return roles2024.Contains( "host" );
			default:
				throw new ApplicationException( "Unexpected RS Version enum? " + version.ToString() );
			}
		}

		// using the RSROLE Environment variable...
		public static bool IsThisAnAccelerator( RSVersionEnum version ) {
			// For RS2012 a machine counts as an accelerator whenever the variable names some other
			// machine, so host and accelerator exclude each other; from 2013 on both roles can be
			// listed and both methods can return true.
			switch ( version ) {
			case RSVersionEnum.RS2012:
				return Environment.GetEnvironmentVariable( "REVIT2012CENTRALSERVER" ).ToLower() != Environment.MachineName.ToLower();
			case RSVersionEnum.RS2013:
				var roles2013 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2013" ).ToLower().Split( new char[] { ',' } ) );
				return roles2013.Contains( "accelerator" );
			case RSVersionEnum.RS2014:
				var roles2014 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2014" ).ToLower().Split( new char[] { ',' } ) );
				return roles2014.Contains( "accelerator" );
			case RSVersionEnum.RS2015:
				var roles2015 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2015" ).ToLower().Split( new char[] { ',' } ) );
				return roles2015.Contains( "accelerator" );
			case RSVersionEnum.RS2016:
				var roles2016 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2016" ).ToLower().Split( new char[] { ',' } ) );
				return roles2016.Contains( "accelerator" );
			case RSVersionEnum.RS2017:
				var roles2017 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2017" ).ToLower().Split( new char[] { ',' } ) );
				return roles2017.Contains( "accelerator" );
			case RSVersionEnum.RS2018:
				var roles2018 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2018" ).ToLower().Split( new char[] { ',' } ) );
				return roles2018.Contains( "accelerator" );
			case RSVersionEnum.RS2019:
				var roles2019 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2019" ).ToLower().Split( new char[] { ',' } ) );
				return roles2019.Contains( "accelerator" );
			case RSVersionEnum.RS2020:
				var roles2020 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2020" ).ToLower().Split( new char[] { ',' } ) );
				return roles2020.Contains( "accelerator" );
			case RSVersionEnum.RS2021:
				var roles2021 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2021" ).ToLower().Split( new char[] { ',' } ) );
				return roles2021.Contains( "accelerator" );
			case RSVersionEnum.RS2022:
				var roles2022 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2022" ).ToLower().Split( new char[] { ',' } ) );
				return roles2022.Contains( "accelerator" );
			case RSVersionEnum.RS2023:
				var roles2023 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2023" ).ToLower().Split( new char[] { ',' } ) );
				return roles2023.Contains( "accelerator" );
			case RSVersionEnum.RS2024:
				var roles2024 = new List<string>( Environment.GetEnvironmentVariable( "RSROLE2024" ).ToLower().Split( new char[] { ',' } ) );
				return roles2024.Contains( "accelerator" );
			default:
				throw new ApplicationException( "Unexpected RS Version enum? " + version.ToString() );
			}
		}

		/// <summary>
		/// Reads the rsn.ini host list, one server per line. Returns null when the file is missing
		/// or has no lines, while a file of only blank lines gives an empty list. Kept lines are
		/// added as read, without trimming.
		/// </summary>
		public static List<string> GetRevitServerHosts( RSVersionEnum version ) {
			string rsnConfig = getRSNconfig( version );
			if ( !File.Exists( rsnConfig ) ) {
				return null;
			}
			string[] lines = File.ReadAllLines( rsnConfig );
			if ( lines == null || lines.Length == 0 ) {
				return null;
			}
			var hosts = new List<string>();
			foreach ( string line in lines ) {
				if ( line != null && line.Trim() != string.Empty ) {
					hosts.Add( line );
				}
			}
			return hosts;
		}

		/// <summary>
		/// Adds a server to the rsn.ini host list unless it is already there; the duplicate check
		/// ignores case, so "Srv01" is not added when "SRV01" is listed.
		/// </summary>
		public static void AddServerToHostList( RSVersionEnum version, string server ) {
			if ( version == RSVersionEnum.RS2012 ) {
				throw new ArgumentException( "AddServerToHostList only available for 2013 and higher" );
			}
			List<string> hosts = GetRevitServerHosts( version );
			if ( hosts == null ) {
				hosts = new List<string>();
			}
			bool found = false;
			foreach ( var host in hosts ) {
				if ( host.ToUpper() == server.ToUpper() ) {
					found = true;
				}
			}
			if ( found ) {
				// already there...
				return;
			}
			// The whole list is rewritten, so blank lines dropped by GetRevitServerHosts disappear
			// from the file as well.
			hosts.Add( server );
			string rsnConfig = getRSNconfig( version );
			string folder;
			// A missing rsn.ini may also mean a missing Config folder, which must exist before
			// File.WriteAllLines can create the file.
			if ( !File.Exists( rsnConfig ) ) {
				folder = Path.GetDirectoryName( rsnConfig );
				if ( !Directory.Exists( folder ) ) {
					Directory.CreateDirectory( folder );
				}
			}
			File.WriteAllLines( rsnConfig, hosts.ToArray() );
		}

		/// <summary>
		/// Maps each enum member to its four-digit year text; unlike the private getVersionString
		/// it throws ArgumentException for an unknown value.
		/// </summary>
		public static string GetVersionString( RSVersionEnum version ) {
			string verStr = "";
			switch ( version ) {
			case RSVersionEnum.RS2012: verStr = "2012"; break;
			case RSVersionEnum.RS2013: verStr = "2013"; break;
			case RSVersionEnum.RS2014: verStr = "2014"; break;
			case RSVersionEnum.RS2015: verStr = "2015"; break;
			case RSVersionEnum.RS2016: verStr = "2016"; break;
			case RSVersionEnum.RS2017: verStr = "2017"; break;
			case RSVersionEnum.RS2018: verStr = "2018"; break;
			case RSVersionEnum.RS2019: verStr = "2019"; break;
			case RSVersionEnum.RS2020: verStr = "2020"; break;
			case RSVersionEnum.RS2021: verStr = "2021"; break;
			case RSVersionEnum.RS2022: verStr = "2022"; break;
			case RSVersionEnum.RS2023: verStr = "2023"; break;
			case RSVersionEnum.RS2024: verStr = "2024"; break;
			default: throw new ArgumentException( "The Revit Server Version: " + version.ToString() + " was unexpected!" );
			}
			return verStr;
		}

		/// <summary>
		/// Scans every product subkey under the version's registry key, reading its product name
		/// and install location values by case-insensitive value name, and takes the first subkey
		/// whose product name matches the expected server name followed by the year and whose
		/// location is not empty.
		/// </summary>
		public static string GetInstallLocation( RSVersionEnum version ) {
			string loc = string.Empty;
			string versionString = getVersionString( version );
			RegistryKey autodeskKey = Registry.LocalMachine.OpenSubKey( @"SOFTWARE\Autodesk\Revit\" + versionString );
			if ( autodeskKey != null ) {
				var names = autodeskKey.GetSubKeyNames();
				foreach ( string name in names ) {
					RegistryKey productKey = Registry.LocalMachine.OpenSubKey( @"SOFTWARE\Autodesk\Revit\" + versionString + @"\" + name );
					string productName = string.Empty;
					string instLoc = string.Empty;
					foreach ( string valueName in productKey.GetValueNames() ) {
						if ( valueName.Trim().ToLower() == "productname" ) {
							productName = productKey.GetValue( valueName ).ToString();
						}
						if ( valueName.Trim().ToLower() == "installationlocation" ) {
							instLoc = productKey.GetValue( valueName ).ToString();
						}
					}
					// The product name is trimmed and lowercased before comparing, so entries
					// differing only in case or surrounding spaces still match; a match with an
					// empty location is skipped and the scan goes on to the next subkey.
					if ( productName.Trim().ToLower() == "autodesk revit server " + versionString ) {
						if ( !string.IsNullOrEmpty( instLoc ) ) {
							loc = instLoc;
							break;
						}
					}
				}
			}
			if ( !string.IsNullOrEmpty( loc ) ) {
				return loc;
			}
			// Fallback when the key is missing or nothing matches: a default folder under Program
			// Files named after the version year, so this method never returns an empty string.
			return Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.ProgramFiles ), "Autodesk", "Revit Server " + versionString );
		}

		/// <summary>
		/// Sums the lengths of files directly in the folder; subfolders are not enumerated, so
		/// their contents are not included.
		/// </summary>
		private static long getDirectorySize( string folder ) {
			long size = 0;
			foreach ( string name in Directory.EnumerateFiles( folder ) ) {
				FileInfo fInfo = new FileInfo( name );
				try {
					fInfo.Refresh();
					size += fInfo.Length;
				}
				catch ( FileNotFoundException ) {
					// this happens when a file is deleted after we have enumerated it...
					// we can safely suppress this error message.
				}
			}
			return size;
		}

		private static string getRSNconfig( RSVersionEnum version ) {
			// The host list file lives in the Config subfolder of the per-version program data
			// folder, so its location follows the version mapping in getProgramDataFolder.
			return Path.Combine( getProgramDataFolder( version ), @"Config", @"rsn.ini" );
		}

		private static string getProjectsFolder( RSVersionEnum version ) {
			// The switch only validates the version; every listed member takes the same path
			// below.
			switch ( version ) {
			case RSVersionEnum.RS2012:
			case RSVersionEnum.RS2013:
			case RSVersionEnum.RS2014:
			case RSVersionEnum.RS2015:
			case RSVersionEnum.RS2016:
			case RSVersionEnum.RS2017:
			case RSVersionEnum.RS2018:
			case RSVersionEnum.RS2019:
			case RSVersionEnum.RS2020:
			case RSVersionEnum.RS2021:
			case RSVersionEnum.RS2022:
			case RSVersionEnum.RS2023:
			case RSVersionEnum.RS2024:
				break;
			default:
				throw new ApplicationException( "Unexpected RS Version Enum: " + version.ToString() );
			}

			// the location is read from the configuration file...
			string configFile = getDataServiceConfigFile( version );

			return readDataServiceLocation( configFile, version );
		}

		private static string getProgramDataFolder( RSVersionEnum version ) {
			string folder = null;
			switch ( version ) {
			case RSVersionEnum.RS2012:
				// RS2012 uses a folder name without the year; every later version appends its year
				// to the folder name.
				folder = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), @"Autodesk\Revit Server" );
				break;
			case RSVersionEnum.RS2013:
				folder = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), @"Autodesk\Revit Server 2013" );
				break;
			case RSVersionEnum.RS2014:
				folder = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), @"Autodesk\Revit Server 2014" );
				break;
			case RSVersionEnum.RS2015:
				folder = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), @"Autodesk\Revit Server 2015" );
				break;
			case RSVersionEnum.RS2016:
				folder = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), @"Autodesk\Revit Server 2016" );
				break;
			case RSVersionEnum.RS2017:
				folder = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), @"Autodesk\Revit Server 2017" );
				break;
			case RSVersionEnum.RS2018:
				folder = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), @"Autodesk\Revit Server 2018" );
				break;
			case RSVersionEnum.RS2019:
				folder = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), @"Autodesk\Revit Server 2019" );
				break;
			case RSVersionEnum.RS2020:
				folder = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), @"Autodesk\Revit Server 2020" );
				break;
			case RSVersionEnum.RS2021:
				folder = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), @"Autodesk\Revit Server 2021" );
				break;
			case RSVersionEnum.RS2022:
				folder = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), @"Autodesk\Revit Server 2022" );
				break;
			case RSVersionEnum.RS2023:
				folder = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), @"Autodesk\Revit Server 2023" );
				break;
			case RSVersionEnum.RS2024:
				folder = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), @"Autodesk\Revit Server 2024" );
				break;
			default:
				throw new ApplicationException( "Unexpected RS Version Enum: " + version.ToString() );
			}
			return folder;
		}

		private static string readDataServiceLocation( string configFile, RSVersionEnum version ) {
			// Reads the DefaultStoragePath attribute of the root DataStorageServiceConfiguration
			// element. The file is read as text and an XML declaration is prepended before
			// parsing, so the file content is expected to start directly with the root element.
			var contents = File.ReadAllText( configFile );

			contents = "<?xml version=\"1.0\"?>" + contents;
			XmlDocument xDoc = new XmlDocument();
			// With no resolver, references to external DTDs or entities are not fetched while the
			// document loads.
			xDoc.XmlResolver = null;
			xDoc.LoadXml( contents );
			var node = xDoc.SelectSingleNode( "/DataStorageServiceConfiguration" );
			// A missing root element or attribute leaves node or the attribute null, and this
			// lookup then throws a NullReferenceException.
			var configuredStorage = node.Attributes[ "DefaultStoragePath" ].Value;

			// Drops one trailing backslash: "D:\Projects\" becomes "D:\Projects", while
			// "D:\Projects" is returned unchanged.
			if ( configuredStorage.EndsWith( "\\" ) ) {
				configuredStorage = configuredStorage.Substring( 0, configuredStorage.Length - 1 );
			}

			return configuredStorage;
		}

		private static string getDataServiceConfigFile( RSVersionEnum version ) {
			// Builds the data service config path from the install location; 2012 keeps it under
			// Services\DataService, later versions under Services\ModelService.
			string rsProgramLoc = GetInstallLocation( version );
			switch ( version ) {
			case RSVersionEnum.RS2012:
				return Path.Combine( rsProgramLoc, @"Services\DataService\Config\DataStorageService.config" );
			case RSVersionEnum.RS2013:
			case RSVersionEnum.RS2014:
			case RSVersionEnum.RS2015:
			case RSVersionEnum.RS2016:
			case RSVersionEnum.RS2017:
			case RSVersionEnum.RS2018:
			case RSVersionEnum.RS2019:
			case RSVersionEnum.RS2020:
			case RSVersionEnum.RS2021:
			case RSVersionEnum.RS2022:
			case RSVersionEnum.RS2023:
			case RSVersionEnum.RS2024:
				return Path.Combine( rsProgramLoc, @"Services\ModelService\Config\DataStorageService.config" );
			}
			throw new ApplicationException( "Unexpected RS Version Enum: " + version.ToString() );
		}

		private static string getLocalServiceConfigFile( RSVersionEnum version ) {
			// All versions share the same LocalService-relative path, so there is no version
			// switch here; only the install location varies.
			string rsProgramLoc = GetInstallLocation( version );
			return Path.Combine( rsProgramLoc, @"Services\LocalService\Config\DataStorageService.config" );
		}

		/// <summary>
		/// Used by GetInstallLocation to build registry paths and, through its exception, by
		/// GetServerVersion to test whether an enum value is one of the listed members.
		/// </summary>
		private static string getVersionString( RSVersionEnum version ) {
			switch ( version ) {
			case RSVersionEnum.RS2012: return "2012";
			case RSVersionEnum.RS2013: return "2013";
			case RSVersionEnum.RS2014: return "2014";
			case RSVersionEnum.RS2015: return "2015";
			case RSVersionEnum.RS2016: return "2016";
			case RSVersionEnum.RS2017: return "2017";
			case RSVersionEnum.RS2018: return "2018";
			case RSVersionEnum.RS2019: return "2019";
			case RSVersionEnum.RS2020: return "2020";
			case RSVersionEnum.RS2021: return "2021";
			case RSVersionEnum.RS2022: return "2022";
			case RSVersionEnum.RS2023: return "2023";
			case RSVersionEnum.RS2024: return "2024";
			}
			throw new SystemException( "Unexpected RSVersionEnum: " + version.ToString() + " - please expand getVersionString()" );
		}

		internal static RSVersionEnum GetServerVersion( string revitServerVersion ) {
			// Turns a year string into the enum by offsetting from 2012, relying on the members
			// being declared in year order with no gaps: "2015" gives 3, which is RS2015. A year
			// such as "2011" gives -1; the cast succeeds, but getVersionString throws, and that is
			// rethrown as SystemException. A non-numeric string throws from Convert.ToInt32 before
			// the try.
			int newInt = Convert.ToInt32( revitServerVersion ) - 2012;
			try {
				RSVersionEnum retval = ( RSVersionEnum ) newInt;
				getVersionString( retval );
				return retval; // valid...
			}
			catch {
				throw new SystemException( "Unexpected RSVersionEnum: " + revitServerVersion + " not matching!" );
			}
		}

		internal static bool IsRevitServerModel( string path ) {
			return ( path.ToUpper().StartsWith("RSN:") );
		}

		public static bool IsRevitServerProject( string projectRevitServerVersion ) {
			// Every value except the four listed markers counts as a server project, compared
			// without regard to case, so an empty string also returns true.
			var verStr = projectRevitServerVersion.ToUpper();
			if ( verStr == "FILE" || verStr == "SKYSCRAPER" || verStr == "BIM360DOCS" || verStr == "PROJECTWISE" ) {
				return false;
			}
			return true;
		}

		internal static bool IsRemote( string revitServerVersion ) {
			// Case-insensitive equality with "remote" and no trimming, so " remote" returns false.
			return ( revitServerVersion.ToLower() == "remote" );
		}
	}
}
