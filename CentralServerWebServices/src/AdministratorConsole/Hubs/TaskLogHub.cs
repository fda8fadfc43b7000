/*
 * Pushes task log messages to connected SignalR clients and logs each hub operation with log4net,
 * including how long it took. A client joins a group named after a task id by calling
 * AddToTaskGroup, and leaves it with RemoveFromTaskGroup. Server code then calls the static
 * SendLogMessage, which reaches only the connections in that task's group. Send instead broadcasts
 * to every connected client. The lifecycle overrides only log and defer to the base hub. Every
 * failure is logged, and all hub methods except SendLogMessage rethrow it.
 */
using Microsoft.AspNet.SignalR;
using System.Threading.Tasks;
using log4net;
using System.Reflection;
using System.Diagnostics;
using System;

namespace AdministratorConsole.Hubs
{
    public class TaskLogHub : Hub
    {
        /// <summary>
        /// Static, so every hub instance shares this one logger, and the static SendLogMessage can
        /// use it too.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public override async Task OnConnected()
        {
            // Started before the try block so the catch can report how long the call ran before it
            // failed.
            var stopwatch = Stopwatch.StartNew();
            // The null-conditional only guards a null value stored under this OWIN environment
            // key.
            var remoteIpAddress = Context.Request.Environment["server.RemoteIpAddress"]?.ToString();
            var userAgent = Context.Request.Headers["User-Agent"];

            try
            {
                _log.Info($"TaskLogHub Connection Established - ConnectionId: {Context.ConnectionId}, IP: {remoteIpAddress}, UserAgent: {userAgent}");

                await base.OnConnected();

                _log.Info($"TaskLogHub OnConnected - Completed successfully, Duration: {stopwatch.ElapsedMilliseconds}ms");
            }
            catch (Exception ex)
            {
                _log.Error($"TaskLogHub OnConnected Error - ConnectionId: {Context.ConnectionId}, Duration: {stopwatch.ElapsedMilliseconds}ms", ex);
                // A bare throw keeps the original stack trace and lets SignalR see the failure
                // instead of treating the connect as successful.
                throw;
            }
        }

        public override async Task OnReconnected()
        {
            var stopwatch = Stopwatch.StartNew();
            var remoteIpAddress = Context.Request.Environment["server.RemoteIpAddress"]?.ToString();

            try
            {
                _log.Info($"TaskLogHub Reconnection - ConnectionId: {Context.ConnectionId}, IP: {remoteIpAddress}");

                await base.OnReconnected();

                _log.Info($"TaskLogHub OnReconnected - Completed successfully, Duration: {stopwatch.ElapsedMilliseconds}ms");
            }
            catch (Exception ex)
            {
                _log.Error($"TaskLogHub OnReconnected Error - ConnectionId: {Context.ConnectionId}, Duration: {stopwatch.ElapsedMilliseconds}ms", ex);
                throw;
            }
        }

        public override async Task OnDisconnected(bool stopCalled)
        {
            var stopwatch = Stopwatch.StartNew();
            // stopCalled is true when the client stopped the connection itself, and false when the
            // server gave up on it, for example after a timeout.
            var disconnectReason = stopCalled ? "Client Initiated" : "Connection Lost";

            try
            {
                _log.Info($"TaskLogHub Disconnection - ConnectionId: {Context.ConnectionId}, Reason: {disconnectReason}");

                await base.OnDisconnected(stopCalled);

                _log.Info($"TaskLogHub OnDisconnected - Completed successfully, Duration: {stopwatch.ElapsedMilliseconds}ms");
            }
            catch (Exception ex)
            {
                _log.Error($"TaskLogHub OnDisconnected Error - ConnectionId: {Context.ConnectionId}, Reason: {disconnectReason}, Duration: {stopwatch.ElapsedMilliseconds}ms", ex);
                throw;
            }
        }

        public async Task AddToTaskGroup(int taskId)
        {
            var stopwatch = Stopwatch.StartNew();

            try
            {
                // Zero or negative ids are only warned about. The call returns normally, so the
                // client gets no error and is not added to any group.
                if (taskId <= 0)
                {
                    _log.Warn($"TaskLogHub AddToTaskGroup - Invalid task ID: {taskId}, ConnectionId: {Context.ConnectionId}");
                    return;
                }

                _log.Info($"TaskLogHub AddToTaskGroup - TaskId: {taskId}, ConnectionId: {Context.ConnectionId}");

                // The group name is the id's decimal text, e.g. taskId 42 joins group "42".
                // SendLogMessage builds the same name, so both must keep the same format or
                // messages stop arriving.
                await Groups.Add(Context.ConnectionId, taskId.ToString());

                _log.Info($"TaskLogHub AddToTaskGroup - Completed successfully, TaskId: {taskId}, Duration: {stopwatch.ElapsedMilliseconds}ms");
            }
            catch (Exception ex)
            {
                _log.Error($"TaskLogHub AddToTaskGroup - Failed, TaskId: {taskId}, Duration: {stopwatch.ElapsedMilliseconds}ms, ConnectionId: {Context.ConnectionId}", ex);
                throw;
            }
        }

        public async Task RemoveFromTaskGroup(int taskId)
        {
            var stopwatch = Stopwatch.StartNew();

            try
            {
                // Same guard as AddToTaskGroup, so an invalid id leaves group membership
                // unchanged.
                if (taskId <= 0)
                {
                    _log.Warn($"TaskLogHub RemoveFromTaskGroup - Invalid task ID: {taskId}, ConnectionId: {Context.ConnectionId}");
                    return;
                }

                _log.Info($"TaskLogHub RemoveFromTaskGroup - TaskId: {taskId}, ConnectionId: {Context.ConnectionId}");

                // Uses the same decimal-text group name that AddToTaskGroup used to join.
                await Groups.Remove(Context.ConnectionId, taskId.ToString());

                _log.Info($"TaskLogHub RemoveFromTaskGroup - Completed successfully, TaskId: {taskId}, Duration: {stopwatch.ElapsedMilliseconds}ms");
            }
            catch (Exception ex)
            {
                _log.Error($"TaskLogHub RemoveFromTaskGroup - Failed, TaskId: {taskId}, Duration: {stopwatch.ElapsedMilliseconds}ms, ConnectionId: {Context.ConnectionId}", ex);
                throw;
            }
        }

        public async Task Send(string name, string message)
        {
            var stopwatch = Stopwatch.StartNew();

            try
            {
                // Whitespace-only values count as missing, just like null or empty ones.
                if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(message))
                {
                    // message may be null here, so its length is logged as 0 in that case.
                    _log.Warn($"TaskLogHub Send - Invalid parameters, Name: {name}, Message length: {message?.Length ?? 0}, ConnectionId: {Context.ConnectionId}");
                    return;
                }

                _log.Info($"TaskLogHub Send - Name: {name}, Message length: {message.Length}, ConnectionId: {Context.ConnectionId}");

                // Goes to all clients rather than a task group, and the client handler gets two
                // arguments (name, message) instead of the single argument SendLogMessage sends.
                await Clients.All.TaskLogUpdated(name, message);

                _log.Info($"TaskLogHub Send - Completed successfully, Name: {name}, Duration: {stopwatch.ElapsedMilliseconds}ms");
            }
            catch (Exception ex)
            {
                _log.Error($"TaskLogHub Send - Failed, Name: {name}, Duration: {stopwatch.ElapsedMilliseconds}ms, ConnectionId: {Context.ConnectionId}", ex);
                throw;
            }
        }
        /// <summary>
        /// Meant for server code that runs outside a hub call, where there is no Context. Unlike
        /// the other methods, it logs exceptions and swallows them, so the caller never sees a
        /// failure.
        /// </summary>
        internal static void SendLogMessage(int taskId, string message)
        {
            var stopwatch = Stopwatch.StartNew();

            try
            {
                if (taskId <= 0)
                {
                    _log.Warn($"TaskLogHub SendLogMessage - Invalid task ID: {taskId}");
                    return;
                }

                if (string.IsNullOrWhiteSpace(message))
                {
                    _log.Warn($"TaskLogHub SendLogMessage - Empty message for TaskId: {taskId}");
                    return;
                }

                _log.Debug($"TaskLogHub SendLogMessage - TaskId: {taskId}, Message length: {message.Length}");

                // Fetches the hub context from the global connection manager, because a static
                // method has no hub instance to send through.
                var context = GlobalHost.ConnectionManager.GetHubContext<TaskLogHub>();
                // The client invocation is not awaited, so the duration logged next covers only
                // dispatching the message, not its delivery.
                context.Clients.Group(taskId.ToString()).TaskLogUpdated(message);

                _log.Debug($"TaskLogHub SendLogMessage - Completed successfully, TaskId: {taskId}, Duration: {stopwatch.ElapsedMilliseconds}ms");
            }
            catch (Exception ex)
            {
                _log.Error($"TaskLogHub SendLogMessage - Failed, TaskId: {taskId}, Duration: {stopwatch.ElapsedMilliseconds}ms", ex);
            }
        }
    }
}
