using System.Reflection;
using Telsavia.Tasks.DataAccess;
using log4net;
using Telsavia.Tasks.Debug;

namespace Telsavia.Tasks
{
	class ServerUrl
	{
		private readonly Settings _settings; // set at construction
		public string ServerBaseURL
		{
			get { return _serverBaseURL; }
		}
		/// <summary>
		/// Kept when building the address fails.
		/// </summary>
		private string _serverBaseURL = @"http://www.default-server.example/"; // this is just the default

		public ServerUrl(Settings settings)
		{
			_settings = settings;
			initializeServerInfo();
		}

		/// <summary>
		/// Was having problems with the cloud server. Added this so I could ensure that
		/// the server info can be re-calculated when the first connection is made.
		/// </summary>
		public void InitializeServerInfo()
		{
			// If the settings aren't there, something's obviously wrong.
			if (_settings == null && ProjectScanManager.DebugTest)
				throw new DebugTestingException("InitializeServerInfo(): No settings!");

			// The null check throws only in debug test mode. Otherwise a null _settings fails
			// inside the try and is logged.
			initializeServerInfo();
		}

		private void initializeServerInfo()
		{
			try
			{
				_serverBaseURL = @"http" + ((_settings.GetBool("Use SSL", false)) ? "s" : "") + "://" + _settings.Get("Server Public Name", System.Environment.MachineName) + "/";
				log.Info("Server Base URL: " + ServerBaseURL);
			}
			catch (System.Exception ex)
			{
				log.Error("Unable to properly set the BaseURL of the server", ex);
			}
		}

		/// <summary>
		/// Log4Net Logger
		/// </summary>
		static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
