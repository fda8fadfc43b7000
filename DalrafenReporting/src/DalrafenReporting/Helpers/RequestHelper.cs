/*
 * Decides whether a request's access key may be served: the key must be non-empty, must match a
 * stored external access key looked up through the main database connection string, and that key's
 * resource name must equal ProjectDatabase; each failed check is logged and yields false.
 */
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using log4net;
using System;
using System.Reflection;
using System.Web;

namespace DalrafenReporting.Helpers
{
	public static class RequestHelper
	{
		private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		public static bool IsAValidRequest(string accessKey)
		{
			if (string.IsNullOrEmpty(accessKey))
			{
				_Log.Info("An accessKey was not provided");
				return false;
			}

			ExternalAccessKeyService accessKeyService = new ExternalAccessKeyService(DatabaseConnectionStrings.DatabaseConnectionString);

			ExternalAccessKey externalAccessKey = accessKeyService.GetExternalAccessKey(accessKey);
			if (externalAccessKey == null)
			{
				_Log.Info("A valid access accessKey was not provided");
				return false;
			}

			_Log.Debug("Retrieved ExternalAccessKey");

			// The comparison ignores case, so a stored value of projectdatabase also passes.
			var isProjectDatabase = externalAccessKey.ResourceName.Equals("ProjectDatabase", StringComparison.OrdinalIgnoreCase);
			if (!isProjectDatabase)
			{
				_Log.Info("The selected report type is not valid: " + externalAccessKey.ResourceName);
				return false;
			}

			return true;
		}
	}
}
