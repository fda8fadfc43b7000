/*
 * Loads the connection-client API assembly from the bin folder under the path that
 * ProjectWiseWrapper.GetProjectWisePath returns, creates its ConnectClientAPI type by name, and
 * then calls that object only through reflection, so this project needs no compile-time reference
 * to the assembly. The constructor is the only place the instance is set; if the DLL is missing,
 * fails to load or throws, _instance stays null and Initialized reports false. Every wrapper
 * method checks _instance first and turns a null instance or any failure during the call into a
 * neutral result, either an empty string or false. Only the token method logs such failures,
 * through the callback passed in.
 */
using System;
using System.Reflection;

namespace ProjectWiseBridge
{
    public class ConnectionClientAPIUtils
    {
        private object _instance = null;

        public ConnectionClientAPIUtils(Action<string, bool> log)
        {
            try
            {
                // Path
                var pwPath = ProjectWiseWrapper.GetProjectWisePath();
                log?.Invoke("ProjectWise Path: " + pwPath, false);

                // DLL
                var dllPath = System.IO.Path.Combine(pwPath, @"bin\Bentley.Connect.Client.API.dll");
                // A missing DLL is logged and ends construction quietly, leaving _instance null
                // rather than throwing.
                if (!System.IO.File.Exists(dllPath))
                {
                    log?.Invoke("Connection client path doesn't exist: " + dllPath, false);
                    return;
                }

                log?.Invoke("Loading connection client: " + dllPath, false);
                var assm = Assembly.LoadFrom(System.IO.Path.Combine(pwPath, @"bin\Bentley.Connect.Client.API.dll"));
                if (assm == null)
                {
                    log?.Invoke("Failure to load assembly: " + dllPath, false);
                    return;
                }

                // CreateInstance looks the type up by its full name and uses its public
                // parameterless constructor; if the type is not found it returns null, which also
                // leaves Initialized false.
                _instance = assm.CreateInstance("Bentley.Connect.Client.API.V1.ConnectClientAPI");
            }
            catch (Exception e)
            {
                // Any exception during load or creation is swallowed after logging, so callers
                // must check Initialized rather than catch.
                log?.Invoke(string.Format("Error connecting to IMS Connection Client: {0}\n{1}", e.Message, e.StackTrace), false);
                if (e.InnerException != null)
                {
                    log?.Invoke("==> Inner: " + e.InnerException.GetType().Name + ": " + e.InnerException.Message, false);
                }

                log?.Invoke(e.StackTrace, false);
            }
        }

        public bool Initialized
        {
            get
            {
                return _instance != null;
            }
        }

        public string GetBuddiUrl(string sUrlCode)
        {
            if (_instance != null)
            {
                try
                {
                    Object[] sParams = new Object[] { sUrlCode };
                    // GetMethod is given the string parameter type so that only the overload
                    // taking a single string is matched.
                    return (string)_instance.GetType().GetMethod("GetBuddiUrl", new Type[] { typeof(string) }).Invoke(_instance, sParams);
                }
                catch (Exception)
                {
                }
            }

            return string.Empty;
        }

        public string GetDefaultUsername()
        {
            if (_instance != null)
            {
                try
                {
                    return (string)_instance.GetType().GetMethod("GetDefaultUsername").Invoke(_instance, null);
                }
                catch (Exception)
                {
                }
            }

            return string.Empty;
        }

        public string GetSerializedDelegateSecurityToken(string sRelyingParty, Action<string, bool> log)
        {
            if (_instance != null)
            {
                try
                {
                    Object[] sParams = new Object[] { sRelyingParty };
                    return (string)_instance.GetType().GetMethod("GetSerializedDelegateSecurityToken").Invoke(_instance, sParams);
                }
                catch (Exception e)
                {
                    log?.Invoke(string.Format("Error Aquiring to IMS Connection Client User Token: {0}\n{1}", e.Message, e.StackTrace), false);
                    if (e.InnerException != null)
                    {
                        log?.Invoke("==> Inner: " + e.InnerException.GetType().Name + ": " + e.InnerException.Message, false);
                    }

                    log?.Invoke(e.StackTrace, false);
                }
            }

            return string.Empty;
        }

        public bool IsLoggedIn()
        {
            if (_instance != null)
            {
                try
                {
                    // A null or non-boolean result makes the cast throw, which the catch below
                    // turns into "not logged in".
                    return (bool)_instance.GetType().GetMethod("IsLoggedIn").Invoke(_instance, null);
                }
                catch (Exception)
                {
                }
            }

            return false;
        }
    }
}
