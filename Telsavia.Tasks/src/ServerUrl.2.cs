using Telsavia.Tasks.DataAccess;
using Telsavia.Tasks.Debug;
using log4net;
using System;

namespace Telsavia.Tasks
{
    /// <summary>
    /// EventDriven version? How about return a copy of the object?
    /// 
    ///     No... this isn't a thread-safe object but it is initialized within a thread-safe
    ///     context. So thread-safety is not really necessary for this. Since this is global
    ///     shared - that's the only point to look out for in the future - that if any settings 
    ///     may be externally changed after this has already been read -- then don't read those 
    ///     values into a global until later?
    ///     
    ///     
    /// </summary>
    class ServerUrl
    {
        #region Member variables

        // Reference to the database backed settings - not the file based settings
        private readonly Settings _settings;
        /// <summary>
        /// This value stays in place whenever initialization fails, including when settings is
        /// null.
        /// </summary>
        string _serverBaseURL = "http://www.server.example/";
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        /// <summary>
        /// Create an instance of the object and be sure to initialize the server info.
        /// 
        /// This is to be initialized as early on for the server's lifetime as determined 
        /// necessary for the task at hand. Please see the static class more - in ServerManagement
        /// project to see an example.
        /// 
        /// </summary>
        /// <param name="settings"></param>
        public ServerUrl(Settings settings)
        {
            _settings = settings;
            // Calls the private initializer directly, so the DebugTest check in
            // InitializeServerInfo does not apply during construction.
            initializeServerInfo();
        }

        public string ServerBaseURL { get { return _serverBaseURL; } }

        /// <summary>
        /// Call from anywhere to reset and re-init 
        /// </summary>
        public void InitializeServerInfo()
        {
            // Outside debug testing a null settings falls through. The resulting exception is
            // caught in initializeServerInfo and the previous URL is kept.
            if (_settings == null)
            {
                if (ProjectScanManager.DebugTest)
                {
                    throw new DebugTestingException("InitializeServerInfo(): No settings!");
                }
            }
            initializeServerInfo();
        }

        /// <summary>
        /// Initialization settings for the object
        /// 
        /// If there are any optional values - make sure to either de-initialize when null is 
        /// provided or set it to an initial value. Otherwise it will not get the value assigned
        /// in this method.
        /// 
        /// </summary>
        private void initializeServerInfo()
        {
            // initialize server information
            try
            {
                // e.g. "http://www.server.example/"
                _serverBaseURL = "http" + (_settings.GetBool("Use SSL", false) ? "s" : "") + "://" + _settings.Get("Server Public Name", Environment.MachineName) + "/";
                log.Info("Server Base URL: " + _serverBaseURL );
            }
            catch (System.Exception ex)
            {
                log.Error("Unable to properly set the BaseURL of the server", ex);
            }
        }

    }
}
