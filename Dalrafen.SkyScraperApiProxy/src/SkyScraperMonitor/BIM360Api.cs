/*
 * Wraps a log4net ILog so each log call either goes to the wrapped logger or, when a delegate is
 * supplied, is turned into one string and handed to that delegate instead. Every overload that can
 * reach the delegate first checks the wrapped logger's Is...Enabled flag, so the delegate only
 * gets messages that logger's level settings would let through. The delegate also receives a flag
 * that is false for debug output and InfoInLogsOnly, and true for every other level. A concurrent
 * dictionary lets InfoHideMultiples write each distinct message only once. BIM360Api itself
 * carries only an enum of SSL/TLS protocol values.
 */
using System;
using System.Collections.Generic;
using log4net;
using Dalrafen.OAuth;
using Dalrafen.SkyScraperMonitor.Models;
using Dalrafen.SkyScraperMonitor.Utils;

namespace Dalrafen.SkyScraperMonitor
{
    /// <summary>
    /// Holds only the nested protocol enum below; it has no members of its own.
    /// </summary>
    public class BIM360Api
    {
        /// <summary>
        /// Each value equals the member of the same name in System.Net.SecurityProtocolType, so an
        /// int or a cast can move between the two types without a lookup table.
        /// </summary>
        public enum SecurityProtocolTypeInt
        {
            Ssl3 = 48,
            Tls = 192,
            Tls11 = 768,
            Tls12 = 3072,
            Tls13 = 12288,
        }
    }

    /// <summary>
    /// Implements ILog by delegating to a wrapped log4net logger. Each leveled method follows one
    /// pattern: check the level on the wrapped logger, then send to _logExt if it is set, otherwise
    /// to _log.
    /// </summary>
    public class Log4NetExt : ILog
    {
        /// <summary>
        /// Wrapped logger; it supplies every Is...Enabled flag and the Logger property, even when
        /// output is redirected.
        /// </summary>
        private readonly ILog _log;
        /// <summary>
        /// Optional redirect target. Whenever this is non-null, the matching _log method is not
        /// called at all, so the message does not reach log4net's appenders.
        /// </summary>
        private Action<string, bool> _logExt;
        private bool _infoIsHiddenInLogs;

        /// <summary>
        /// Maps each message already written by InfoHideMultiples to the UTC time it was last
        /// requested; nothing in this class removes entries.
        /// </summary>
        private System.Collections.Concurrent.ConcurrentDictionary<string, DateTime> _delayedStrings = new System.Collections.Concurrent.ConcurrentDictionary<string, DateTime>();

        public Log4NetExt(ILog defaultLogger)
        {
            _log = defaultLogger;
        }
        /// <summary>
        /// Chains to the one-argument constructor so _log is set before the redirect delegate is
        /// stored.
        /// </summary>
        public Log4NetExt(ILog defaultLogger, Action<string, bool> logExt, bool infoIsHiddenInLogs = true)
            :this(defaultLogger)
        {
            _logExt = logExt;
            _infoIsHiddenInLogs = infoIsHiddenInLogs;
        }

        /// <summary>
        /// Set-only, and it can be changed at any time; later calls use the new value, and
        /// assigning null sends output back to the wrapped logger.
        /// </summary>
        public Action<string, bool> OverridenLogFunction {
            set
            {
                _logExt = value;
            }
        }

        public bool IsDebugEnabled => _log.IsDebugEnabled;

        public bool IsInfoEnabled => _log.IsInfoEnabled;

        public bool IsWarnEnabled => _log.IsWarnEnabled;

        public bool IsErrorEnabled => _log.IsErrorEnabled;

        public bool IsFatalEnabled => _log.IsFatalEnabled;

        /// <summary>
        /// Casts the wrapped logger to ILoggerWrapper, so an ILog that does not implement it throws
        /// InvalidCastException here.
        /// </summary>
        public log4net.Core.ILogger Logger => ((log4net.Core.ILoggerWrapper)_log).Logger;

        /// <summary>
        /// The delegate's second argument is false for every Debug overload.
        /// </summary>
        public void Debug(object message)
        {
            if (IsDebugEnabled)
            {
                doDiagnostics(message);
                if (_logExt != null)
                {
                    // Only the two Debug(object...) overloads add the "[B360]" prefix; DebugFormat
                    // and the other levels pass the text unchanged.
                    _logExt($"[B360] {message}", false);
                }
                else
                {
                    _log.Debug(message);
                }
            }

        }

        public void Debug(object message, Exception exception)
        {
            if (IsDebugEnabled)
            {
                doDiagnostics(message, exception);
                if (_logExt != null)
                {
                    // The delegate gets only the exception's Message, not its type or stack trace.
                    // For example, message "Upload failed" and exception message "Timeout" become
                    // "[B360] Upload failed. Details: Timeout".
                    _logExt($"[B360] {message}. Details: {exception.Message}", false);
                }
                else
                {
                    _log.Debug(message, exception);
                }
            }
        }

        /// <summary>
        /// string.Format runs before either branch, so a format string that needs more arguments
        /// than it is given throws FormatException even when the wrapped logger would have handled
        /// it.
        /// </summary>
        public void DebugFormat(string format, params object[] args)
        {
            if (IsDebugEnabled)
            {
                doDiagnostics(string.Format(format, args));
                if (_logExt != null)
                {
                    _logExt(string.Format(format, args), false);
                }
                else
                {
                    _log.DebugFormat(format, args);
                }
            }
        }

        public void DebugFormat(string format, object arg0)
        {
            if (IsDebugEnabled)
            {
                doDiagnostics(string.Format(format, arg0));
                if (_logExt != null)
                {
                    _logExt(string.Format(format, arg0), false);
                }
                else
                {
                    _log.DebugFormat(format, arg0);
                }
            }
        }

        public void DebugFormat(string format, object arg0, object arg1)
        {
            if (IsDebugEnabled)
            {
                doDiagnostics(string.Format(format, arg0, arg1));
                if (_logExt != null)
                {
                    _logExt(string.Format(format, arg0, arg1), false);
                }
                else
                {
                    _log.DebugFormat(format, arg0, arg1);
                }
            }
        }

        public void DebugFormat(string format, object arg0, object arg1, object arg2)
        {
            if (IsDebugEnabled)
            {
                doDiagnostics(string.Format(format, arg0, arg1, arg2));
                if (_logExt != null)
                {
                    _logExt(string.Format(format, arg0, arg1, arg2), false);
                }
                else
                {
                    _log.DebugFormat(format, arg0, arg1, arg2);
                }
            }
        }

        /// <summary>
        /// The IFormatProvider overloads at every level skip the level check and the delegate, and
        /// always go straight to the wrapped logger.
        /// </summary>
        public void DebugFormat(IFormatProvider provider, string format, params object[] args)
        {
            _log.DebugFormat(provider, format, args);
        }

        /// <summary>
        /// Error, Warn, Fatal and Info output reaches the delegate with true as the second
        /// argument.
        /// </summary>
        public void Error(object message)
        {
            if (IsErrorEnabled)
            {
                doDiagnostics(message);
                if (_logExt != null)
                {
                    _logExt(message.ToString(), true);
                }
                else
                {
                    _log.Error(message);
                }
            }
        }

        public void Error(object message, Exception exception)
        {
            if (IsErrorEnabled)
            {
                doDiagnostics(message, exception);
                if (_logExt != null)
                {
                    // Unlike Debug, no "[B360]" prefix is added; the message and the exception
                    // text are joined with ". Details: ".
                    _logExt($"{message}. Details: {exception.Message}", true);
                }
                else
                {
                    _log.Error(message, exception);
                }
            }
        }

        public void ErrorFormat(string format, params object[] args)
        {
            if (IsErrorEnabled)
            {
                doDiagnostics(string.Format(format, args));
                if (_logExt != null)
                {
                    _logExt(string.Format(format, args), true);
                }
                else
                {
                    _log.ErrorFormat(format, args);
                }
            }
        }

        public void ErrorFormat(string format, object arg0)
        {
            if (IsErrorEnabled)
            {
                doDiagnostics(string.Format(format, arg0));
                if (_logExt != null)
                {
                    _logExt(string.Format(format, arg0), true);
                }
                else
                {
                    _log.ErrorFormat(format, arg0);
                }
            }
        }

        public void ErrorFormat(string format, object arg0, object arg1)
        {
            if (IsErrorEnabled)
            {
                doDiagnostics(string.Format(format, arg0, arg1));
                if (_logExt != null)
                {
                    _logExt(string.Format(format, arg0, arg1), true);
                }
                else
                {
                    _log.ErrorFormat(format, arg0, arg1);
                }
            }
        }

        public void ErrorFormat(string format, object arg0, object arg1, object arg2)
        {
            if (IsErrorEnabled)
            {
                doDiagnostics(string.Format(format, arg0, arg1, arg2));
                if (_logExt != null)
                {
                    _logExt(string.Format(format, arg0, arg1, arg2), true);
                }
                else
                {
                    _log.ErrorFormat(format, arg0, arg1, arg2);
                }
            }
        }

        public void ErrorFormat(IFormatProvider provider, string format, params object[] args)
        {
            _log.ErrorFormat(provider, format, args);
        }

        /// <summary>
        /// Fatal follows the Error pattern, with IsFatalEnabled and true passed to the delegate.
        /// </summary>
        public void Fatal(object message)
        {
            if (IsFatalEnabled)
            {
                doDiagnostics(message);
                if (_logExt != null)
                {
                    _logExt(message.ToString(), true);
                }
                else
                {
                    _log.Fatal(message);
                }
            }
        }

        public void Fatal(object message, Exception exception)
        {
            if (IsFatalEnabled)
            {
                doDiagnostics(message, exception);
                if (_logExt != null)
                {
                    _logExt($"{message}. Details: {exception.Message}", true);
                }
                else
                {
                    _log.Fatal(message, exception);
                }
            }
        }

        public void FatalFormat(string format, params object[] args)
        {
            if (IsFatalEnabled)
            {
                doDiagnostics(string.Format(format, args));
                if (_logExt != null)
                {
                    _logExt(string.Format(format, args), true);
                }
                else
                {
                    _log.FatalFormat(format, args);
                }
            }
        }

        public void FatalFormat(string format, object arg0)
        {
            if (IsFatalEnabled)
            {
                doDiagnostics(string.Format(format, arg0));
                if (_logExt != null)
                {
                    _logExt(string.Format(format, arg0), true);
                }
                else
                {
                    _log.FatalFormat(format, arg0);
                }
            }
        }

        public void FatalFormat(string format, object arg0, object arg1)
        {
            if (IsFatalEnabled)
            {
                doDiagnostics(string.Format(format, arg0, arg1));
                if (_logExt != null)
                {
                    _logExt(string.Format(format, arg0, arg1), true);
                }
                else
                {
                    _log.FatalFormat(format, arg0, arg1);
                }
            }
        }

        public void FatalFormat(string format, object arg0, object arg1, object arg2)
        {
            if (IsFatalEnabled)
            {
                doDiagnostics(string.Format(format, arg0, arg1, arg2));
                if (_logExt != null)
                {
                    _logExt(string.Format(format, arg0, arg1, arg2), true);
                }
                else
                {
                    _log.FatalFormat(format, arg0, arg1, arg2);
                }
            }
        }

        public void FatalFormat(IFormatProvider provider, string format, params object[] args)
        {
            _log.FatalFormat(provider, format, args);
        }

        /// <summary>
        /// Writes a message through Info the first time this instance sees that exact string.
        /// Repeats only refresh the stored UTC time and write nothing, so for example "Token
        /// expired" sent three times produces one log line.
        /// </summary>
        public void InfoHideMultiples(string message)
        {
            DateTime insertedATime;
            // Lookup is by exact, case-sensitive string, so messages that differ by one character
            // are logged separately.
            if (_delayedStrings.TryGetValue(message, out insertedATime))
            {
                double timeElapsedSince = DateTime.UtcNow.Subtract(insertedATime).TotalSeconds;

                // TryUpdate replaces the time only if it still holds the value just read; if
                // another thread changed it in between, the update is dropped and nothing is
                // logged either way.
                _delayedStrings.TryUpdate(message, DateTime.UtcNow, insertedATime);
            }
            else
            {
                // The entry is added before Info runs, so a message is marked as seen even if the
                // Info level is disabled and nothing is written.
                _delayedStrings.TryAdd(message, DateTime.UtcNow);
                Info(message);
            }
        }

        /// <summary>
        /// Same as Info except that the delegate's second argument is false. Without a delegate it
        /// behaves exactly like Info.
        /// </summary>
        public void InfoInLogsOnly(object message)
        {
            if (IsInfoEnabled)
            {
                doDiagnostics(message);
                if (_logExt != null)
                {
                    _logExt(message.ToString(), false);
                }
                else
                {
                    _log.Info(message);
                }
            }
        }

        /// <summary>
        /// Info, Info with an exception, and every InfoFormat overload pass true to the delegate;
        /// only InfoInLogsOnly passes false.
        /// </summary>
        public void Info(object message)
        {
            if (IsInfoEnabled)
            {
                doDiagnostics(message);
                if (_logExt != null)
                {
                    _logExt(message.ToString(), true);
                }
                else
                {
                    _log.Info(message);
                }
            }
        }

        public void Info(object message, Exception exception)
        {
            if (IsInfoEnabled)
            {
                doDiagnostics(message, exception);
                if (_logExt != null)
                {
                    _logExt($"{message}. Details: {exception.Message}", true);
                }
                else
                {
                    _log.Info(message, exception);
                }
            }
        }

        /// <summary>
        /// The text is formatted twice when a delegate is set, once for doDiagnostics and once for
        /// the delegate, so args whose ToString has side effects run twice.
        /// </summary>
        public void InfoFormat(string format, params object[] args)
        {
            if (IsInfoEnabled)
            {
                doDiagnostics(string.Format(format, args));
                if (_logExt != null)
                {
                    _logExt(string.Format(format, args), true);
                }
                else
                {
                    _log.InfoFormat(format, args);
                }
            }
        }

        public void InfoFormat(string format, object arg0)
        {
            if (IsInfoEnabled)
            {
                doDiagnostics(string.Format(format, arg0));
                if (_logExt != null)
                {
                    _logExt(string.Format(format, arg0), true);
                }
                else
                {
                    _log.InfoFormat(format, arg0);
                }
            }
        }

        public void InfoFormat(string format, object arg0, object arg1)
        {
            if (IsInfoEnabled)
            {
                doDiagnostics(string.Format(format, arg0, arg1));
                if (_logExt != null)
                {
                    _logExt(string.Format(format, arg0, arg1), true);
                }
                else
                {
                    _log.InfoFormat(format, arg0, arg1);
                }
            }
        }

        public void InfoFormat(string format, object arg0, object arg1, object arg2)
        {
            if (IsInfoEnabled)
            {
                doDiagnostics(string.Format(format, arg0, arg1, arg2));
                if (_logExt != null)
                {
                    _logExt(string.Format(format, arg0, arg1, arg2), true);
                }
                else
                {
                    _log.InfoFormat(format, arg0, arg1, arg2);
                }
            }
        }

        public void InfoFormat(IFormatProvider provider, string format, params object[] args)
        {
            _log.InfoFormat(provider, format, args);
        }

        /// <summary>
        /// Warn follows the Error pattern: it checks IsWarnEnabled on the wrapped logger and passes
        /// true to the delegate.
        /// </summary>
        public void Warn(object message)
        {
            if (IsWarnEnabled)
            {
                doDiagnostics(message);
                if (_logExt != null)
                {
                    _logExt(message.ToString(), true);
                }
                else
                {
                    _log.Warn(message);
                }
            }
        }

        public void Warn(object message, Exception exception)
        {
            if (IsWarnEnabled)
            {
                doDiagnostics(message, exception);
                if (_logExt != null)
                {
                    _logExt($"{message}. Details: {exception.Message}", true);
                }
                else
                {
                    _log.Warn(message, exception);
                }
            }
        }

        public void WarnFormat(string format, params object[] args)
        {
            if (IsWarnEnabled)
            {
                doDiagnostics(string.Format(format, args));
                if (_logExt != null)
                {
                    _logExt(string.Format(format, args), true);
                }
                else
                {
                    _log.WarnFormat(format, args);
                }
            }
        }

        public void WarnFormat(string format, object arg0)
        {
            if (IsWarnEnabled)
            {
                doDiagnostics(string.Format(format, arg0));
                if (_logExt != null)
                {
                    _logExt(string.Format(format, arg0), true);
                }
                else
                {
                    _log.WarnFormat(format, arg0);
                }
            }
        }

        public void WarnFormat(string format, object arg0, object arg1)
        {
            if (IsWarnEnabled)
            {
                doDiagnostics(string.Format(format, arg0, arg1));
                if (_logExt != null)
                {
                    _logExt(string.Format(format, arg0, arg1), true);
                }
                else
                {
                    _log.WarnFormat(format, arg0, arg1);
                }
            }
        }

        public void WarnFormat(string format, object arg0, object arg1, object arg2)
        {
            if (IsWarnEnabled)
            {
                doDiagnostics(string.Format(format, arg0, arg1, arg2));
                if (_logExt != null)
                {
                    _logExt(string.Format(format, arg0, arg1, arg2), true);
                }
                else
                {
                    _log.WarnFormat(format, arg0, arg1, arg2);
                }
            }
        }

        public void WarnFormat(IFormatProvider provider, string format, params object[] args)
        {
            _log.WarnFormat(provider, format, args);
        }

        void doDiagnostics(object message)
        {
        }
        void doDiagnostics(object message, Exception exception)
        {
        }
    }

}
