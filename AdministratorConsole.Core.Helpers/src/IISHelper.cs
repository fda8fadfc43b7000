/*
 * Reads the IIS applicationHost site configuration to report whether the site hosting this
 * application has an https binding. It finds the site by name, collects the protocol of each of
 * its bindings, then checks them. Any failure is logged and reported as no SSL.
 */
using System;
using System.Collections.Generic;
using Microsoft.Web.Administration;
using System.Runtime.CompilerServices;
using System.Web.Hosting;
using AdministratorConsole.Core.Models.DB;
using log4net;
using System.Reflection;

namespace AdministratorConsole.Core.Helpers
{
	public class IISHelper
	{
		private static readonly ILog _Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Returns true if the current IIS site has an https binding
		/// </summary>
		public static bool ServerUsingSSL()
		{
			try
			{
				string siteName = HostingEnvironment.SiteName;
				ConfigurationSection sitesSection = WebConfigurationManager.GetSection(null, null, "system.applicationHost/sites");
				List<string> protocols = new List<string>();

				foreach (ConfigurationElement site in sitesSection.GetCollection())
				{
					// Site names match case-insensitively; if no site matches, protocols stays
					// empty and the method returns false.
					if (string.Equals((string)site["name"], siteName, StringComparison.OrdinalIgnoreCase))
					{
						foreach (ConfigurationElement binding in site.GetCollection("bindings"))
						{
							protocols.Add((string)binding["protocol"]);
						}
					}
				}

				foreach (string protocol in protocols)
				{
					// Trimmed and lowercased, so a binding listed as " HTTPS " still counts.
					if (protocol.Trim().ToLower() == "https")
						return true;
				}

				return false;
			}
			catch (Exception ex)
			{
				_Log.Info("ServerUsingSSL(): Error checking for SSL Certificate", ex);
				return false;
			}
		}
	}
}
