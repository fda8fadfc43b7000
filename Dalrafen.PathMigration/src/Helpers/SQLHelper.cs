/*
 * Finds the database connection string. It reads the IIS web root from the registry, opens
 * web.config in that root's CentralAdministrator folder, and returns the connectionString
 * attribute of the named entry. It throws when the file or the entry is missing, and registry
 * failures are logged and rethrown.
 */
using Dalrafen.PathMigration.Models;
using Microsoft.Win32;
using System;
using System.IO;
using System.ServiceProcess;
using System.Xml;
using static Dalrafen.PathMigration.Helpers.DatabaseHelper;

namespace Dalrafen.PathMigration.Helpers
{
	public class SQLHelper
	{
		public static string FindConnectionString()
		{
			var path = Path.Combine(lookupIISRoot(), "CentralAdministrator", "web.config");
			if(!File.Exists(path))
			{
				throw new FileNotFoundException("The web.config file for Dalrafen is not found: " + path);
			}

			XmlDocument doc = new XmlDocument();

			doc.Load(path);

			var node = doc.SelectSingleNode("/configuration/connectionStrings/add[@name='SelvaTiaConnectionString']");
			if (node == null)
			{
				throw new MissingFieldException("Unable to find SelvaTia Connection string entry in web config: " + path);
			}

			var result = node.Attributes["connectionString"].Value;

			Logger.WriteLine(@"Database Connection String found.");

			return result;
		}

		private static string lookupIISRoot()
		{
			try
			{
				// When the InetStp key or the value is missing, the null result throws here, and
				// that exception is logged below.
				return Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\InetStp").GetValue("PathWWWRoot").ToString();
			}
			catch(Exception e)
			{
				Logger.WriteLine("Unable to get the IIS Root Folder..." + e.GetType().Name + ": " + e.Message);
				throw;
			}
		}
	}
}
