using System;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using Dalrafen.Tasks.Helpers;
using log4net;


namespace Telsavia.Tasks
{
	public static class RetryManager
	{
		private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Static, so it is shared by all callers and threads. Any successful call resets it to 0.
		/// </summary>
		private static int _recentExceptions = 0;

		private static string _token;

		/// <summary>
		/// The first argument must be the service token, because an expired-token fault overwrites
		/// arguments[0], in the caller's own array. Attempts total numRetries + 1, plus one more
		/// each for the second and third token failures. For example, numRetries 1 with repeated
		/// token faults gives 4 attempts.
		/// </summary>
		public static object AttemptCallWithRetry(int numRetries, int waitBetweenRetries, Delegate operation, params object[] arguments)
		{
			if (operation == null)
			{
				throw new ArgumentNullException("operation");
			}

			object returnObject = null;
			int tokenretries = 0;

			do
			{
				try
				{
					// DynamicInvoke wraps the target's exceptions in TargetInvocationException.
					// This is why the token check recurses into InnerException and the final throw
					// unwraps it.
					returnObject = operation.DynamicInvoke(arguments);
					_recentExceptions = 0;
					return returnObject;
				}
				catch (Exception ex)
				{
					if (isAnExpiredTokenException(ex))
					{
						log.Info("Our token has expired. Regenerating and Retrying...");

						if (tokenretries == 0)
						{
							_token = SecurityHelper.GenerateServiceToken();
						}

						if (tokenretries == 1)
						{
							// so the first retry failed, is there some time synchronization issue between this computer and the one issuing the token?
							log.Info("Second retry: perhaps the clocks are not synchronized?");
							numRetries++;       // make sure we try once more within the extra 2 minutes provided

							// and regenerate the token with 1 min of leeway on either side
							_token = SecurityHelper.GenerateServiceToken(+1);
						}

						if (tokenretries == 2)
						{
							// so the first retry failed, is there some time synchronization issue between this computer and the one issuing the token?
							log.Info("Third retry: perhaps the clocks are not synchronized still?");
							numRetries++;       // make sure we try once more within the extra 2 minutes provided

							// and regenerate the token with 1 min of leeway on either side
							_token = SecurityHelper.GenerateServiceToken(-1);
						}

						arguments[0] = _token;
						tokenretries++;
					}
					else
					{
						_recentExceptions++;
						log.Error("An error occured during: " + operation.Method?.ToString() + " recent exception count: " + _recentExceptions, ex);
					}

					// Once retries are used up, the target's own exception is thrown when it was
					// wrapped, so callers see its real type.
					if (numRetries <= 0)
					{
						// sometimes the InnerException is really what we care about. ie. since this is used when OLE_INITIALIZE
						// has not been set several Autodesk.Revit.Exceptions can be thrown. The actual meat is inside though.
						if (ex is System.Reflection.TargetInvocationException && ex.InnerException != null)
						{
							throw ex.InnerException;
						}

						throw;
					}

					// we're going to retry the call
					Thread.Sleep(waitBetweenRetries);
					log.Info("Retrying: " + operation.Method?.ToString());
				}
			} while (numRetries-- > 0);

			return returnObject;
		}

		private static bool isAnExpiredTokenException(Exception ex)
		{
			log.Info("Examining Exception to see if it is an invalid service token:" + ex.GetType().Name + ":" + ex.Message);

			// Matches any FaultException at any nesting depth whose message contains this text,
			// ignoring case.
			if (ex is FaultException && ex.Message.ToUpper().Contains("INVALID SERVICE TOKEN"))
			{
				return true;
			}

			if (ex.InnerException != null)
			{
				return isAnExpiredTokenException(ex.InnerException); // recursion never hurt_
			}
			return false;
		}
	}
}
