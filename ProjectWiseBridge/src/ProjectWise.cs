/*
 * Wraps the ProjectWise API, called through the static ProjectWiseAPI class, in one object that
 * keeps a data source login alive and offers project, folder and document operations. Login
 * records a credential hash, the session handle and the start of the login period under a shared
 * lock. Relogin uses that hash to restore the login whenever the calling thread's current session
 * differs from the cached handle, and several members call it before they touch the API. The
 * browsing methods run an API select call, which returns a row count, and then read each row's
 * properties by index from that selection. Document transfers can write a supplemental XML file
 * built by CreateSupplementalXML from document, folder, project, environment and reference data.
 * Logging goes through caller-supplied delegates, and PreventLogging mutes most of it during part
 * of each login period.
 */
using System;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ProjectWiseBridge
{
    /// <summary>
    /// Wrapper class for ProjectWiseAPI.
    /// USAGE:
    /// Login to Datasource.
    /// Logout of Datasource.
    /// Get Projects list.
    /// Get folders in project. (Lazily)
    /// Get Documents in folder.
    /// Get path of project.
    /// Get project by path.
    /// has access to document.
    /// is document locked.
    /// get a metadata document.
    /// Check out document.
    /// Check in document.
    /// Create folder.
    /// Update document Environment table data.
    /// 
    /// </summary>
    public class ProjectWise : ProjectWiseWrapper, IDisposable
    {
        /// <summary>
        /// Single-string logging callback. FindDocument wraps it in the Action&lt;string&gt; form
        /// that FindDocument2 takes, and the wrapper skips the call when the callback is null.
        /// </summary>
        public delegate void LogFunction(String msg);

        private const int AALOGIN_SILENT = 0x20;

        #region vars + properties
        /// <summary>
        /// Cached data source name. The setter and a successful Login store it, and the
        /// DataSourceName getter overwrites it whenever an active data source can be read. Every
        /// Logout variant needs it to be non-empty before it does anything.
        /// </summary>
        string _dsName;		// property DataSourceName : database
        /// <summary>
        /// Cached server type. Login resets it to -1, and the DataSourceType getter refreshes it
        /// from the SERVERTYPE property of the active data source.
        /// </summary>
        int _dsType;		// property DataSourceType: server / local
        /// <summary>
        /// Credential hash from GetCredentialHash, taken at the last successful Login. Relogin
        /// passes it to aaApi_ResetLogin, and the Logout variants pass it to the handle-based
        /// logout and session-clearing calls. It stays null until a Login succeeds.
        /// </summary>
        string _dsLoginHash;
        /// <summary>
        /// Set by Login and Relogin on success and cleared by every Logout variant. Login reads its
        /// earlier value to decide whether to restart the login period.
        /// </summary>
        bool _loggedIn;         // property isLoggedIn TRUE : user is logged in;
        /// <summary>
        /// User name that was passed to the last successful Login.
        /// </summary>
        string _user;
        /// <summary>
        /// Cached session handle, where 0 means none is known yet. Login and Relogin refresh it
        /// with aaApi_GetCurrentSession, and the Logout variants set it back to 0. Relogin treats a
        /// match between this value and the thread's current session as already logged in.
        /// </summary>
        uint _session;
        /// <summary>
        /// Passed straight to aaApi_Login2 as its IMS argument by Login and LoginOld. It defaults
        /// to false, and LoginIMS does not read it.
        /// </summary>
        bool _supportsIMSLogin = false;

        /// <summary>
        /// Lock shared by Login, LoginOld and both Relogin overloads, so only one thread at a time
        /// logs in or resets a login. None of the Logout variants takes it.
        /// </summary>
        private Object _lockLogins = new Object();
        /// <summary>
        /// Start of the current login period; DateTime.MinValue means no Login has succeeded yet.
        /// It is set only when a Login succeeds while _loggedIn is false, so repeated Logins within
        /// one period keep the first timestamp.
        /// </summary>
        private DateTime _lastLoggedIn = DateTime.MinValue;
        /// <summary>
        /// A value of 0 or below turns the forced logout off, because both Login overloads check
        /// _reloginInterval &gt; 0 before they compare the elapsed time.
        /// </summary>
        private double _reloginInterval = 120; // number of minutes before forced logout AKA: relogin interval

        /// <summary>
        /// Upper bound, in minutes, of the window in which PreventLogging returns true. The lower
        /// bound of 2 minutes is written inside PreventLogging itself.
        /// </summary>
        private readonly int _preventLogging = 15; //15 min

        #endregion
        #region constructors
        /// <summary>
        /// Parameterless form. It uses an empty data source name and type -1 and performs no login.
        /// </summary>
        public ProjectWise() : this("", -1) { }
        /// <summary>
        /// Only stores the values through the property setters; no API login happens here.
        /// </summary>
        public ProjectWise(string sDataSourceName, int lDataSourceType)	// constructor
        {
            DataSourceName = sDataSourceName;
            DataSourceType = lDataSourceType;
            _loggedIn = false;
            // Goes through the SessionHandle setter, so it also calls aaApi_SetCurrentSession(0)
            // on the thread that constructs the object.
            SessionHandle = 0;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Prevent Logout Event by extending the interval that logout occurs. 
        /// </summary>
        public double ReloginInterval
        {
            // The value is in minutes. Login, LoginOld and MinutesUntilNextForcedLogin read it on
            // every call, so a change takes effect at the next call to any of them.
            get { return _reloginInterval; }
            set { _reloginInterval = value; }
        }

        public bool SupportsIMSLogin
        {
            // Forwarded as the IMS argument of aaApi_Login2 in Login and LoginOld; LoginIMS uses a
            // separate API call instead.
            get { return _supportsIMSLogin; }
            set { _supportsIMSLogin = value; }
        }

        /// <summary>
        /// CurrentActive Session Handle.
        /// </summary>
        public uint SessionHandle
        {
            get
            {
                // Fills the cache from the calling thread's current session only while the cache
                // is 0. A non-zero value cached by another thread is returned as it is.
                if (_session == 0)
                    ProjectWiseAPI.aaApi_GetCurrentSession(ref _session);
                return _session;  // get (or init) the session handle associated with the current thread.
            }
            set
            {
                // Caches the value and makes it the calling thread's current session; the
                // constructor uses this with 0.
                _session = value;
                ProjectWiseAPI.aaApi_SetCurrentSession(value);
            }
        }

        /// <summary>
        /// Sets the session for the DataSource that corresponds to the DataSource Name
        /// If the DataSource Name is not found, apiSession will change to UnknownApiSession and an error will be returned.
        /// </summary>
        public string DataSourceName
        {
            get
            {
                // Relogin runs first, so a thread whose current session differs from the cached
                // one is switched back before the active data source is queried.
                Relogin();
                IntPtr vAA_DATASOURCE;
                //Datasource return
                vAA_DATASOURCE = ProjectWiseAPI.aaApi_GetActiveDatasource();
                // With no active data source, the cached name from the setter or from the last
                // Login is returned unchanged.
                if (vAA_DATASOURCE != IntPtr.Zero)
                {
                    IntPtr bufDataSource;
                    // Selects the active data source's data buffer. It is freed straight after the
                    // name is copied out, and only when it was obtained.
                    bufDataSource = ProjectWiseAPI.aaApi_SelectDataSourceDataBufferByHandle(vAA_DATASOURCE);

                    if (bufDataSource != IntPtr.Zero)
                    {
                        // Reads row 0 of the buffer and overwrites the cache, so later calls
                        // return the server's name even if the setter stored something else.
                        _dsName = ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(bufDataSource, (int)AADMSDATASOURCE.NAME, 0);
                        ProjectWiseAPI.aaApi_DmsDataBufferFree(bufDataSource);
                    }
                }
                return _dsName;
            }
            // Only updates the cache; it does not select or switch the data source.
            set { _dsName = value; }
        }  // property DataSourceName : database

        /// <summary>
        /// Sets the session for the DataSource that corresponds to the DataSource Type (regular, savedCredential, web or webSC)
        /// If the DataSource Name is not found, apiSession will change to UnknownApiSession and an error will be returned.
        /// </summary>
        public int DataSourceType
        {
            // Same steps as the DataSourceName getter: relogin, read SERVERTYPE from the active
            // data source's buffer, then free the buffer. When no data source is active, the
            // cached value is returned instead.
            get
            {
                Relogin();//if there was no login, there is no active datasource
                IntPtr vAA_DATASOURCE;
                //Datasource return
                vAA_DATASOURCE = ProjectWiseAPI.aaApi_GetActiveDatasource();
                if (vAA_DATASOURCE != IntPtr.Zero)
                {
                    IntPtr bufDataSource;
                    bufDataSource = ProjectWiseAPI.aaApi_SelectDataSourceDataBufferByHandle(vAA_DATASOURCE);
                    if (bufDataSource != IntPtr.Zero)
                    {
                        // Login sets the cache to -1, so a caller sees -1 after a Login until the
                        // active data source can be read here.
                        _dsType = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(bufDataSource, (int)AADMSDATASOURCE.SERVERTYPE, 0);
                        ProjectWiseAPI.aaApi_DmsDataBufferFree(bufDataSource);
                    }
                }
                return _dsType;
            }
            // Only stores the value; no API call is made.
            set { _dsType = value; }
        }	// property DataSourceType: server / local

        public string LastErrorMessage
        {
            get
            {
                string errMsg = "";
                // Prefers the API's detailed error text and falls back to the short message when
                // the detail is null or empty. The detail is fetched twice, once for the test and
                // once for the result.
                if (!String.IsNullOrEmpty(ProjectWiseAPI.aaApi_GetLastErrorDetail()))
                    errMsg = ProjectWiseAPI.aaApi_GetLastErrorDetail();
                else
                    errMsg = ProjectWiseAPI.aaApi_GetLastErrorMessage();
                return errMsg;
            }
        }
        /// <summary>
        /// Reads the API's last error id at call time, so read it straight after the call you are
        /// interested in.
        /// </summary>
        public int LastErrorId { get { return ProjectWiseAPI.aaApi_GetLastErrorId(); } }

        /// <summary>
        /// Either the Relogin interval or the interval to a forced login if a relogin fails.
        /// </summary>
        public int MinutesUntilNextForcedLogin
        {
            get
            {
                // Minutes elapsed since the login period began. Before any Login, _lastLoggedIn is
                // DateTime.MinValue, so the difference is very large and the getter returns 0.
                double tspanMin = (DateTime.Now - _lastLoggedIn).TotalMinutes;
                if (tspanMin < _reloginInterval)
                {
                    // Convert.ToInt32 rounds to the nearest whole minute, with ties to even. With
                    // an interval of 120 minutes and 45.6 minutes elapsed, 74.4 gives 74.
                    return Convert.ToInt32(_reloginInterval - tspanMin);
                }
                // Reached once the interval has run out. If the interval is above 0, the next
                // Login then forces a logout first.
                return 0;
            }
        }
        private bool LastLoggedInTimeWasInitialized
        {
            get
            {
                // True once any Login has succeeded. Login uses it to skip the forced-logout check
                // before the first login.
                return (_lastLoggedIn > DateTime.MinValue);
            }
        }
        /// <summary>
        /// Start of the current login period, or DateTime.MinValue before the first successful
        /// Login.
        /// </summary>
        public DateTime LastTimeLoggedIn { get { return _lastLoggedIn; } }

        /// <summary>
        /// Plain flag with a public setter. Setting it changes whether the Logout variants try to
        /// log out, without making any API call.
        /// </summary>
        public bool IsLoggedIn
        {
            get { return _loggedIn; }
            set { _loggedIn = value; }  // property isLoggedIn TRUE : user is logged in;
        }
        /// <summary>
        /// Fixed sentinel that returns the same constant on every read. UndefinedString below is
        /// its string counterpart and returns null.
        /// </summary>
        internal static int UndefinedNumeric
        {
            get { return -19561103; }
        }
        internal static string UndefinedString
        {
            get { return null; }
        }
        #endregion

        public bool IsAdmin
        {
            get
            {
                // Relogin runs first so the admin check is made under the stored login on the
                // calling thread.
                Relogin();
                return ProjectWiseAPI.aaApi_IsCurrentUserAdmin();
            }
        }
        #region login/logout
        /// <summary>
        /// This API will log into a connection dataceource using PWDataSourceType, dsName, user, pass
        /// * if dslogin hashed credential was previouysly set for dsName it sets corresponding sessions and returns fast.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="pass"></param>
        /// <param name="dsName"></param>
        /// <returns></returns>
        public bool Login(string user, string pass, string dsName)
        {
            // Delegates to the four-argument Login with a no-op logger, so failures are silent and
            // only the bool result reports them.
            return Login(user, pass, dsName, (s, b) => { });
        }

        /// <summary>
        /// This API will log into a connection dataceource using the connection client IMS login for dsName.
        /// </summary>
        /// <param name="dsName"></param>
        /// <param name="logF"></param>
        /// <returns></returns>
        public bool LoginIMS(string dsName, Action<string, bool> logF)
        {
            // Passes logF on to aaApi_LoginWithConnectionClient as well. Unlike Login, this path
            // leaves _loggedIn, _dsLoginHash, _session and _lastLoggedIn unchanged, so Relogin and
            // the Logout variants act on whatever the last Login stored.
            try
            {
                if (logF != null)
                    logF("ProjectwiseBridge: Connection client IMS login (initial try)", false);
                bool status = ProjectWiseAPI.aaApi_LoginWithConnectionClient(dsName, logF);
                // A failed IMS login only logs hints. The last hint announces a user name and
                // password attempt, which the caller must make itself, for example through Login.
                if (!status)
                {
                    if (logF != null)
                        logF("NOTE: IMS Login failed:", false);
                    if (logF != null)
                        logF("\t- Verify that the Datasource '" + dsName + "' specified is valid.", false);
                    if (logF != null)
                        logF("\t- Verify that the ProjectWise CONNECTION Client is installed. ", false);
                    if (logF != null)
                        logF("\t- Verify the IMS user with permissions to this datasource is logged into " + System.Environment.MachineName, false);
                    if (logF != null)
                        logF("\tTrying backup login of username and password", false);
                }
                return status;
            }
            catch (Exception e)
            {
                // Any exception is logged with the second argument true, the flag this class uses
                // for errors in its log calls, and ends in a false result.
                if (logF != null)
                    logF(String.Format("ProjectwiseBridge: Error thrown from IMS Login: {0}", e), true);
            }
            return false; // fail
        }

        /// <summary>
        /// This API will login to a Data Source using a local account known to the ProjectWise Database (user/pass)
        /// </summary>
        /// <param name="user"></param>
        /// <param name="pass"></param>
        /// <param name="dsName"></param>
        /// <param name="log"></param>
        /// <returns></returns>
        public bool LoginOld(string user, string pass, string dsName, Action<string, bool> log)
        {
            // Follows the same steps as the four-argument Login, with two differences: it waits on
            // _lockLogins with a plain lock and no time limit, and it logs a success message.
            bool success = false; // fail(no login);
            try
            {
                lock (_lockLogins)
                {
                    // it's begin logged in. and way more time has passed than our relogin time allotted. 
                    if (_lastLoggedIn > DateTime.MinValue && _reloginInterval > 0)
                    {
                        // Forces a logout once the period reaches the interval. With an interval
                        // of 120 minutes and a login 130 minutes ago, 130 >= 120, so it logs out
                        // first and the login below starts a new period.
                        if ((DateTime.Now - _lastLoggedIn).TotalMinutes >= _reloginInterval)
                        {
                            if (!PreventLogging())
                                if (log != null)
                                    log(String.Format("ProjectwiseBridge: ProjectWise has been logged in for {0} minutes. Forcing a relogin because greater than relogin interval ({1}).", (DateTime.Now - _lastLoggedIn).TotalMinutes, _reloginInterval), false);
                            // Logout(log) clears _loggedIn, which lets the successful login below
                            // reset _lastLoggedIn.
                            Logout(log);
                        }
                    }
                    // The empty fifth argument matches the GetCredentialHash call below. No logger
                    // is passed while PreventLogging is true.
                    success = ProjectWiseAPI.aaApi_Login2(ProjectWiseAPI.DataSourceType.Unknown,
                                                dsName, user, pass, "",true, _supportsIMSLogin,
                                                PreventLogging()?null:log);

                    if (success)
                    {
                        if (!PreventLogging() && log != null) log("ProjectwiseBridge: Login success", false);
                        // Only a login made while logged out starts a new period. A repeated Login
                        // keeps the earlier start time, so the forced logout still fires on
                        // schedule.
                        if (!_loggedIn) _lastLoggedIn = DateTime.Now;
                        _loggedIn = true;
                        _user = user;
                        _dsName = dsName;
                        _dsType = -1;
                        _dsLoginHash = ProjectWiseAPI.GetCredentialHash(ProjectWiseAPI.DataSourceType.Unknown,
                                                                          dsName, user, pass, "");
                        ProjectWiseAPI.aaApi_GetCurrentSession(ref _session);
                        success = true;
                    }
                    else
                    {
                        //The application encountered an error while logging in to ProjectWise
                        int errid = ProjectWiseAPI.aaApi_GetLastErrorId();
                        string errmsg = ProjectWiseAPI.aaApi_GetLastErrorMessage();
                        string errdetail = ProjectWiseAPI.aaApi_GetLastErrorDetail();
                        if (log != null) log(String.Format("ProjectwiseBridge: ProjectWise Login Error : {0} - ({1} - {2})", errmsg, errid, errdetail), true);
                    }

                }
            }
            catch (Exception e)
            {
                if (log != null) log("ProjectwiseBridge: Error thrown from LOGIN: " + e.ToString(), true);
            }
            return success;
        }

        /// <summary>
        /// This API will login to a Data Source using a local account known to the ProjectWise Database (user/pass)
        /// </summary>
        /// <param name="user"></param>
        /// <param name="pass"></param>
        /// <param name="dsName"></param>
        /// <param name="log"></param>
        /// <returns></returns>
        public bool Login(string user, string pass, string dsName, Action<string, bool> log)
        {
            bool success = false; // fail(no login);
            bool wasLocked = false;

            try
            {
                // Waits up to 600000 ms, which is 10 minutes, for the lock. wasLocked records
                // whether the lock was taken, so the finally block releases only a lock that this
                // call holds.
                Monitor.TryEnter(_lockLogins, 600000, ref wasLocked);
                if (!wasLocked)
                {
                    // A lock timeout leaves success false, and no login is attempted.
                    if (log != null) log(String.Format("ProjectwiseBridge: Unable to login because it is used by another thread besides ours: {0}", System.Threading.Thread.CurrentThread.ManagedThreadId), true);
                }
                else
                {
                    // The forced logout is skipped before the first successful login and whenever
                    // the interval is 0 or less.
                    if (LastLoggedInTimeWasInitialized && _reloginInterval > 0)
                    {
                        // Elapsed time is measured from the start of the period. With the default
                        // interval of 120 minutes, a Login at minute 119 keeps the session, while
                        // one at minute 120 logs out and logs in again.
                        if ((DateTime.Now - _lastLoggedIn).TotalMinutes >= _reloginInterval)
                        {
                            if (!PreventLogging() && log != null)
                                log(String.Format("ProjectwiseBridge: ProjectWise has been logged in for {0} minutes. Forcing a relogin because greater than relogin interval ({1}).", (DateTime.Now - _lastLoggedIn).TotalMinutes, _reloginInterval), false);
                            Logout(log);
                        }
                    }
                    // Logs in with an unknown data source type. While PreventLogging is true, null
                    // is passed instead of the logger, so the API gets nothing to log with.
                    success = ProjectWiseAPI.aaApi_Login2(ProjectWiseAPI.DataSourceType.Unknown,
                                                dsName, user, pass, "", true, _supportsIMSLogin,
                                                PreventLogging() ? null : log);

                    if (success)
                    {
                        // _loggedIn is still false before the first login and after a forced
                        // logout, so only in those cases is the period restarted.
                        if (!_loggedIn) _lastLoggedIn = DateTime.Now;
                        _loggedIn = true;
                        _user = user;
                        _dsName = dsName;
                        // Setting -1 makes the DataSourceType getter fall back to -1 until it can
                        // read the active data source.
                        _dsType = -1;
                        // Hash of the same arguments given to aaApi_Login2. Relogin and the Logout
                        // variants depend on it, so it must be computed from exactly those values.
                        _dsLoginHash = ProjectWiseAPI.GetCredentialHash(ProjectWiseAPI.DataSourceType.Unknown,
                                                                          dsName, user, pass, "");
                        // Caches this thread's session so Relogin can later tell whether a
                        // different session is current on its thread.
                        ProjectWiseAPI.aaApi_GetCurrentSession(ref _session);
                        success = true;
                    }
                    else
                    {
                        //The application encountered an error while logging in to ProjectWise
                        int errid = ProjectWiseAPI.aaApi_GetLastErrorId();
                        string errmsg = ProjectWiseAPI.aaApi_GetLastErrorMessage();
                        string errdetail = ProjectWiseAPI.aaApi_GetLastErrorDetail();
                        if (log != null) log(String.Format("ProjectWise Login Error : {0} - ({1} - {2})", errmsg, errid, errdetail), true);
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions never leave this method; each becomes a logged error and a false
                // result.
                if (log != null) log("ProjectwiseBridge: Error thrown from LOGIN: " + e.ToString(), true); //log verbose not exception
            }
            finally
            {
                // Releases only when TryEnter succeeded; Monitor.Exit on a lock the thread does
                // not own would throw SynchronizationLockException.
                if (wasLocked)
                    Monitor.Exit(_lockLogins);
            }

            return success;
        }

        /// <summary>
        /// Basic, lazy logout. Forget it without using a timeout.
        /// </summary>
        /// <returns></returns>
        public bool LogoutByHandle()
        {
            // Being logged out already counts as success. An instance that is logged in but has an
            // empty _dsName is left alone and returns false.
            bool bSuccess = !_loggedIn;
            if (_loggedIn && !String.IsNullOrEmpty(_dsName))
            {
                // Session state for the hash is cleared before the logout call, using a no-op
                // logger.
                if (!string.IsNullOrEmpty(_dsLoginHash))
                {
                    ProjectWiseAPI.ClearSession2(_dsLoginHash, (m, b) => { });
                }
                // The flags are reset whatever the result, so a failed logout still leaves the
                // instance marked as logged out.
                bSuccess = ProjectWiseAPI.aaApi_LogoutByHandle2(_dsLoginHash);
                _loggedIn = false;
                _session = 0;
            }
            return bSuccess;
        }

        /// <summary>
        /// Blocking logout by name and more
        /// </summary>
        /// <returns></returns>
        public bool Logout()
        {
            // Same result rule as LogoutByHandle: true when already logged out, and false when
            // logged in but _dsName is empty.
            bool bSuccess = !_loggedIn;
            if (_loggedIn && !String.IsNullOrEmpty(_dsName))
            {
                if (!string.IsNullOrEmpty(_dsLoginHash))
                {
                    // Tries the handle-based logout first. The name-based aaApi_Logout below runs
                    // only when there is no hash or the handle call fails.
                    bSuccess = ProjectWiseAPI.aaApi_LogoutByHandle2(_dsLoginHash);
                }
                if (!bSuccess)
                {
                    bSuccess = ProjectWiseAPI.aaApi_Logout(_dsName);
                }

                // Here the session is cleared after the logout and with ClearSession, whereas
                // LogoutByHandle clears it before the logout with ClearSession2.
                if (!string.IsNullOrEmpty(_dsLoginHash))
                {
                    ProjectWiseAPI.ClearSession(_dsLoginHash);
                }

                // The instance is marked logged out even when both logout calls fail.
                _loggedIn = false;
                _session = 0;
            }
            return bSuccess;
        }
        /// <summary>
        /// Blocking logout by name and more
        /// </summary>
        /// <returns></returns>
        public bool Logout(Action<string,bool> log)
        {
            // Blocks the caller for at most about 3.5 seconds plus however long ClearSession2
            // takes, because the API logout itself runs on a pool task.
            bool success = !_loggedIn;
            if (!PreventLogging() && log != null)
                log("ProjectwiseBridge: Logout",false);
            if (_loggedIn && !String.IsNullOrEmpty(_dsName))
            {
                // The task tries the handle logout and then the name logout, writing into the
                // captured success variable.
                Task logoutTask = Task.Factory.StartNew(() => 
                {
                    if (!string.IsNullOrEmpty(_dsLoginHash))
                    {
                        if (!PreventLogging() && log != null)
                            log(String.Format("Calling logout api with handle in separate thread ({0})", System.Threading.Thread.CurrentThread.ManagedThreadId), false);
                        success = ProjectWiseAPI.aaApi_LogoutByHandle2(_dsLoginHash);
                    }
                    // In this branch success starts as false, because _loggedIn is true. With no
                    // hash, or when the handle call fails, the name-based call therefore runs.
                    if (!success)
                    {
                        if (!PreventLogging() && log != null)
                            log(String.Format("Calling logout api in separate thread ({0})", System.Threading.Thread.CurrentThread.ManagedThreadId), false);
                            success = ProjectWiseAPI.aaApi_Logout(_dsName);
                    }
                    if (!PreventLogging() && log != null)
                        log(String.Format("ProjectWiseBridge: Logout Uninitialize ({0})", System.Threading.Thread.CurrentThread.ManagedThreadId),false);
                    return;
                });

                // The 3500 ms limit on waiting for the logout task. The wait starts only after
                // ClearSession2 has returned.
                TimeSpan t = TimeSpan.FromMilliseconds(3500);
                if (!string.IsNullOrEmpty(_dsLoginHash))
                {
                    // Runs on the calling thread while the task works. Its messages go to log
                    // without the PreventLogging check.
                    ProjectWiseAPI.ClearSession2(_dsLoginHash, (m, b) => { if (log != null) log(m, false); }); //timeout is built in
                }
                // On timeout the task keeps running in the background. Only a message is logged,
                // and the flags below are still reset.
                if (!logoutTask.Wait(t))
                {
                    if (!PreventLogging() && log != null)
                        log("ProjectiWiseBridge: Timeout in logout.", false);
                }
                // Cleared unconditionally, so later calls treat the instance as logged out and see
                // no cached session.
                _loggedIn = false;
                _session = 0;
            }
            // Reports the value of success as it stands at this point.
            if (!PreventLogging() && log != null)
                log("Logout completed with "+(success?"success":"failure"),false);
            return success;
        }

        /// <summary>
        /// Used before API calls. It returns true at once when the calling thread's current session
        /// already equals the cached handle, and otherwise resets the stored login under the login
        /// lock.
        /// </summary>
        internal bool Relogin()
        {
            bool success = false;
            uint threadHandle = 0;
            ProjectWiseAPI.aaApi_GetCurrentSession(ref threadHandle);
            // Example: after a Logout sets _session to 0, a thread whose current session is also 0
            // gets true here without any reset.
            if (threadHandle == _session)
                return true;
            bool wasLocked = false;

            try
            {
                // Uses the same 10-minute lock wait as Login; on timeout, success stays false.
                Monitor.TryEnter(_lockLogins, 600000, ref wasLocked);
                if (wasLocked)
                {
                    //found it, lets relogin.
                    success = ProjectWiseAPI.aaApi_ResetLogin(_dsLoginHash);
                    // A successful reset restores the login identified by the hash from the last
                    // successful Login and marks the instance logged in again.
                    if (success)
                    {
                        _loggedIn = true;
                        // Caches the thread's session again so the next Relogin on this thread
                        // returns early.
                        ProjectWiseAPI.aaApi_GetCurrentSession(ref _session);
                    }
                }
            }
            catch
            {
                // Any exception is swallowed and reported only as a false result.
                success = false;
            }
            finally
            {
                if (wasLocked)
                    Monitor.Exit(_lockLogins);
            }

            return success;
        }

        /// <summary>
        /// Logging form of Relogin. It has the same early return, lock wait and reset, and it also
        /// logs whether the lock was taken and released.
        /// </summary>
        public bool Relogin(Action<string, bool> log)
        {
            bool success = false;
            uint threadHandle = 0;

            ProjectWiseAPI.aaApi_GetCurrentSession(ref threadHandle);
            if (threadHandle == _session)
            {
                if (!PreventLogging() && log != null) log("ProjectWiseBridge: Current session is the same as the active session. No relogin needed. Returning", false);
                return true;
            }
            bool wasLocked = false;

            try
            {
                Monitor.TryEnter(_lockLogins, 600000, ref wasLocked);
                if (wasLocked)
                {
                    // The API receives a null logger while PreventLogging is true, so the reset
                    // runs silently then.
                    Action<string, bool> logF = null;
                    if (log != null && !PreventLogging())
                        logF = log;
                    //found it, lets relogin.
                    success = ProjectWiseAPI.aaApi_ResetLogin(_dsLoginHash, logF);
                    if (success)
                    {
                        if (!PreventLogging() && log != null) log("ProjectWiseBridge: Relogin success", false);
                        _loggedIn = true;
                        ProjectWiseAPI.aaApi_GetCurrentSession(ref _session);
                    }
                    else
                    {
                        // A failed reset is logged even while PreventLogging is true.
                        if (log != null) log("ProjectWiseBridge: Relogin failure", false);
                    }

                }
            }
            catch (Exception ex)
            {
                if (log != null) log("ProjectWiseBridge: Relogin execution failure: " + ex.Message, false);
                success = false;
            }
            finally
            {
                if (wasLocked)
                {
                    if (!PreventLogging() && log != null)
                        log("ProjectWiseBridge: Free acquired monitor", false);
                    Monitor.Exit(_lockLogins); 
                }
                else
                {
                    // Reached when the 10-minute wait ran out. This is logged regardless of
                    // PreventLogging; an early return never gets here because it happens before
                    // the try block.
                    if (log != null)
                        log("ProjectWiseBridge: NEVER acquired monitor", false);
                }
            }
            return success;
        }

        #endregion

        #region projects/folders/document handling
        public string GetCurrentUserName()
        {
            // Relogin runs first. The current user is then selected by id, and SYSNAME is read
            // from row 0 of that selection.
            Relogin();
            ProjectWiseAPI.aaApi_SelectUser(ProjectWiseAPI.aaApi_GetCurrentUserId());
            return ProjectWiseAPI.aaApi_GetUserStringProperty((int)AADMSUSER.SYSNAME, 0);
        }

        public int GetCurrentUserId()
        {
            Relogin();
            return ProjectWiseAPI.aaApi_GetCurrentUserId();
        }
        /// <summary>
        /// Method for fetching the username by ID.
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public string GetUserName(int userId)
        {
            // Returns the name only when exactly one user is selected; otherwise, including for an
            // unknown id, it returns an empty string. There is no Relogin here, so the caller's
            // session must already be current.
            if (1 == ProjectWiseAPI.aaApi_SelectUser(userId))
                return ProjectWiseAPI.aaApi_GetUserStringProperty((int)AADMSUSER.SYSNAME, 0);
            return "";
        }

        /// <summary>
        /// Method for fetching a list of top level projects.
        /// </summary>
        /// <returns></returns>
        public List<ProjectWiseProject> GetProjects()
        {
            List<ProjectWiseProject> results = new List<ProjectWiseProject>();
            
            // Selects the rich projects. The return value is the row count that the loop uses to
            // read each row by index, and a count of 0 or below leaves the list empty.
            int prjFilters = ProjectWiseAPI.aaApi_SelectProjectsByType((int)ProjectWiseAPI.ProjectType.Rich);
            for (int i = 0; i < prjFilters; i++)
            {
                // The project id comes from row i of the selection.
                ProjectWiseProject prj = new ProjectWiseProject(this, ProjectWiseAPI.aaApi_GetProjectId(i));
                StringBuilder projectPath = new StringBuilder(1024);
                // Builds the full path with backslash separators in a buffer of 1024 characters.
                ProjectWiseAPI.aaApi_GetProjectNamePath2(prj.ProjectID, false, '\\', projectPath, 1024);
                // Every entry is marked RICH because the selection asked only for rich projects.
                prj.Type = AADMS_PROJECT_TYPE.RICH;
                // The name is read from row i of the current selection, not from prj.
                prj.Name = ProjectWiseAPI.aaApi_GetProjectStringProperty((int)AADMSPROJ.NAME, i);
                prj.FullPath = projectPath.ToString();
                results.Add(prj);
            }
            return results;
        }

        /// <summary>
        /// Method for fetching a list of top level projects.
        /// </summary>
        /// <returns></returns>
        public List<ProjectWiseProject> GetProjectsLogging(Action<string> logF)
        {
            List<ProjectWiseProject> results = new List<ProjectWiseProject>();

            int prjFilters = ProjectWiseAPI.aaApi_SelectProjectsByType((int)ProjectWiseAPI.ProjectType.Rich);
            // logF is called without a null check here and below, so it must not be null. Reading
            // DataSourceName here also triggers Relogin.
            logF(String.Format("Found {0} projects in {1}",prjFilters,DataSourceName));
            for (int i = 0; i < prjFilters; i++)
            {
                // Each row is handled on its own, so a project that fails is logged and skipped
                // while the rest are still returned.
                try
                {
                    ProjectWiseProject prj = new ProjectWiseProject(this, ProjectWiseAPI.aaApi_GetProjectId(i));
                    StringBuilder projectPath = new StringBuilder(1024);
                    ProjectWiseAPI.aaApi_GetProjectNamePath2(prj.ProjectID, false, '\\', projectPath, 1024);
                    prj.Type = AADMS_PROJECT_TYPE.RICH;
                    prj.Name = ProjectWiseAPI.aaApi_GetProjectStringProperty((int)AADMSPROJ.NAME, i);
                    prj.FullPath = projectPath.ToString();
                    results.Add(prj);
                    // Above 20 projects, only a sample is logged: rows 0 to 9 and the single row
                    // where i equals the count minus 3. With 25 projects, that is rows 0 to 9 and
                    // row 22.
                    if (prjFilters > 20)
                    {
                        if (i < 10)
                            logF(String.Format("Subset: Created {0} - {1} project", i, prj.Name));
                        if (i > (prjFilters - 4) && i < (prjFilters - 2))
                            logF(String.Format("Subset(final): Created {0} - {1} project", i, prj.Name));
                    }
                    else
                    {
                        // With 20 or fewer projects, every project is logged.
                        logF(String.Format("Created {0} - {1} project", i, prj.Name));
                    }
                }
                catch (Exception ex)
                {
                    // Adds the API's last error text and id next to the exception's type and
                    // message.
                    logF(String.Format("Error creating project: {0} - {1}. {2}({3})", ex.GetType(), ex.Message, LastErrorMessage, LastErrorId));
                }
            }
            return results;
        }

        /// <summary>
        /// Method for fetching a list of subfolders of a particular parent.
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        public List<ProjectWiseProject> GetFolders(ProjectWiseProject parent)
        {
            List<ProjectWiseProject> results = new List<ProjectWiseProject>();
            int i;
            int result = 0;
            // Selects the direct children of parent. Each row becomes a folder linked to parent
            // through the three-argument constructor.
            result = ProjectWiseAPI.aaApi_SelectChildProjects(parent.ProjectID);
            for (i = 0; i < result; i++)
            {
                int pid = ProjectWiseAPI.aaApi_GetProjectId(i);
                ProjectWiseProject folder = new ProjectWiseProject(this, parent, pid);
                StringBuilder projectPath = new StringBuilder(1024);
                ProjectWiseAPI.aaApi_GetProjectNamePath2(pid, false, '\\', projectPath, 1024);
                // The type is read from each row rather than assumed RICH as in GetProjects, so
                // every child keeps its own project type.
                folder.Type = (AADMS_PROJECT_TYPE)ProjectWiseAPI.aaApi_GetProjectNumericProperty((int)AADMSPROJ.TYPE, i);
                folder.Name = ProjectWiseAPI.aaApi_GetProjectStringProperty((int)AADMSPROJ.NAME, i);
                folder.FullPath = projectPath.ToString();
                results.Add(folder);
            }
            return results;
        }

        /// <summary>
        /// Same listing as GetFolders, but each entry is built with the one-argument constructor
        /// and ProjectID is set afterwards, so no parent link is stored.
        /// </summary>
        public List<ProjectWiseProject> GetFoldersLazy(ProjectWiseProject parent)
        {
            List<ProjectWiseProject> results = new List<ProjectWiseProject>();
            int i;
            int result = 0;
            result = ProjectWiseAPI.aaApi_SelectChildProjects(parent.ProjectID);
            for (i = 0; i < result; i++)
            {
                int pid = ProjectWiseAPI.aaApi_GetProjectId(i);
                //We don't bother populating subfolders count because it is just a performance hit
                ProjectWiseProject folder = new ProjectWiseProject(this);
                StringBuilder projectPath = new StringBuilder(1024);
                ProjectWiseAPI.aaApi_GetProjectNamePath2(pid, false, '\\', projectPath, 1024);
                folder.Type = (AADMS_PROJECT_TYPE)ProjectWiseAPI.aaApi_GetProjectNumericProperty((int)AADMSPROJ.TYPE, i);
                folder.Name = ProjectWiseAPI.aaApi_GetProjectStringProperty((int)AADMSPROJ.NAME, i);
                folder.FullPath = projectPath.ToString();
                // ProjectID is assigned last, after the properties have been read from row i.
                folder.ProjectID = pid;
                results.Add(folder);
            }
            return results;
        }

        /// <summary>
        /// Method for fetching a list of documnets within a folder.
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        public List<ProjectWiseDocument> GetDocuments(ProjectWiseProject parent)
        {
            List<ProjectWiseDocument> results = new List<ProjectWiseDocument>();
            int i;
            int result = 0;
            // Selects the folder's documents. The row count drives the loop, and each row supplies
            // the document id and FILENAME.
            result = ProjectWiseAPI.aaApi_SelectDocumentsByProjectId(parent.ProjectID);
            for (i = 0; i < result; i++)
            {
                int did = ProjectWiseAPI.aaApi_GetDocumentId(i);
                ProjectWiseDocument document = new ProjectWiseDocument(this, parent.ProjectID, did);
                document.Name = ProjectWiseAPI.aaApi_GetDocumentStringProperty((int)AADMSDOC.FILENAME, i);
                // ProjectPath is copied from parent.FullPath rather than queried for each
                // document.
                document.ProjectPath = parent.FullPath;
                results.Add(document);
            }
            return results;
        }

        /// <summary>
        /// Method for fetching the project by Guid.
        /// </summary>
        /// <returns></returns>
        public ProjectWiseProject GetFolderByGuid(string guid)
        {
            // Relogin runs first. new Guid throws FormatException on a malformed string, and this
            // overload lets that exception propagate.
            Relogin();
            ProjectWiseProject project = null;
            int prjId = -1;
            Guid prjGuid = new Guid(guid);
            // Looks up a single GUID. The id starts at -1, and the check below treats -1 as not
            // found.
            if (ProjectWiseAPI.aaApi_GetProjectIdsByGUIDs(1, ref prjGuid, ref prjId))
            {
                StringBuilder projectPath = new StringBuilder(1024);
                int isSelected = 0;
                if (prjId != -1)
                {
                    // SelectProject returns the selection count; the properties are read from row
                    // 0 of that selection.
                    isSelected = ProjectWiseAPI.aaApi_SelectProject(prjId);
                    // Builds the project. Type and Name are read from row 0 of the selection, and
                    // FullPath comes from the name-path call.
                    project = new ProjectWiseProject(this, prjId);
                    ProjectWiseAPI.aaApi_GetProjectNamePath2(prjId, false, '\\', projectPath, 1024);
                    project.Type = (AADMS_PROJECT_TYPE)ProjectWiseAPI.aaApi_GetProjectNumericProperty((int)AADMSPROJ.TYPE, 0);
                    project.Name = ProjectWiseAPI.aaApi_GetProjectStringProperty((int)AADMSPROJ.NAME, 0);
                    project.FullPath = projectPath.ToString();
                }
            }
            // Returns null when the lookup call fails or leaves the id at -1.
            return project;

        }

        /// <summary>
        /// Same lookup as the overload above, but without Relogin. Exceptions, including a
        /// malformed GUID, are logged and give null.
        /// </summary>
        public ProjectWiseProject GetFolderByGuid(string guid, Action<string, bool> log)
        {
            ProjectWiseProject project = null;
            try
            {
                if (log != null)
                    log("Find folder by guid", false);
                int prjId = -1;
                Guid prjGuid = new Guid(guid);
                if (ProjectWiseAPI.aaApi_GetProjectIdsByGUIDs(1, ref prjGuid, ref prjId))
                {
                    StringBuilder projectPath = new StringBuilder(1024);
                    int isSelected = 0;
                    if (prjId != -1)
                    {
                        isSelected = ProjectWiseAPI.aaApi_SelectProject(prjId);
                        project = new ProjectWiseProject(this, prjId);
                        ProjectWiseAPI.aaApi_GetProjectNamePath2(prjId, false, '\\', projectPath, 1024);
                        project.Type = (AADMS_PROJECT_TYPE)ProjectWiseAPI.aaApi_GetProjectNumericProperty((int)AADMSPROJ.TYPE, 0);
                        project.Name = ProjectWiseAPI.aaApi_GetProjectStringProperty((int)AADMSPROJ.NAME, 0);
                        project.FullPath = projectPath.ToString();
                    }
                    else
                    {
                        // Only the -1 case is logged. When the lookup call itself fails, null is
                        // returned with no message.
                        if (log != null)
                            log("Unable to find folder: " + guid, true);
                    }
                }
            }
            catch (Exception e)
            {
                // Logged with the error flag set to false, unlike the not-found message above.
                if (log != null)
                    log("Unable to find folder: " + guid + ". Unexpected error: " + e.ToString() + ". ", false);
            }

            return project;
        }
        /// <summary>
        /// Method for fetching the project by path.
        /// </summary>
        /// <returns></returns>
        public ProjectWiseProject GetFolderByPath(string path, Action<string, bool> log)
        {
            ProjectWiseProject project = null;
            try
            {
                if (log != null)
                    log("Find folder by path", false);

                // First stage: a direct lookup with the path exactly as given.
                int prjId = ProjectWiseAPI.aaApi_GetProjectIdByNamePath(path);
                if (prjId == -1) //try one more time after a relogin.
                {
                    if (log != null)
                        log("Unable to find folder, relogin.", false);
                    // Relogin(log) restores this thread's session. The retry then drops trailing
                    // separators, so A\B\ becomes A\B.
                    Relogin(log);
                    path = path.TrimEnd(new char[] { '/', '\\' });
                    prjId = ProjectWiseAPI.aaApi_GetProjectIdByNamePath(path);
                }

                // Splits on both separators and removes empty parts. An empty or separator-only
                // path returns null here.
                string[] filters = path.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
                if (filters.Length == 0)
                    return project;
                // parents holds every segment except the last. For A\B\C it is [A, B], and C is
                // the final lookup target.
                string[] parents = filters.Take(filters.Length - 1).ToArray();
                if (prjId == -1)
                {
                    if (log != null)
                        log("Unable to find folder, iterating to remove pre-pathed items that block lookup.", false);
                    string newpath = path;
                    foreach (string pNm in parents)
                    {
                        //need to remove a namespace that the lookup fails on (there is a corporate ProjectWise INTERNAL ONLY set of projects
                        newpath = newpath.Remove(0, pNm.Length + 1).Trim(new char[] { '\\' });
                        prjId = ProjectWiseAPI.aaApi_GetProjectIdByNamePath(newpath);
                        if (prjId != -1)
                            break;
                    }
                }
                StringBuilder projectPath = new StringBuilder(1024);
                int isSelected = 0;
                if (prjId != -1)
                {
                    // Selects the found project so Type and Name can be read from row 0.
                    isSelected = ProjectWiseAPI.aaApi_SelectProject(prjId);
                    project = new ProjectWiseProject(this, prjId);
                    ProjectWiseAPI.aaApi_GetProjectNamePath2(prjId, false, '\\', projectPath, 1024);
                    project.Type = (AADMS_PROJECT_TYPE)ProjectWiseAPI.aaApi_GetProjectNumericProperty((int)AADMSPROJ.TYPE, 0);
                    project.Name = ProjectWiseAPI.aaApi_GetProjectStringProperty((int)AADMSPROJ.NAME, 0);
                    project.FullPath = projectPath.ToString();
                }
                else
                {
                    //try last one
                    if (log != null)
                        log("Unable to find folder, Using lookup by name/description.", false);
                    // Final fallback: search by the last segment alone, then accept the first
                    // candidate whose parents match the earlier segments according to
                    // CheckParentMatching.
                    string findMe = filters.Last();
                    // The last segment goes in the second argument here and in the third argument
                    // below; the log text above calls these two lookups name and description.
                    int projCount = ProjectWiseAPI.aaApi_SelectProjectsByProp(null, findMe, null, null);
                    for (int i = 0; i < projCount; i++)
                    {
                        ProjectWiseProject potPrj = new ProjectWiseProject(this, ProjectWiseAPI.aaApi_GetProjectId(i));
                        if (potPrj.CheckParentMatching(parents))
                        {
                            // A match is returned at once, with only what the constructor sets;
                            // Type, Name and FullPath are not filled in on this path.
                            return potPrj;
                        }
                    }
                    projCount = ProjectWiseAPI.aaApi_SelectProjectsByProp(null, null, findMe, null);
                    for (int i = 0; i < projCount; i++)
                    {
                        ProjectWiseProject potPrj = new ProjectWiseProject(this, ProjectWiseAPI.aaApi_GetProjectId(i));
                        if (potPrj.CheckParentMatching(parents))
                        {
                            return potPrj;
                        }
                    }
                }
                if (log != null)
                    log("Unable to find folder: " + path, true);
            }
            catch (Exception e)
            {
                if (log != null)
                    log("Unable to find folder: " + path + ". Unexpected error: " + e.ToString() + ". ", false);
            }
            
            return project;
        }

        /// <summary>
        /// Method for fetching the project by path.
        /// </summary>
        /// <returns></returns>
        public ProjectWiseProject GetFolderByPath(string path)
        {
            // Same stages as the logging overload: direct lookup, a retry after Relogin with
            // trailing separators trimmed, cutting leading segments, then the two property
            // searches. Exceptions are not caught here.
            ProjectWiseProject project = null;
            int prjId = ProjectWiseAPI.aaApi_GetProjectIdByNamePath(path);
            if (prjId == -1) //try one more time after a relogin.
            {
                // Relogin() resets the login only when the thread's session differs from the
                // cached one.
                Relogin();
                path = path.TrimEnd(new char[] { '/', '\\' });
                prjId = ProjectWiseAPI.aaApi_GetProjectIdByNamePath(path);
            }

            string[] filters = path.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (filters.Length == 0)
                return project;
            string[] parents = filters.Take(filters.Length - 1).ToArray();
            if (prjId == -1)
            {
                string newpath = path;
                foreach (string pNm in parents)
                {
                    //need to remove a namespace that the lookup fails on (there is a corporate ProjectWise INTERNAL ONLY set of projects
                    newpath = newpath.Remove(0, pNm.Length + 1).Trim(new char[] { '\\' });
                    prjId = ProjectWiseAPI.aaApi_GetProjectIdByNamePath(newpath);
                    if (prjId != -1)
                        break;
                }
            }
            StringBuilder projectPath = new StringBuilder(1024);
            int isSelected = 0;
            // When found, Type and Name are read from row 0 of the project selection.
            if (prjId != -1)
            {
                isSelected = ProjectWiseAPI.aaApi_SelectProject(prjId);
                project = new ProjectWiseProject(this, prjId);
                ProjectWiseAPI.aaApi_GetProjectNamePath2(prjId, false, '\\', projectPath, 1024);
                project.Type = (AADMS_PROJECT_TYPE)ProjectWiseAPI.aaApi_GetProjectNumericProperty((int)AADMSPROJ.TYPE, 0);
                project.Name = ProjectWiseAPI.aaApi_GetProjectStringProperty((int)AADMSPROJ.NAME, 0);
                project.FullPath = projectPath.ToString();
            }
            else
            {
                //try last one
                string findMe = filters.Last();
                // Candidates are checked in selection order and the first match wins, so two
                // projects with the same name and matching parents resolve to the earlier row.
                int projCount = ProjectWiseAPI.aaApi_SelectProjectsByProp(null, findMe, null, null);
                for (int i = 0; i < projCount; i++)
                {
                    ProjectWiseProject potPrj = new ProjectWiseProject(this, ProjectWiseAPI.aaApi_GetProjectId(i));
                    if (potPrj.CheckParentMatching(parents))
                    {
                        return potPrj;
                    }
                }
                
                projCount = ProjectWiseAPI.aaApi_SelectProjectsByProp(null, null, findMe, null);
                for (int i = 0; i < projCount; i++)
                {
                    ProjectWiseProject potPrj = new ProjectWiseProject(this, ProjectWiseAPI.aaApi_GetProjectId(i));
                    if (potPrj.CheckParentMatching(parents))
                    {
                        return potPrj;
                    }
                }
            }
            return project;
        }
        public bool DocumentExists(ProjectWiseProject folder, string fileName)
        {
            bool found = false;
            int result = 0;
            // Checks every row, ignoring case through ToUpper, against both FILENAME and
            // ORIGINALFILENAME. The first match ends the scan.
            result = ProjectWiseAPI.aaApi_SelectDocumentsByProjectId(folder.ProjectID);
            for (int i = 0; i < result; i++)
            {
                string filenameP = ProjectWiseAPI.aaApi_GetDocumentStringProperty((int)AADMSDOC.FILENAME, i);
                string filename = ProjectWiseAPI.aaApi_GetDocumentStringProperty((int)AADMSDOC.ORIGINALFILENAME, i);
                // Example: a fileName of plan.dwg matches a row whose FILENAME is PLAN.DWG.
                if (filenameP.ToUpper() == fileName.ToUpper() ||
                    filename.ToUpper() == fileName.ToUpper())
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        public ProjectWiseDocument FindDocument(ProjectWiseProject folder, string fileName, LogFunction log)
        {
            // Wraps the LogFunction in a lambda that checks for null, so a null log is accepted.
            return FindDocument2(folder, fileName, (m) => { if (log != null) log(m); });
        }
        /// <summary>
        /// Method for finding a document within a folder.
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public ProjectWiseDocument FindDocument2(ProjectWiseProject folder, string fileName, Action<string> log)
        {
            int result = 0;
            ProjectWiseDocument doc = null;
            // Scans the folder's documents in row order. The first row whose FILENAME or
            // ORIGINALFILENAME matches, ignoring case, and whose id is not -1 wins.
            result = ProjectWiseAPI.aaApi_SelectDocumentsByProjectId(folder.ProjectID);
            for (int i = 0; i < result; i++)
            {
                string filename = ProjectWiseAPI.aaApi_GetDocumentStringProperty((int)AADMSDOC.FILENAME, i);
                string filenameP = ProjectWiseAPI.aaApi_GetDocumentStringProperty((int)AADMSDOC.ORIGINALFILENAME, i);

                if (filename.ToUpper() == fileName.ToUpper() ||
                    filenameP.ToUpper() == fileName.ToUpper())
                {
                    // The id is read through the ID property of row i rather than with
                    // aaApi_GetDocumentId as in GetDocuments.
                    int docId = ProjectWiseAPI.aaApi_GetDocumentNumericProperty((int)AADMSDOC.ID, i);
                    if (docId != -1)
                    {
                        doc = new ProjectWiseDocument(this, folder.ProjectID, docId);
                        if (doc != null)
                            break;
                        if (log != null)
                            log(String.Format("Found the Document but failed to create a new internal document class to return:  {0} ID = {1}", filename, docId));
                        break;
                    }
                    else
                    {
                        // A row with id -1 is logged, and the scan goes on to the later rows.
                        if (log != null)
                            log(String.Format("Found document name: {0} but Id was invalid - {1}", filename, docId));
                    }
                }
            }
            // Returns null when no row matches.
            return doc;
        }

        /// <summary>
        /// Diagnostic scan. It logs the document count and, for each matching row, the description,
        /// original version, version number and id. doc is never assigned, so the result is always
        /// null.
        /// </summary>
        public ProjectWiseDocument TestDocuments(ProjectWiseProject folder, string fileName,Action<string> log)
        {
            int result = 0;
            ProjectWiseDocument doc = null;
            result = ProjectWiseAPI.aaApi_SelectDocumentsByProjectId(folder.ProjectID);
            if (log != null)
                log(String.Format("Found {0} documents in project", result));
            for (int i = 0; i < result; i++)
            {
                string filenameP = ProjectWiseAPI.aaApi_GetDocumentStringProperty((int)AADMSDOC.FILENAME, i);
                string filename = ProjectWiseAPI.aaApi_GetDocumentStringProperty((int)AADMSDOC.ORIGINALFILENAME, i);
                
                if (filenameP.ToUpper() == fileName.ToUpper() || filename.ToUpper() == fileName.ToUpper())
                {
                    if (log != null)
                    {
                        log($" {i} ********* Matched DETAILS ***********");
                        log("  => Description : " + ProjectWiseAPI.aaApi_GetDocumentStringProperty((int)AADMSDOC.DESC, i));
                        log("  => OriginalNumber : " + ProjectWiseAPI.aaApi_GetDocumentNumericProperty((int)AADMSDOC.ORIGINALVERSION, i));
                        log("  => VersionNo : " + ProjectWiseAPI.aaApi_GetDocumentNumericProperty((int)AADMSDOC.VERSIONNO, i));
                        log("  => Id : " + ProjectWiseAPI.aaApi_GetDocumentNumericProperty((int)AADMSDOC.ID, i));
                        log(Environment.NewLine);
                    }
                }
            }
            return doc;
        }

        /// <summary>
        /// Method for checking access for a document.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="access"></param>
        /// <returns></returns>
        public bool HasAccess(ProjectWiseDocument doc, uint access)
        {
            // Selects the document, then asks for its access mask. The result is true only when
            // every requested bit is granted: access 0x3 against a mask of 0x7 gives true, and
            // against 0x1 gives false.
            ProjectWiseAPI.aaApi_SelectDocument(doc.ProjectID, doc.DocumentID);
            if ((ProjectWiseAPI.aaApi_GetDocumentAccess(doc.ProjectID, doc.DocumentID, 0) & access) == access)
                return true;
            return false;
        }

        /// <summary>
        /// Method for Checking if the document has been locked.
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public bool DocumentLocked(ProjectWiseDocument doc)
        {
            bool bLocked = false;
            int result = 0;

            // Selects the document and reads row 0. A DMSSTATUS of "I" always counts as unlocked;
            // any other status counts as locked when CHARCHECKEDIN is 1 or CURRENTUSER is 0.
            ProjectWiseAPI.aaApi_SelectDocument(doc.ProjectID, doc.DocumentID);
            if (ProjectWiseAPI.aaApi_GetDocumentStringProperty((int)AADMSDOC.DMSSTATUS, 0) != "I")
            {
                int isCharCheckedIn = ProjectWiseAPI.aaApi_GetDocumentNumericProperty((int)AADMSDOC.CHARCHECKEDIN, 0);
                result = ProjectWiseAPI.aaApi_GetDocumentNumericProperty((int)AADMSDOC.CURRENTUSER, 0);
                // Example: with a status other than "I", CHARCHECKEDIN 0 and CURRENTUSER 42 give
                // false, while CURRENTUSER 0 with the same status gives true.
                if (isCharCheckedIn == 1|| result == 0)
                {
                    bLocked = true;
                }
            }
            return bLocked;
        }

        /// <summary>
        /// Method for fetching a copy of a document.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="localPath"></param>
        /// <param name="createXML"></param>
        /// <returns></returns>
        public String FetchDocument(ProjectWiseDocument doc, String localPath, bool createXML)
        {
            // The expected local path used by the failure check; after a successful fetch the
            // returned path comes from the API buffer.
            String path = System.IO.Path.Combine(localPath, doc.FileName);

            // Recorded before the fetch, so the cleanup at the end deletes a dms folder only if
            // this call created it.
            var pwdmsFolderExists = System.IO.Directory.Exists(Path.Combine(localPath, "dms"));
            // Receives the local path reported by the API, up to 1024 characters.
            var filepath = new StringBuilder(1024);

            // Attempt to create localPath if it does not exist
            if (!String.IsNullOrEmpty(localPath) && !System.IO.Directory.Exists(localPath))
            {
                // CreateDirectory also creates any missing parent directories. An empty localPath
                // is passed on unchanged.
                System.IO.Directory.CreateDirectory(localPath);
            }
            // Fetches into localPath. On success, filepath receives the resulting file path.
            bool fileCopied = ProjectWiseAPI.aaApi_FetchDocumentFromServer(1,
                                                                   doc.ProjectID,
                                                                   doc.DocumentID,
                                                                   localPath,
                                                                   filepath,
                                                                   1024);

            // A failed fetch is tolerated when the expected file already exists and has content;
            // the method then carries on with that expected path.
            if (!fileCopied)
            {
                //if file does not exist or the size is zero, return an error
                if (!(File.Exists(path) && new System.IO.FileInfo(path).Length > 0))
                {
                    // An empty leftover file is removed before throwing, so no zero-length copy
                    // stays behind.
                    if (File.Exists(path))
                        File.Delete(path);
                    throw new Exception(String.Format("ProjectWiseAPI.aaApi_CopyOutDocument failed for [{0}]: {1}/{2}",
                                                    doc.ProjectID,
                                                    doc.DocumentID, path));
                }
            }
            // After a successful fetch, the path reported by the API is used.
            if (fileCopied)
                path = filepath.ToString();
            // The XML is named after doc.FilePath without its extension and is always written to
            // localPath: a FilePath ending in plan.dwg gives plan.xml.
            if (createXML)
            {
                String xmlName = Path.GetFileNameWithoutExtension(doc.FilePath) + ".xml";
                try { CreateSupplementalXMLFile((int)LORRATIXTransactionType.COPYOUT, doc.ProjectID, doc.DocumentID, localPath, xmlName); }
                catch (Exception e) { throw new Exception(String.Format("CreateSupplementalXMLFile failed for [{0}]:{1}/{2}", doc.DocGuid, localPath, xmlName), e); }
            }
            else
            {
                // Without createXML, a same-named XML in localPath is deleted, but only when the
                // fetched file exists. Delete errors are ignored.
                string xmlName = Path.GetFileNameWithoutExtension(doc.FilePath) + ".xml";
                var xmlPath = Path.Combine(localPath, xmlName);
                if (File.Exists(path))
                {
                    try { File.Delete(xmlPath); }
                    catch { }
                }
            }
            //remove the dms folder unless it previously existed
            if (!pwdmsFolderExists && System.IO.Directory.Exists(System.IO.Path.Combine(localPath, "dms")))
            {
                // The recursive delete removes the dms folder together with anything the fetch
                // placed in it.
                System.IO.Directory.Delete(System.IO.Path.Combine(localPath, "dms"), true);
            }

            // Returns the API-reported path after a successful fetch, or the expected localPath
            // plus FileName path when a failed fetch was tolerated.
            return path;
        }

        /// <summary>
        /// Method for checking out a document.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="localPath"></param>
        /// <param name="createXML"></param>
        /// <returns></returns>
        public String CheckOutDocument(ProjectWiseDocument doc, String localPath, bool createXML = false)
        {
            // Checks the document out into localPath and returns the local file path reported by
            // the API. The directory is created first if it is missing.
            StringBuilder newpath = new StringBuilder(1024);
            // The XML name drops the document's extension, as in FetchDocument.
            String xmlName = Path.GetFileNameWithoutExtension(doc.FilePath) + ".xml";
            // Attempt to create localPath if it does not exist
            if (!String.IsNullOrEmpty(localPath) && !System.IO.Directory.Exists(localPath))
            {
                System.IO.Directory.CreateDirectory(localPath);
            }
            if (!ProjectWiseAPI.aaApi_CheckOutDocument(doc.ProjectID,
                                                       doc.DocumentID,
                                                       localPath,
                                                       newpath,
                                                       1024))
            {
                // The message shows <null> for an empty localPath, together with whatever the API
                // wrote into newpath.
                throw new Exception(String.Format("ProjectWiseAPI.aaApi_CheckOutDocument failed for [{0}/{1}]: {2}/{3}",
                                                    doc.ProjectID,
                                                    doc.DocumentID,
                                                    !String.IsNullOrEmpty(localPath)?localPath: "<null>", newpath.ToString()));
            }
            try
            {
                if (createXML)
                {
                    // The XML goes into newpath's directory rather than into localPath.
                    CreateSupplementalXMLFile((int)LORRATIXTransactionType.CHECKOUT, doc.ProjectID, doc.DocumentID, Path.GetDirectoryName(newpath.ToString()), xmlName);
                }
            }
            catch (Exception e) { throw new Exception(String.Format("CreateSupplementalXMLFile failed for [{0}/{1}]: {2}", doc.DocGuid, localPath, newpath), e); }

            // The document stays checked out even when the XML step throws, because nothing here
            // reverses the checkout.
            return newpath.ToString();
        }

        /// <summary>
        /// Method for fetching the metadata of a document.
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public String GetMetadata(ProjectWiseDocument doc, Action<string> log = null)
        {
            StringBuilder path = new StringBuilder(1024);
            String xmlName = Path.GetFileNameWithoutExtension(doc.FilePath) + ".xml";
            // Builds the XML in memory only, writes no file, and returns the document's inner XML.
            // Its ACTIONTYPE attribute is UNKNOWN because GetProjectWiseActionType has no case for
            // this hook.
            try { return CreateSupplementalXML((int)LORRATIXTransactionType.METADEXTRACTSERVERSIDE, doc.ProjectID, doc.DocumentID, log).Document.InnerXml; }
            catch (Exception e) { throw new Exception(String.Format("CreateSupplementalXML failed for [{0}]: {1}", doc.DocGuid, path), e); }
        }

        /// <summary>
        /// Method for checking in a document.
        /// </summary>
        /// <param name="doc"></param>
        public void CheckInDocument(ProjectWiseDocument doc)
        {

            // Throws with the project id, document id and FileName when check-in fails; otherwise
            // it returns nothing.
            if (!ProjectWiseAPI.aaApi_CheckInDocument(doc.ProjectID,
                                                      doc.DocumentID))
            {
                throw new Exception(String.Format("ProjectWiseAPI.aaApi_CheckInDocument failed for [{0}/{1}]: {2}",
                                                   doc.ProjectID,
                                                   doc.DocumentID, doc.FileName));
            }
        }

        /// <summary>
        /// Method for changing the file of a document.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="localPath"></param>
        /// <returns></returns>
        public ProjectWiseDocument ChangeDocumentFile(ProjectWiseDocument doc, String localPath)
        {

            // Replaces the document's stored file with localPath. It returns a new
            // ProjectWiseDocument built from the same ids, not the instance that was passed in.
            if (!ProjectWiseAPI.aaApi_ChangeDocumentFile(doc.ProjectID,
                                                         doc.DocumentID,
                                                         localPath))
            {
                throw new Exception(String.Format("ProjectWiseAPI.aaApi_ChangeDocumentFile failed for [{0}/{1}]: {2}",
                                                   doc.ProjectID,
                                                   doc.DocumentID, doc.FileName));
            }
            return new ProjectWiseDocument(this, doc.ProjectID, doc.DocumentID);
        }

        public int ChangeDocumentVersion(ProjectWiseDocument doc,string version)
        {
            // Starts at -1 and receives the version number that the API assigns.
            int lNewVersionNumber=-1;
            // Uses the document id as both source and target; the version argument is passed
            // on.
            if (!ProjectWiseAPI.aaApi_ChangeDocumentVersion(0,
                                             doc.ProjectID,
                                             doc.DocumentID,
                                             doc.DocumentID,
                                             version,
                                             "",
                                             ref lNewVersionNumber))
            {
                throw new Exception(String.Format("ProjectWiseAPI.aaApi_ChangeDocumentVersion failed for [{0}/{1}]: {2}",
                                                    doc.ProjectID,
                                                    doc.DocumentID, doc.FileName));
            }
            // The version number reported by the API on success.
            return lNewVersionNumber;
        }
        public void CreateNewVersion(ProjectWiseDocument doc, string version)
        {
            int lNewVersionNumber = -1;
            // Creates a new version with the CHECKOUTFLAG option. The resulting version number is
            // written into lNewVersionNumber but is not returned.
            if (!ProjectWiseAPI.aaApi_NewDocumentVersion((int)AADMS_NEWVERSION_FLAGS.CHECKOUTFLAG,
                                             doc.ProjectID,
                                             doc.DocumentID,
                                             version,
                                             "",
                                             ref lNewVersionNumber))
            {
                throw new Exception(String.Format("ProjectWiseAPI.aaApi_CreateNewVersion failed for [{0}/{1}]: {2}",
                                                    doc.ProjectID,
                                                    doc.DocumentID, doc.FileName));
            }
        }

        /// <summary>
        /// Method for copying a document without checking it out.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="localPath"></param>
        /// <param name="createXML"></param>
        /// <returns></returns>
        public String DownloadDocument(ProjectWiseDocument doc, String localPath, bool createXML, Action<String> log = null)
        {
            StringBuilder newpath = new StringBuilder(1024);
            // Unlike FetchDocument and CheckOutDocument, the XML name keeps the extension:
            // plan.dwg gives plan.dwg.xml.
            String xmlName = Path.GetFileName(doc.FilePath) + ".xml";

            // Attempt to create localPath if it does not exist
            if (!String.IsNullOrEmpty(localPath) && !System.IO.Directory.Exists(localPath))
            {
                System.IO.Directory.CreateDirectory(localPath);
            }
            // Copies the document out without checking it out; newpath receives the local file
            // path.
            if (!ProjectWiseAPI.aaApi_CopyOutDocument(doc.ProjectID,
                                                      doc.DocumentID,
                                                      localPath,
                                                      newpath,
                                                      1024))
            {
                throw new Exception(String.Format("ProjectWiseAPI.aaApi_CopyOutDocument failed for [{0}/{1}]: {2}/{3}",
                                                    doc.ProjectID,
                                                    doc.DocumentID,
                                                    !String.IsNullOrEmpty(localPath)?localPath: "<null>", doc.FileName));
            }
            try
            {
                if (createXML)
                {
                    // Written into newpath's directory. The logger is passed along so
                    // CreateSupplementalXML can use it as well.
                    CreateSupplementalXMLFile((int)LORRATIXTransactionType.COPYOUT, doc.ProjectID, doc.DocumentID, Path.GetDirectoryName(newpath.ToString()), xmlName, log);
                }
            }
            catch (Exception e) { throw new Exception(String.Format("CreateSupplementalXMLFile failed for [{0}]: {1}/{2}", doc.DocGuid, localPath, doc.FileName), e); }

            return newpath.ToString();
        }

        /// <summary>
        /// Method for creating document.
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="localPath"></param>
        /// <returns></returns>
        public ProjectWiseDocument CreateDocument(ProjectWiseProject folder, String localPath, bool addingAttributesAfterCreate)
        {
            StringBuilder newpath = new StringBuilder(1024);

            int lErrorID = -1;
            int lPWDocumentID;
            int lPWApp = 0;
            int lPWProfile = 0;

            int lParentId = folder.ProjectID;

            lPWDocumentID = -1;
            // The application id is looked up from the extension, dot included, as
            // Path.GetExtension returns it, for example .dwg.
            lPWApp = ProjectWiseAPI.aaApi_GetFExtensionApplication(Path.GetExtension(localPath));
            lPWProfile = 0;

            // Creates the document in the folder from localPath and passes the file name twice.
            // The attributes argument is 1 when addingAttributesAfterCreate is true and 0
            // otherwise.
            if (!ProjectWiseAPI.aaApi_CreateDocument(ref lPWDocumentID,
                            lParentId,
                            0, 0, 0,
                            lPWApp,  // SW Design Integration - doc App
                            0,
                            lPWProfile, // SW Design Integration - doc Profile
                            localPath,
                            Path.GetFileName(localPath),
                            Path.GetFileName(localPath),
                            "",
                            "",
                            false,
                            addingAttributesAfterCreate ? 1u : 0u,
                            newpath,
                            1024,
                            ref lErrorID))
            {
                // lErrorID is filled by the call, but the message includes only the path.
                throw new Exception(String.Format("ProjectWiseAPI.aaApi_CreateDocument failed for {0}.", localPath));
            }
            // Built from the document id that the create call wrote back.
            return new ProjectWiseDocument(this, lParentId, lPWDocumentID);
        }

        /// <summary>
        /// Method for deleting document.
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public Boolean DeleteDocument(ProjectWiseDocument doc)
        {
            // Deletes the document to the recycler. Failure throws, so the method only ever
            // returns true.
            if (!ProjectWiseAPI.aaApi_DeleteDocument((int)AADMSDELDOCOPT.DELETE_TO_RECYCLER,
                                                     doc.ProjectID,
                                                     doc.DocumentID))
            {
                throw new Exception(String.Format("ProjectWiseAPI.aaApi_DeleteDocument failed for [{0}/{1}]: {2}",
                                                    doc.ProjectID, doc.DocumentID, doc.FileName));
            }
            return true;
        }

        /// <summary>
        /// Method for creating a new Rich Project.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="projName"></param>
        /// <returns></returns>
        public ProjectWiseProject CreateProject(ProjectWiseProject parent, String projName)
        {
            Int32 newPrjId = 0;

            Int32 lWsProfId = ProjectWiseAPI.aaApi_GetWorkspaceProfileId(parent.ProjectID, 0);

            // GetCurrentUserId runs Relogin, so the manager is the user of the stored login.
            Int32 lManagerID = GetCurrentUserId();
            // Selects the parent's storages. The fallback below reads the storage id at index 0
            // after this selection.
            ProjectWiseAPI.aaApi_SelectStoragesForProject(parent.ProjectID);

            try
            {
                // The first attempt uses the storage found from the parent's full path.
                Int32 lStorageId = ProjectWiseAPI.aaApi_GetStorageIdByProjectNamePath(parent.FullPath);
                if (!ProjectWiseAPI.aaApi_CreateProject(ref newPrjId,
                                                           parent.ProjectID,
                                                           lStorageId,
                                                           lManagerID,
                                                           0,
                                                           0,
                                                           0,
                                                           0,
                                                           projName,
                                                           String.Format("New project created by Dalrafen ProjectWise Task")))
                {
                    // This exception is caught by the catch below, so a failed first create also
                    // moves on to the second attempt.
                    throw new Exception(String.Format("ProjectWiseAPI.aaApi_CreateProject2 failed for {0}.", projName));
                }
            }
            catch {
                // Any exception from the first attempt, including a failed storage lookup, leads
                // here. The create is then repeated with the storage at index 0.
                Int32 lStorageId = ProjectWiseAPI.aaApi_GetStorageId( 0);
                if (!ProjectWiseAPI.aaApi_CreateProject(ref newPrjId,
                                                           parent.ProjectID,
                                                           lStorageId,
                                                           lManagerID,
                                                           0,
                                                           0,
                                                           0,
                                                           0,
                                                           projName,
                                                           String.Format("New project created by Dalrafen ProjectWise Task")))
                {
                     // A second failure propagates to the caller.
                     throw new Exception(String.Format("ProjectWiseAPI.aaApi_CreateProject2 failed for {0}.", projName));
                    }
            }

            
            // newPrjId holds the id written by whichever create call succeeded.
            return new ProjectWiseProject(this, newPrjId);
        }
        /// <summary>
        /// Method for creating a new Rich Project.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="projName"></param>
        /// <returns></returns>
        public ProjectWiseProject CreateProjectEnv(ProjectWiseProject parent, String projName, Action<string> log = null)
        {
            // Creates a child project under parent that takes on the parent's environment. It
            // falls back to CreateProject when the parent has no environment or the creation
            // fails.
            LORRATIXProjectCreateParameter newPWProjectParams = new LORRATIXProjectCreateParameter();

            Int32 lWsProfId = ProjectWiseAPI.aaApi_GetWorkspaceProfileId(parent.ProjectID, 0);

            Int32 lManagerID = GetCurrentUserId();
            ProjectWiseAPI.aaApi_SelectStoragesForProject(parent.ProjectID);

            //get the parent environment if one exists
            int parentEnv = 0;
            // Requires exactly one selected row; otherwise parentEnv stays 0.
            if (ProjectWiseAPI.aaApi_SelectProject(parent.ProjectID) == 1)
            {
                parentEnv = ProjectWiseAPI.aaApi_GetProjectNumericProperty((int)AADMSPROJ.ENVID, 0);
            }

            //if no env is specified, create the project without one
            if (parentEnv == 0)
            {
                if (!PreventLogging() && log!=null)
                    log("No environment on the parent project. Creating without environment specified.");
                // A parent without an environment goes the plain CreateProject way.
                return CreateProject(parent, projName);
            }

            // The mask lists the struct fields being supplied: project, environment, parent,
            // storage, manager, type, workflow, name, description and manager type.
            newPWProjectParams._ulMask = AADMSPROJF.PROJECTID |
                                       AADMSPROJF.ENVID |
                                       AADMSPROJF.PARENTID |
                                       AADMSPROJF.STORAGEID |
                                       AADMSPROJF.MANAGERID |
                                       AADMSPROJF.TYPEID |
                                       AADMSPROJF.WORKFLOW |
                                       AADMSPROJF.NAME |
                                       AADMSPROJF.DESC |
                                       AADMSPROJF.MGRTYPE;


            // The storage comes from the parent's full path, the same lookup that CreateProject
            // tries first.
            int lStorageId = ProjectWiseAPI.aaApi_GetStorageIdByProjectNamePath(parent.FullPath);
            
            newPWProjectParams._lStorageId = lStorageId;
            newPWProjectParams._lEnvironmentId = parentEnv;
            newPWProjectParams._lParentId = parent.ProjectID;
            newPWProjectParams._lTypeId = 0;
            newPWProjectParams._lManagerId = lManagerID;
            // The project and workflow ids start at 0. aaApi_CreateProject2 writes the new project
            // id back through the ref struct.
            newPWProjectParams._lProjectId = newPWProjectParams._lWorkflowId = 0;
            newPWProjectParams._sName = projName;
            newPWProjectParams._sDesc = String.Format("New project created by Dalrafen ProjectWise Task");
            newPWProjectParams._lManagerType = 1; //AADMS_MGRTYPE_USER;

            try
            {
                if (!ProjectWiseAPI.aaApi_CreateProject2(ref newPWProjectParams, 0))
                {
                    throw new Exception(String.Format("ProjectWiseAPI.aaApi_CreateProject2 failed for {0}. LastError={1}({2})", projName,LastErrorMessage,LastErrorId));
                }
                // Uses the id that the call wrote into the struct.
                return new ProjectWiseProject(this, newPWProjectParams._lProjectId);
            }
            catch (Exception e) {
                if (log != null)
                    log("Creating Project failed. Error: " + e.Message);
                // Falls back to CreateProject, which creates the project without the environment
                // and throws if its own second attempt fails.
                return CreateProject(parent, projName);
            }
        }
        #endregion
        #region CreateXmlFiles
        /// <summary>
        /// Method for creating the supplemental XML of a document.
        /// </summary>
        /// <param name="hook"></param>
        /// <param name="folderId"></param>
        /// <param name="docId"></param>
        /// <returns></returns>
        internal ProjectWiseXML CreateSupplementalXML(int hook, int folderId, int docId, Action<String> log = null)
        {
            // All section names in output order. After a failure, the catch reports every name
            // missing from nodesCreated as failed.
            List<string> nodeNames = new List<string>() { "Transaction_Info",
                                                          "Document_Properties",
                                                          "Folder_Properties",
                                                          "Project_Properties",
                                                          "Environment_Properties",
                                                          "Relationships" };
            // Each name is added before its section is built, so a section that throws partway
            // through is still listed as created.
            List<string> nodesCreated = new List<string>();
            try
            {
                ProjectWiseXML xml;
                XmlNode prop, folder, project, enviroment, relationships;
                IntPtr bufDocumentProperties, bufFolderProperties, bufProjectProperties;

                xml = new ProjectWiseXML();
                // Create Root element
                XmlElement nodeOpenWorkset = xml.Document.CreateElement("Root");
                // The Root element is handed to ProjectWiseXML through its Root property before
                // any section is added.
                xml.Root = nodeOpenWorkset;

                nodesCreated.Add("Transaction_Info");
                XmlNode transInfo = xml.AddNode(null, "Transaction_Info");
                // GetCurrentUserName, DataSourceName and DataSourceType each call Relogin, so
                // building this section also restores the stored login on the calling thread.
                xml.AddAttribute(transInfo, "USERNAME", GetCurrentUserName());
                // PROJECTFOLDER is the name returned by GetProjectName: the folder itself or its
                // nearest ancestor whose type is not 0.
                xml.AddAttribute(transInfo, "PROJECTFOLDER", GetProjectName(folderId));
                xml.AddAttribute(transInfo, "DATASOURCE", DataSourceName);
                xml.AddAttribute(transInfo, "DATASOURCETYPE", DataSourceType.ToString());
                // Only the CHECKOUT, COPYOUT, EXPORT and REFRESH hooks give a named action; every
                // other hook gives UNKNOWN.
                xml.AddAttribute(transInfo, "ACTIONTYPE", GetProjectWiseActionType(hook));

                nodesCreated.Add("Document_Properties");
                prop = xml.AddNode(null, "Document_Properties");
                // Data buffer for this document. It is freed straight after its section is
                // written.
                bufDocumentProperties = ProjectWiseAPI.aaApi_SelectDocumentDataBuffer(folderId, docId);
                CreateDocumentXMLSection(bufDocumentProperties, xml, prop);
                ProjectWiseAPI.aaApi_DmsDataBufferFree(bufDocumentProperties);

                nodesCreated.Add("Folder_Properties");
                folder = xml.AddNode(null, "Folder_Properties");
                bufFolderProperties = ProjectWiseAPI.aaApi_SelectProjectDataBuffer(folderId);
                // The type is read before the buffer is freed, because it decides where the
                // project section's data comes from.
                int folderFormat = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(bufFolderProperties, (int)AADMSPROJ.TYPE, 0);
                CreateFolderXMLSection(bufFolderProperties, ref xml, folder);
                ProjectWiseAPI.aaApi_DmsDataBufferFree(bufFolderProperties);

                nodesCreated.Add("Project_Properties");
                project = xml.AddNode(null, "Project_Properties");
                if (folderFormat == (int)AADMS_PROJECT_TYPE.RICH) //a rich project uses its own properties
                    bufProjectProperties = ProjectWiseAPI.aaApi_SelectProjectDataBuffer(folderId);
                else //get the immediate parent rich project
                    bufProjectProperties = ProjectWiseAPI.aaApi_SelectParentRichProject(folderId);
                // Both branches return a data buffer, which is freed once the section is filled.
                CreateProjectXMLSection(bufProjectProperties, xml, project);
                ProjectWiseAPI.aaApi_DmsDataBufferFree(bufProjectProperties);

                nodesCreated.Add("Environment_Properties");
                enviroment = xml.AddNode(null, "Environment_Properties");

                // The last two sections require exactly one project to be selected; otherwise the
                // method throws Could not find project.
                if (ProjectWiseAPI.aaApi_SelectProject(folderId) == 1)
                {
                    // Environment id from row 0. An id of 0 or below, or an environment that
                    // cannot be selected, leaves the Environment_Properties node empty.
                    int envId = ProjectWiseAPI.aaApi_GetProjectNumericProperty((int)AADMSPROJ.ENVID, 0);

                    if (envId > 0 && ProjectWiseAPI.aaApi_SelectEnv(envId) > 0)
                    {
                        String envName = ProjectWiseAPI.aaApi_GetEnvStringProperty((int)AADMSENV.NAME, 0);
                        // An empty environment name also leaves the node without attributes.
                        if (envName != "")
                        {
                            int attrTableId = -1;
                            int numLinks = 0;
                            xml.AddAttribute(enviroment, "Name", envName);
                            // The environment's attribute table id drives both the column list and
                            // the link data lookup.
                            int tableId = ProjectWiseAPI.aaApi_GetEnvNumericProperty((int)AADMSENV.TABLEID, 0);
                            ProjectWiseAPI.aaApi_GetEnvNumericProperty((int)AADMSENV.ATTRID, 0);
                            // numColumns is the table's column count, and the loop below walks
                            // these columns.
                            int numColumns = ProjectWiseAPI.aaApi_SelectColumnsByTable(tableId);
                            // Loads this document's link data for the table. A result above 0
                            // means there is data to read.
                            int numberColumns = ProjectWiseAPI.aaApi_SelectLinkDataByObject(tableId,
                                                                                            (int)AADMSLINKOBJTYPE.DOCUMENT,
                                                                                            folderId,
                                                                                            docId,
                                                                                            "",
                                                                                            ref numLinks,
                                                                                            ref attrTableId,
                                                                                            AADMSGETCOLDATAOPT.AADMSGCDO_DEFAULT);
                            if (numberColumns > 0)
                            {
                                // Each column i becomes an EnvProp node holding the column's name
                                // and the value at row 0, column i of the link data.
                                for (int i = 0; i < numColumns; i++)
                                {
                            string sColumnName = ProjectWiseAPI.aaApi_GetColumnStringProperty((int)AADMSENVCOL.NAME, i);
                            String value = ProjectWiseAPI.aaApi_GetLinkDataColumnValue(0, i);
                                    XmlNode envProp = xml.AddNode(enviroment, "EnvProp");
                                    xml.AddAttribute(envProp, "Name", sColumnName);
                                    xml.AddAttribute(envProp, "Value", value);
                                }
                            }

                        }
                    }

                    // Relationships lists the documents this one references, read from a freshly
                    // selected document buffer.
                    nodesCreated.Add("Relationships");
                    relationships = xml.AddNode(null, "Relationships");
                    bufDocumentProperties = ProjectWiseAPI.aaApi_SelectDocumentDataBuffer(folderId, docId);
                    CreateRelationshipsXMLSection(bufDocumentProperties, xml, relationships);
                    ProjectWiseAPI.aaApi_DmsDataBufferFree(bufDocumentProperties);
                    if (log != null)
                        log(String.Format("Successfully Created: {0} nodes: {1}", nodesCreated.Count, String.Join(", ", nodesCreated)));
                    return xml;
                }
                // Reached only when the project could not be selected as a single row.
                throw new Exception("Could not find project " + folderId + ".");
            }
            catch (Exception e)
            {
               // Example: a throw while Folder_Properties is being built lists Transaction_Info,
               // Document_Properties and Folder_Properties as created, and the last three sections
               // as failed.
               IList<String> failedNodes = nodeNames.Except(nodesCreated).ToList<String>();
               String failedNodesS = failedNodes.Count > 0 ? String.Join(", ", failedNodes) : "";
               String nodesCreateS = nodesCreated.Count > 0 ? String.Join(", ", nodesCreated) : "";
                
                if (log != null)
                    log(String.Format("Unexpected Error on Node Creation: {0} : {1}", e.GetType(), e.Message));
                if (log != null)
                    log(" => Successfully Created: "+ nodesCreateS);
                if (log != null)
                    log(" => Failed to Create: " + failedNodesS);
                // Rethrows with the original stack trace after logging.
                throw;
            }
        }

        /// <summary>
        /// Method for creating a XML file for the document.
        /// </summary>
        /// <param name="hook"></param>
        /// <param name="xmlName"></param>
        /// <returns></returns>
        internal void CreateSupplementalXMLFile(int hook, int folderId, int docId, String path, String xmlName, Action<String> log = null)
        {
            try
            {
                // Builds the XML in memory, then saves it to path combined with xmlName. Any error
                // reaches the caller unchanged.
                ProjectWiseXML xml = CreateSupplementalXML(hook, folderId, docId, log);
                if (log != null)
                    log("Save " + Path.Combine(path, xmlName));
                xml.Save(Path.Combine(path, xmlName));
            }
            catch { throw; }
        }
        /// <summary>
        /// Method for updating the Document properties.
        /// </summary>
        /// <param name="xmlPath"></param>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public void UpdateProjectWiseEnvironmentData(String xmlPath, Dictionary<string, string> attributes, Int32 folderId, Int32 docId)
        {
            ArrayList altered = new ArrayList();
            int tableId = -1;
            int numberColumns;
            bool bRegenAttributes = false;
            int lLinkID = -1;
            int numLinks = 0;

            // An empty dictionary means no API calls are made at all.
            if (attributes.Count == 0)
                return;
            // Selects the folder so its environment id can be read from row 0.
            ProjectWiseAPI.aaApi_SelectProject(folderId);
            // find the environment corresponding to this document
            int envId = ProjectWiseAPI.aaApi_GetProjectNumericProperty((int)AADMSPROJ.ENVID, 0);
            // A folder without an environment has no attribute table to write to, so the method
            // throws.
            if(envId==0)
                throw new Exception("Could not update environment data: environment does not exist.");
            // we need to select this environment 
            ProjectWiseAPI.aaApi_SelectEnv(envId);
            // Attribute table id of the environment; the link rows below are matched against it.
            tableId = ProjectWiseAPI.aaApi_GetEnvNumericProperty((int)AADMSENV.TABLEID, 0);
            ProjectWiseAPI.aaApi_GetEnvNumericProperty((int)AADMSENV.ATTRID, 0);
            // numberColumns is used by the update branch, while the insert branch selects the
            // columns again.
            numberColumns = ProjectWiseAPI.aaApi_SelectColumnsByTable(tableId);
            int lReplicaID = 0, lEnvLinkId = 0;
            int lAttrLinkId = 0;
            // Of these values, only lEnvLinkId is used afterwards, as the link id when a new
            // attribute record is created.
            ProjectWiseAPI.aaApi_GetEnvTableInfoByProject(folderId, ref lReplicaID, ref lEnvLinkId, ref lAttrLinkId);
            // No link rows for the document means there is no attribute record yet, so one is
            // inserted; otherwise the existing record for this table is updated.
            numLinks = ProjectWiseAPI.aaApi_SelectLinks(folderId, docId);
            if (numLinks == 0)
            {
                Dictionary<String, int> existingCols = new Dictionary<String, int>();
                int iColID, lUpdateCount, numColumns;
                AAEALINKAGE DocEALinkageParams;

                numColumns = ProjectWiseAPI.aaApi_SelectColumnsByTable(tableId);
                // A column count of 0 or of -1 throws before anything is written.
                if (numColumns == 0)
                    throw new Exception("Could not update environment data: attribute column count is 0.");
                else if (numColumns == -1)
                    throw new Exception("Could not update environment data: attribute column info is incorrect.");

                lUpdateCount = 0;

                // Resets the insert descriptor before any column values are set into it.
                ProjectWiseAPI.aaApi_FreeLinkDataInsertDesc();

                for (int i = 0; i < numColumns; i++)
                {
                    string sCurrentColumnName = ProjectWiseAPI.aaApi_GetColumnStringProperty((int)AADMSENVCOL.NAME, i);
                    iColID = ProjectWiseAPI.aaApi_GetColumnNumericProperty((int)AADMSENVCOL.ID, i);

                    // An attribute counts only when its key equals a column name exactly, as
                    // compared with ==; attributes that match no column are ignored.
                    if (attributes.Any(a => a.Key == sCurrentColumnName))
                    {
                        // Counts only the values that the API accepted.
                        if (ProjectWiseAPI.aaApi_SetLinkDataColumnValue(tableId, iColID, attributes[sCurrentColumnName]))
                            lUpdateCount++;
                    }
                }

                // When no value was accepted, no record is created and the document stays without
                // attributes.
                if (lUpdateCount > 0)
                {
                    int lLinkID2 = 0;
                    DocEALinkageParams = new AAEALINKAGE();

                    // Links the new record to this document by project id and document id.
                    DocEALinkageParams.lLinkageType = AADMS_EALNK.DOCUMENT;
                    DocEALinkageParams.documentId.lDocumentId = docId;
                    DocEALinkageParams.documentId.lProjectId = folderId;

                    if (!ProjectWiseAPI.aaApi_CreateEnvAttr(lEnvLinkId, ref DocEALinkageParams, ref lLinkID2))
                    {
                        // Includes the API's last error text and id.
                        throw new Exception(String.Format("Could not update environment data: unable to create Attributes link record ({0}-{1})", LastErrorMessage, LastErrorId));
                    }
                }
                numLinks = ProjectWiseAPI.aaApi_SelectLinks(folderId, docId);
            }
            else
            {
                // Finds the first link row whose table id is the environment's table and parses
                // its ROW_ID as the link id. int.Parse throws on a non-numeric value.
                for (int i = 0; i < numLinks; i++)
                {
                    if (ProjectWiseAPI.aaApi_GetLinkNumericProperty((int)AALINK.TABLEID, i) == tableId)
                    {
                        lLinkID = int.Parse(ProjectWiseAPI.aaApi_GetLinkStringProperty((int)AADMSLINK.ROW_ID, i));
                        break;
                    }
                }
                Int32 lAttrId = 0;
                Int32 lGetColId = -1;
                // Throws when no link row belongs to this table, even if the document has other
                // links.
                if (lLinkID == -1)
                    throw new Exception("Error:  The document's table link attribute ID could not be obtained.  The environment update process has failed.");

                String sCurrentColumnValue;

                // Loads the current values so that unchanged columns can be skipped.
                ProjectWiseAPI.aaApi_SelectLinkDataByObject(tableId, (int)AADMSLINKOBJTYPE.DOCUMENT, folderId, docId, "", ref lAttrId, ref lGetColId, AADMSGETCOLDATAOPT.AADMSGCDO_DEFAULT);

                // Resets the update descriptor before changed values are set into it.
                ProjectWiseAPI.aaApi_FreeLinkDataUpdateDesc();

                for (int i = 0; i < numberColumns; i++)
                {
                    string sCurrentColumnName = ProjectWiseAPI.aaApi_GetColumnStringProperty((int)AADMSENVCOL.NAME, i);
                    sCurrentColumnValue = ProjectWiseAPI.aaApi_GetLinkDataColumnValue(0, i);

                    if (attributes.Any(a => a.Key == sCurrentColumnName))
                    {
                        string nValue = attributes[sCurrentColumnName];
                        // Example: an attribute TITLE = Rev B against a stored Rev A is queued for
                        // update, while an equal value is left alone.
                        if (nValue != sCurrentColumnValue)
                        {
                            int iColID = ProjectWiseAPI.aaApi_GetColumnNumericProperty((int)AADMSENVCOL.ID, i);
                            if (ProjectWiseAPI.aaApi_UpdateLinkDataColumnValue(tableId, iColID, nValue))
                                bRegenAttributes = true;
                        }
                    }
                }

                // Commits only when at least one column was queued. If nothing changed, there is
                // no commit and no error.
                if (bRegenAttributes && !ProjectWiseAPI.aaApi_UpdateEnvAttr(tableId, lLinkID))
                        throw new Exception("Error: Committing the environment data changes to ProjectWise failed.  The updates were not made.");

            }
        }

        #endregion
        #region attribute helpers
        /// <summary>
        /// Like the two helpers below, this reads row 0 of the given buffer for the given property
        /// column.
        /// </summary>
        internal Guid GetProjectWiseGuidAttribute(IntPtr bufDocumentProperties, int lColumnNumber)
        {
            return ProjectWiseAPI.aaApi_DmsDataBufferGetGuidProperty(bufDocumentProperties, lColumnNumber, 0);
        }


        internal string GetProjectWiseStringAttribute(IntPtr bufDocumentProperties, int lColumnNumber)
        {
            return ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(bufDocumentProperties, lColumnNumber, 0);
        }

        internal string GetProjectWiseNumericAttribute(IntPtr bufDocumentProperties, int lColumnNumber)
        {
            // Numeric values are returned as decimal text, so every property type can go into an
            // XML attribute.
            return ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(bufDocumentProperties, lColumnNumber, 0).ToString();
        }

        internal string GetProjectWiseAttributeValue(IntPtr bufDocumentProperties, LORRATIXDataType pwdtDataType, int lPropertyColumn)
        {
            string sAttributeValue;

            // Chooses the reader by data type. GUIDs are formatted with braces, as
            // {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}, and any other type gives an empty string.
            switch (pwdtDataType)
            {
                case LORRATIXDataType.NUMERIC:
                    sAttributeValue = GetProjectWiseNumericAttribute(bufDocumentProperties, lPropertyColumn);
                    break;
                case LORRATIXDataType.STRING:
                    sAttributeValue = GetProjectWiseStringAttribute(bufDocumentProperties, lPropertyColumn);
                    break;
                case LORRATIXDataType.GUID:
                    sAttributeValue = (GetProjectWiseGuidAttribute(bufDocumentProperties, lPropertyColumn).ToString("B"));
                    break;
                default:
                    sAttributeValue = "";
                    break;
            }

            return sAttributeValue;
        }
        /// <summary>
        /// True only strictly between 2 and 15 minutes after the start of the login period. At 5
        /// minutes it is true, at 1 or 16 minutes it is false, and before any login it is false.
        /// </summary>
        internal bool PreventLogging()
        {
            return _lastLoggedIn > DateTime.MinValue && _preventLogging>0 && (DateTime.Now - _lastLoggedIn).TotalMinutes < _preventLogging && (DateTime.Now - _lastLoggedIn).TotalMinutes > 2;
        }
        #endregion
        #region private methods
        /// <summary>
        /// Climbs from folderId through PARENTID links while the selected project's TYPE is 0, and
        /// returns the name of the first project whose type is not 0. For example, a type-0 folder
        /// under a project of another type gives that project's name.
        /// </summary>
        internal String GetProjectName(int folderId)
        {
            string path;
            int folderFormat = 0;
            path = "";
            do
            {
                // When a project cannot be selected as exactly one row, the last name read is
                // returned, or an empty string if the very first select fails.
                if (ProjectWiseAPI.aaApi_SelectProject(folderId) != 1)
                {
                    break;
                }

                path = ProjectWiseAPI.aaApi_GetProjectStringProperty((int)AADMSPROJ.NAME, 0);
                folderFormat = ProjectWiseAPI.aaApi_GetProjectNumericProperty((int)AADMSPROJ.TYPE, 0);
                folderId = ProjectWiseAPI.aaApi_GetProjectNumericProperty((int)AADMSPROJ.PARENTID, 0);
            }
            while (folderFormat == 0);
            return path;
        }

        /// <summary>
        /// Maps the transaction hook to its ACTIONTYPE text. SAVE, CHECKIN and any hook not listed
        /// fall through to UNKNOWN.
        /// </summary>
        internal String GetProjectWiseActionType(int hook)
        {
            String action = "UNKNOWN";
            switch (hook)
            {
                case (int)LORRATIXTransactionType.CHECKOUT:
                    action = "CHECKOUT";
                    break;
                case (int)LORRATIXTransactionType.COPYOUT:
                    action = "COPYOUT";
                    break;
                case (int)LORRATIXTransactionType.EXPORT:
                    action = "EXPORT";
                    break;
                case (int)LORRATIXTransactionType.REFRESH:
                    action = "REFRESH";
                    break;
                case (int)LORRATIXTransactionType.SAVE:
                case (int)LORRATIXTransactionType.CHECKIN:
                default:
                    break;
            }
            return action;
        }

        internal void AddProjectWiseXMLPropertyNode(ProjectWiseXML xml, XmlNode parent, String node, String property, String value)
        {
            // An empty property name adds nothing, while an empty value still produces a node.
            if (property != "")
            {
                XmlNode curProp = xml.AddNode(parent, node);
                xml.AddAttribute(curProp, "Name", property);
                xml.AddAttribute(curProp, "Value", value);
            }
        }

        /// <summary>
        /// Writes one FolderProp node per folder property. For environment, state, storage,
        /// workflow and workspace profile, it writes the id and then selects that object to add its
        /// name from row 0.
        /// </summary>
        internal void CreateFolderXMLSection(IntPtr folderPropBuffer, ref ProjectWiseXML xml, XmlNode folderPropXML)
        {
            AddProjectWiseXMLPropertyNode(xml, folderPropXML, "FolderProp", "PROJ_PROP_CODE",
                                          GetProjectWiseAttributeValue(folderPropBuffer, LORRATIXDataType.STRING, (int)AADMSPROJ.CODE));
            AddProjectWiseXMLPropertyNode(xml, folderPropXML, "FolderProp", "PROJ_PROP_DESC",
                                          GetProjectWiseAttributeValue(folderPropBuffer, LORRATIXDataType.STRING, (int)AADMSPROJ.DESC));
            string envId = GetProjectWiseAttributeValue(folderPropBuffer, LORRATIXDataType.NUMERIC, (int)AADMSPROJ.ENVID);
            AddProjectWiseXMLPropertyNode(xml, folderPropXML, "FolderProp", "PROJ_PROP_ENVIRONMENTID", 
                                          envId);
            // Int32.Parse receives the numeric attribute's own ToString output, so it parses the
            // same number back.
            ProjectWiseAPI.aaApi_SelectEnv(Int32.Parse(envId));
            AddProjectWiseXMLPropertyNode(xml, folderPropXML, "FolderProp", "PROJ_PROP_ENVIRONMENTNAME",
                                          ProjectWiseAPI.aaApi_GetEnvStringProperty((int)AADMSENV.NAME, 0));
            AddProjectWiseXMLPropertyNode(xml, folderPropXML, "FolderProp", "PROJ_PROP_ID",
                                          GetProjectWiseAttributeValue(folderPropBuffer, LORRATIXDataType.NUMERIC, (int)AADMSPROJ.ID));
            AddProjectWiseXMLPropertyNode(xml, folderPropXML, "FolderProp", "PROJ_PROP_NAME",
                                          GetProjectWiseAttributeValue(folderPropBuffer, LORRATIXDataType.STRING, (int)AADMSPROJ.NAME));
            AddProjectWiseXMLPropertyNode(xml, folderPropXML, "FolderProp", "PROJ_PROP_PROJGUID",
                                          GetProjectWiseAttributeValue(folderPropBuffer, LORRATIXDataType.GUID, (int)AADMSPROJ.PROJECTGUID));
            string stateId = GetProjectWiseAttributeValue(folderPropBuffer, LORRATIXDataType.NUMERIC, (int)AADMSPROJ.STATEID);
            AddProjectWiseXMLPropertyNode(xml, folderPropXML, "FolderProp", "PROJ_PROP_STATEID", stateId);
            ProjectWiseAPI.aaApi_SelectState(Int32.Parse(stateId));
            AddProjectWiseXMLPropertyNode(xml, folderPropXML, "FolderProp", "PROJ_PROP_STATENAME",
                                          ProjectWiseAPI.aaApi_GetStateStringProperty((int)AADMSSTATE.NAME, 0));
            string storageId = GetProjectWiseAttributeValue(folderPropBuffer, LORRATIXDataType.NUMERIC, (int)AADMSPROJ.STORAGEID);
            AddProjectWiseXMLPropertyNode(xml, folderPropXML, "FolderProp", "PROJ_PROP_STORAGEID", storageId);
            ProjectWiseAPI.aaApi_SelectStorage(Int32.Parse(storageId));
            AddProjectWiseXMLPropertyNode(xml, folderPropXML, "FolderProp", "PROJ_PROP_STORAGENAME",
                                          ProjectWiseAPI.aaApi_GetStorageStringProperty((int)AADMSSTORAGE.NAME, 0));
            AddProjectWiseXMLPropertyNode(xml, folderPropXML, "FolderProp", "PROJ_PROP_TYPE",
                                          GetProjectWiseAttributeValue(folderPropBuffer, LORRATIXDataType.NUMERIC, (int)AADMSPROJ.TYPE));
            string workflowId = GetProjectWiseAttributeValue(folderPropBuffer, LORRATIXDataType.NUMERIC, (int)AADMSPROJ.WORKFLOW);
            AddProjectWiseXMLPropertyNode(xml, folderPropXML, "FolderProp", "PROJ_PROP_WORKFLOWID", workflowId);
            ProjectWiseAPI.aaApi_SelectWorkflow(Int32.Parse(workflowId));
            AddProjectWiseXMLPropertyNode(xml, folderPropXML, "FolderProp", "PROJ_PROP_WORKFLOWNAME",
                                          ProjectWiseAPI.aaApi_GetWorkflowStringProperty((int)AADMSWORKFLOW.NAME, 0));
            string wspId = GetProjectWiseAttributeValue(folderPropBuffer, LORRATIXDataType.NUMERIC, (int)AADMSPROJ.WSPID);
            AddProjectWiseXMLPropertyNode(xml, folderPropXML, "FolderProp", "PROJ_PROP_WSPACEPROFID", wspId);
            // The workspace profile comes back as a data buffer, which is freed once its name has
            // been read.
            IntPtr bufWSProf = ProjectWiseAPI.aaApi_SelectWorkspaceProfile(Int32.Parse(wspId));
            AddProjectWiseXMLPropertyNode(xml, folderPropXML, "FolderProp", "PROJ_PROP_WSPACEPROFNAME",
                                          ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(bufWSProf, (int)AADMSWSTYPEPROF.NAME, 0));
            ProjectWiseAPI.aaApi_DmsDataBufferFree(bufWSProf);
        }

        /// <summary>
        /// Same pattern for the document: DocProp nodes from the buffer, where the ids for
        /// application, department, state, storage, workflow and workspace profile are each
        /// followed by the selected object's name.
        /// </summary>
        internal void CreateDocumentXMLSection(IntPtr docPropBuffer, ProjectWiseXML xml, XmlNode docPropNode)
        {
            string AppId = GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.NUMERIC, (int)AADMSDOC.APPID);
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_APPLICATIONID", AppId);
            ProjectWiseAPI.aaApi_SelectApplication(Int32.Parse(AppId));
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_APPLICATIONNAME",
                                          ProjectWiseAPI.aaApi_GetApplicationStringProperty((int)AADMSAPP.NAME, 0));
            string depId = GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.NUMERIC, (int)AADMSDOC.DEPID);
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_DEPARTMENTID", depId);
            ProjectWiseAPI.aaApi_SelectDepartment(Int32.Parse(depId));
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_DEPARTMENTNAME",
                                          ProjectWiseAPI.aaApi_GetDepartmentStringProperty((int)AADMSDEPART.NAME, 0));
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_DESC",
                                          GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.STRING, (int)AADMSDOC.DESC));
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_DMSSTATUS",
                                          GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.STRING, (int)AADMSDOC.DMSSTATUS));
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_DOCGUID",
                                          GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.GUID, (int)AADMSDOC.DOCUMENTGUID));
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_FILE_REVISION",
                                          GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.STRING, (int)AADMSDOC.FILEREVISION));
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_FILENAME",
                                           GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.STRING, (int)AADMSDOC.FILENAME));
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_FILETYPE",
                                          GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.NUMERIC, (int)AADMSDOC.EXTAPP));
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_ID",
                                          GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.NUMERIC, (int)AADMSDOC.ID));
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_ITEMTYPE",
                                          GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.NUMERIC, (int)AADMSDOC.TYPE));
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_NAME",
                                          GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.STRING, (int)AADMSDOC.FILENAME_NATIVE_CODEPAGE));
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_ORIGGUID",
                                          GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.GUID, (int)AADMSDOC.ORIGDOCUMENTGUID));
            string projId = GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.NUMERIC, (int)AADMSDOC.PROJECTID);
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_PROJECTID", projId);
            // A ProjectWiseProject built from the document's project id supplies the project name,
            // the folder path and the braced project GUID.
            var prj = new ProjectWiseProject(this, Convert.ToInt32(projId));
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_PROJECTNAME", prj.Name);
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_FOLDER_PATH", prj.FullPath);
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_PROJGUID", prj.ProjectGuid.ToString("B"));
            string stateId = GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.NUMERIC, (int)AADMSDOC.STATEID);
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_STATEID", stateId);
            ProjectWiseAPI.aaApi_SelectState(Int32.Parse(stateId));
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_STATENAME", 
                                          ProjectWiseAPI.aaApi_GetStateStringProperty((int)AADMSSTATE.NAME, 0));
            string storageId = GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.NUMERIC, (int)AADMSDOC.STORAGEID);
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_STORAGEID", storageId);
            ProjectWiseAPI.aaApi_SelectStorage(Int32.Parse(storageId));
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_STORAGENAME",
                                          ProjectWiseAPI.aaApi_GetStorageStringProperty((int)AADMSSTORAGE.NAME, 0));
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_URL_NAME",
                                          GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.STRING, (int)AADMSDOC.EXTERNALID));
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_VERSION",
                                          GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.STRING, (int)AADMSDOC.VERSION));
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_VERSIONNO",
                                          GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.NUMERIC, (int)AADMSDOC.VERSIONNO));
            string workflowId = GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.NUMERIC, (int)AADMSDOC.WORKFLOWID);
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_WORKFLOWID", workflowId);
            ProjectWiseAPI.aaApi_SelectWorkflow(Int32.Parse(workflowId));
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_WORKFLOWNAME", 
                                          ProjectWiseAPI.aaApi_GetWorkflowStringProperty((int)AADMSWORKFLOW.NAME, 0));
            string wspId = GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.NUMERIC, (int)AADMSDOC.WSPID);
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_WSPACEPROFID", wspId);
            IntPtr bufWSProf = ProjectWiseAPI.aaApi_SelectWorkspaceProfile(Int32.Parse(wspId));
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_WSPACEPROFNAME",
                                          ProjectWiseAPI.aaApi_DmsDataBufferGetStringProperty(bufWSProf, (int)AADMSWSTYPEPROF.NAME, 0));
            ProjectWiseAPI.aaApi_DmsDataBufferFree(bufWSProf);
            string createdBy = GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.NUMERIC, (int)AADMSDOC.CREATEDBY);
            // User ids are turned into names by getUserFromId, and dates are written in the string
            // form the API returns.
            String createdByUser = getUserFromId(createdBy);
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_CREATEDBY", createdByUser);
            
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_CREATED_DATE",
                                           GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.STRING, (int)AADMSDOC.CREATEDDATE));

            string fileUpdatedBy = GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.NUMERIC, (int)AADMSDOC.FILEUPDATEDBY);
            String fileUpdatedByUser = getUserFromId(fileUpdatedBy);
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_FILEUPDATEDBY", fileUpdatedByUser);
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_FILEUPDATED_DATE",
                                           GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.STRING, (int)AADMSDOC.FILEUPDATEDDATE));

            string updatedBy = GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.NUMERIC, (int)AADMSDOC.UPDATEDBY);
            String updatedByUser = getUserFromId(updatedBy);
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_UPDATEDBY", updatedByUser);
            AddProjectWiseXMLPropertyNode(xml, docPropNode, "DocProp", "DOC_PROP_UPDATED_DATE",
                                           GetProjectWiseAttributeValue(docPropBuffer, LORRATIXDataType.STRING, (int)AADMSDOC.UPDATEDDATE));
        }

        /// <summary>
        /// Non-numeric text gives Unknown. Id 0, or an id that does not select exactly one user,
        /// gives an empty string. For example, 0 gives an empty string and abc gives Unknown.
        /// </summary>
        private String getUserFromId(String propValue)
        {
            int result = -1;
            if (!int.TryParse(propValue, out result))
                return "Unknown";
            if (result != 0)
            {
                if (ProjectWiseAPI.aaApi_SelectUser(result) == 1)
                {
                    return ProjectWiseAPI.aaApi_GetUserStringProperty((int)AADMSUSER.SYSNAME, 0);
                }
            }
            return "";
        }

        internal void FreeDocument(ProjectWiseDocument doc)
        {
            // Frees the document for the current user, as reported by GetCurrentUserId, which also
            // runs Relogin. Failure throws.
            if (!ProjectWiseAPI.aaApi_FreeDocument(doc.ProjectID,
                                                   doc.DocumentID, GetCurrentUserId()))
            {
                throw new Exception(String.Format("ProjectWiseAPI.aaApi_FreeDocument failed for [{0}/{1}]: {2}",
                                                   doc.ProjectID,
                                                   doc.DocumentID, GetCurrentUserId()));
            }
        }

        internal void CreateProjectXMLSection(IntPtr projectPropBuffer, ProjectWiseXML xml, XmlNode projectPropNode)
        {
            int instanceId;
            int propLength = 0;
            int AttrID = -1;
            int Order = -1;
            int Query = -1;
            int PID = -1;
            int Type = -1;
            IntPtr bufInstace = IntPtr.Zero;

            // Room for values of up to 1024 characters and names of up to 256, matching the sizes
            // passed to the API calls below.
            StringBuilder propValue = new StringBuilder(1024);
            StringBuilder propName = new StringBuilder(256);

            // Loads the project's component instance from its class id and instance id. One
            // ProjProp node is then added for each attribute whose name and value can both be read
            // as text.
            instanceId = ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(projectPropBuffer, (int)AADMSPROJ.COMPONENT_INSTANCEID, 0);
            bufInstace = ProjectWiseAPI.aaOApi_LoadInstanceByIds(ProjectWiseAPI.aaApi_DmsDataBufferGetNumericProperty(projectPropBuffer, (int)AADMSPROJ.COMPONENT_CLASSID, 0), instanceId, 0);
            // The instance is freed inside this branch, after the attribute loop.
            if (ProjectWiseAPI.aaOApi_GetInstanceNumAttrs(bufInstace, 0, 1, ref propLength))
            {
                for (Int32 i = 0; i < propLength; i++)
                {
                    if (ProjectWiseAPI.aaOApi_GetInstanceAttrId(bufInstace, i, 0, 1, ref AttrID, ref Order, ref Query, ref PID, ref Type))
                    {
                        IntPtr bufAttr = IntPtr.Zero;
                        bufAttr = ProjectWiseAPI.aaOApi_FindAttributePtr(AttrID);
                        // An attribute is skipped when its definition is not found or its name
                        // cannot be read.
                        if (bufAttr != IntPtr.Zero && ProjectWiseAPI.aaOApi_GetAttributeStringProperty(bufAttr, (int)OAATTR.AATTR_NAME, propName, 256))
                        {
                            // A value that cannot be converted to a string also skips the
                            // attribute.
                            if (ProjectWiseAPI.aaOApi_GetInstanceAttrValueToType(bufInstace, AttrID, 0, propValue, (int)LORRATIXDataType.STRING))
                            {
                                AddProjectWiseXMLPropertyNode(xml, projectPropNode, "ProjProp", propName.ToString(), propValue.ToString());
                            }
                        }
                    }
                }
                ProjectWiseAPI.aaOApi_FreeInstance(bufInstace);
            }
        }

        internal void CreateRelationshipsXMLSection(IntPtr docPropertiesBuffer, ProjectWiseXML xml, XmlNode relationshipsNode)
        {
            int result;
            IntPtr bufFamilyTreeDocs, bufFamilyTreeDoc;
            XmlNode docRel;
            String prjId;
            
            // Uses the document's GUID to select its reference set. Each referenced document
            // becomes a Child_Properties node carrying its braced GUID.
            Guid docId = ProjectWiseAPI.aaApi_DmsDataBufferGetGuidProperty(docPropertiesBuffer, (int)AADMSDOC.DOCUMENTGUID, 0);
            bufFamilyTreeDocs = ProjectWiseAPI.aaApi_GUIDSelectSetReferencesDataBuffer(ref docId);
            result = ProjectWiseAPI.aaApi_DmsDataBufferGetCount(bufFamilyTreeDocs);

            for (int i = 0; i < result; i++)
            {
                Guid docGuid = ProjectWiseAPI.aaApi_DmsDataBufferGetGuidProperty(bufFamilyTreeDocs, (int)AADMSREF.REF_DOCUMENTGUID, i);
                docRel = xml.AddNode(relationshipsNode, "Child_Properties");
                xml.AddAttribute(docRel, "Guid", docGuid.ToString("B"));
                // Each referenced document's buffer is read for file name, name, description and
                // project, then freed before the next one.
                bufFamilyTreeDoc = ProjectWiseAPI.aaApi_GUIDSelectDocumentDataBuffer(ref docGuid);
                AddProjectWiseXMLPropertyNode(xml, docRel, "ChildProp", "DOC_PROP_FILENAME",
                                              GetProjectWiseAttributeValue(bufFamilyTreeDoc, LORRATIXDataType.STRING, (int)AADMSDOC.FILENAME));
                AddProjectWiseXMLPropertyNode(xml, docRel, "ChildProp", "DOC_PROP_NAME",
                                              GetProjectWiseAttributeValue(bufFamilyTreeDoc, LORRATIXDataType.STRING, (int)AADMSDOC.FILENAME_NATIVE_CODEPAGE));
                AddProjectWiseXMLPropertyNode(xml, docRel, "ChildProp", "DOC_PROP_DESC",
                                              GetProjectWiseAttributeValue(bufFamilyTreeDoc, LORRATIXDataType.STRING, (int)AADMSDOC.DESC));
                prjId = GetProjectWiseAttributeValue(bufFamilyTreeDoc, LORRATIXDataType.NUMERIC, (int)AADMSDOC.PROJECTID);
                // The project id text becomes a ProjectWiseProject, which supplies the name and
                // folder path.
                var prj = new ProjectWiseProject(this, Convert.ToInt32(prjId));
                AddProjectWiseXMLPropertyNode(xml, docRel, "ChildProp", "DOC_PROP_PROJECTID", prjId);
                AddProjectWiseXMLPropertyNode(xml, docRel, "ChildProp", "DOC_PROP_PROJECTNAME", prj.Name);
                AddProjectWiseXMLPropertyNode(xml, docRel, "ChildProp", "PROJECT_FOLDER_PATH", prj.FullPath);
                ProjectWiseAPI.aaApi_DmsDataBufferFree(bufFamilyTreeDoc);
            }
            // The reference set buffer is freed after the loop.
            ProjectWiseAPI.aaApi_DmsDataBufferFree(bufFamilyTreeDocs);
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Method for unloading the ProjectWise API.
        /// </summary>
        public void Dispose()
        {
            // Only uninitialises the API. It calls no Logout variant and does not reset this
            // instance's fields.
            ProjectWiseAPI.aaApi_Uninitialize();
        }
        #endregion
    }
}
