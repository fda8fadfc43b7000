/*
 * Hosts the admin contract in-process over BasicHttpBinding, so repository code makes real SOAP
 * calls against it. Every implemented operation first calls Answer. Answer logs the call and notes
 * the token's user name and the executing server, then either throws while FailuresLeft is
 * positive or returns a fault built from FaultMessage. Read operations then look the requested
 * path up in dictionaries the test fills, and write operations return empty data. Single-instance
 * mode makes every request share this object's state, which is why Answer locks.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Transactions;
using AdministratorConsole.ProjectType.RevitServer.DataAccess;
using AdministratorConsole.ProjectType.RevitServer.RevitWebServices2026;

namespace RevitServer.Tests
{
    /// <summary>
    /// The Revit Server 2026 admin service contract hosted on 127.0.0.1 at the path the repository
    /// calls. It answers from the folders, histories and directories a test puts in it, records
    /// every call ("Operation arg|arg" with the token name and server argument), answers every call
    /// with an AdminFault while FaultMessage is set, and throws on the next FailuresLeft calls.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class AdminServiceFake : IAdminService, IDisposable
    {
        private readonly ServiceHost _host;

        public AdminServiceFake(string address)
        {
            Address = address;
            // ServiceHost can only take an existing object like this when the behaviour's
            // InstanceContextMode is Single. The URL joins the given address with the 2026
            // web-service path from the settings, matching the URL the client builds.
            _host = new ServiceHost(this, new Uri($"http://{Address}{RevitServerSettings.RevitWebserviceUrl2026}"));
            // The empty relative address places the endpoint at the base URI itself.
            _host.AddServiceEndpoint(typeof(IAdminService), new BasicHttpBinding(), "");
            _host.Open();
            // Mono's ServiceHost.Open leaves an ambient transaction on the thread that opens it,
            // which every later SqlConnection of that thread would enlist in.
            Transaction.Current = null;
        }

        public string Address { get; }

        /// <summary>
        /// Keys are relative paths exactly as requests carry them; a null path is looked up as "".
        /// No operation here changes these dictionaries, so NewFolder, Delete or Rename leave
        /// Folders as the test set it.
        /// </summary>
        public Dictionary<string, FolderContents> Folders { get; } = new Dictionary<string, FolderContents>();
        public Dictionary<string, ModelHistoryData> Histories { get; } = new Dictionary<string, ModelHistoryData>();
        public Dictionary<string, DirectoryData> Directories { get; } = new Dictionary<string, DirectoryData>();
        public string FaultMessage { get; set; }
        public int FailuresLeft { get; set; }

        /// <summary>
        /// Calls doubles as the lock that Answer takes while it updates the log, TokenName,
        /// ExecutingServer and FailuresLeft.
        /// </summary>
        public List<string> Calls { get; } = new List<string>();
        public string TokenName { get; private set; }
        public string ExecutingServer { get; private set; }

        public void Dispose()
        {
            _host.Close();
        }

        /// <summary>
        /// Arguments are joined with "|". For example, Rename with path "a", old name "b.rvt" and
        /// new name "c.rvt" logs "Rename a|b.rvt|c.rvt". The throw comes after logging, so failed
        /// calls still appear in Calls. With FailuresLeft 2, the first two calls throw and the
        /// third is answered.
        /// </summary>
        private AdminFault Answer(ServiceSessionToken token, string server, string operation, params object[] arguments)
        {
            lock (Calls)
            {
                Calls.Add(operation + " " + string.Join("|", arguments));
                TokenName = token?.UserName?.Name;
                ExecutingServer = server;
                if (FailuresLeft > 0)
                {
                    FailuresLeft--;
                    throw new InvalidOperationException("The server is busy.");
                }
            }
            // FaultMessage is read outside the lock, so a test should set it before the calls it
            // should affect.
            return FaultMessage == null ? null : new AdminFault { Exception = FaultMessage };
        }

        private static T Find<T>(Dictionary<string, T> items, string path, AdminFault fault) where T : class
        {
            // A non-null fault always yields null data, even for a known path. An unknown path
            // yields null data with no fault.
            return fault == null && items.TryGetValue(path ?? "", out T item) ? item : null;
        }

        public ContentsResponse Contents(ContentsRequest r)
        {
            AdminFault fault = Answer(r.sessionToken, r.executingServerName, "Contents", r.relativeFolderPath);
            return new ContentsResponse(Find(Folders, r.relativeFolderPath, fault), fault);
        }

        public DirectoryDataResponse DirectoryData(DirectoryDataRequest r)
        {
            AdminFault fault = Answer(r.sessionToken, r.executingServerName, "DirectoryData", r.relativePath);
            return new DirectoryDataResponse(Find(Directories, r.relativePath, fault), fault);
        }

        public ModelHistoryResponse ModelHistory(ModelHistoryRequest r)
        {
            AdminFault fault = Answer(r.sessionToken, r.executingServerName, "ModelHistory", r.relativeModelPath);
            return new ModelHistoryResponse(Find(Histories, r.relativeModelPath, fault), fault);
        }

        /// <summary>
        /// Each write operation sends back empty data together with whatever Answer returned.
        /// </summary>
        public NewFolderResponse NewFolder(NewFolderRequest r) => new NewFolderResponse(new NewFolderData(), Answer(r.sessionToken, r.executingServerName, "NewFolder", r.relativeFolderPath, r.newFolderName));
        public DeleteResponse Delete(DeleteRequest r) => new DeleteResponse(new DeleteData(), Answer(r.sessionToken, r.executingServerName, "Delete", r.relativePath));
        public RenameResponse Rename(RenameRequest r) => new RenameResponse(new RenameData(), Answer(r.sessionToken, r.executingServerName, "Rename", r.relativePath, r.oldName, r.newName));
        public PasteResponse Paste(PasteRequest r) => new PasteResponse(new PasteData(), Answer(r.sessionToken, r.executingServerName, "Paste", r.relativeSourcePath, r.relativeDestinationPath, r.pasteAction, r.replaceExisting));
        public LockResponse Lock(LockRequest r) => new LockResponse(new LockData(), Answer(r.sessionToken, r.executingServerName, "Lock", r.relativePath));
        public UnlockResponse Unlock(UnlockRequest r) => new UnlockResponse(new UnlockData(), Answer(r.sessionToken, r.executingServerName, "Unlock", r.relativePath, r.pathMustExist));

        // Operations the repository does not call.
        public ServerPropertiesResponse ServerProperties(ServerPropertiesRequest r) => throw new NotSupportedException();
        public ModelInfoDataResponse ModelInfoData(ModelInfoDataRequest r) => throw new NotSupportedException();
        public PasteOnDestinationResponse PasteOnDestination(PasteOnDestinationRequest r) => throw new NotSupportedException();
        public PasteOnDestinationCancelResponse PasteOnDestinationCancel(PasteOnDestinationCancelRequest r) => throw new NotSupportedException();
        public PasteOnSourceResponse PasteOnSource(PasteOnSourceRequest r) => throw new NotSupportedException();
        public CancelLockResponse CancelLock(CancelLockRequest r) => throw new NotSupportedException();
        public CurrentLockStateResponse CurrentLockState(CurrentLockStateRequest r) => throw new NotSupportedException();
        public LockedDescendentsResponse LockedDescendents(LockedDescendentsRequest r) => throw new NotSupportedException();
        public UnlockDescendentsResponse UnlockDescendents(UnlockDescendentsRequest r) => throw new NotSupportedException();
        public ModelThumbnailResponse ModelThumbnail(ModelThumbnailRequest r) => throw new NotSupportedException();

        /// <summary>
        /// These run the synchronous operation before returning. An exception from Answer, or a
        /// NotSupportedException, is therefore thrown directly by the call rather than stored in a
        /// faulted task.
        /// </summary>
        public Task<ServerPropertiesResponse> ServerPropertiesAsync(ServerPropertiesRequest r) => Task.FromResult(ServerProperties(r));
        public Task<ContentsResponse> ContentsAsync(ContentsRequest r) => Task.FromResult(Contents(r));
        public Task<DirectoryDataResponse> DirectoryDataAsync(DirectoryDataRequest r) => Task.FromResult(DirectoryData(r));
        public Task<ModelInfoDataResponse> ModelInfoDataAsync(ModelInfoDataRequest r) => Task.FromResult(ModelInfoData(r));
        public Task<NewFolderResponse> NewFolderAsync(NewFolderRequest r) => Task.FromResult(NewFolder(r));
        public Task<DeleteResponse> DeleteAsync(DeleteRequest r) => Task.FromResult(Delete(r));
        public Task<RenameResponse> RenameAsync(RenameRequest r) => Task.FromResult(Rename(r));
        public Task<PasteResponse> PasteAsync(PasteRequest r) => Task.FromResult(Paste(r));
        public Task<PasteOnDestinationResponse> PasteOnDestinationAsync(PasteOnDestinationRequest r) => Task.FromResult(PasteOnDestination(r));
        public Task<PasteOnDestinationCancelResponse> PasteOnDestinationCancelAsync(PasteOnDestinationCancelRequest r) => Task.FromResult(PasteOnDestinationCancel(r));
        public Task<PasteOnSourceResponse> PasteOnSourceAsync(PasteOnSourceRequest r) => Task.FromResult(PasteOnSource(r));
        public Task<LockResponse> LockAsync(LockRequest r) => Task.FromResult(Lock(r));
        public Task<UnlockResponse> UnlockAsync(UnlockRequest r) => Task.FromResult(Unlock(r));
        public Task<CancelLockResponse> CancelLockAsync(CancelLockRequest r) => Task.FromResult(CancelLock(r));
        public Task<CurrentLockStateResponse> CurrentLockStateAsync(CurrentLockStateRequest r) => Task.FromResult(CurrentLockState(r));
        public Task<LockedDescendentsResponse> LockedDescendentsAsync(LockedDescendentsRequest r) => Task.FromResult(LockedDescendents(r));
        public Task<UnlockDescendentsResponse> UnlockDescendentsAsync(UnlockDescendentsRequest r) => Task.FromResult(UnlockDescendents(r));
        public Task<ModelHistoryResponse> ModelHistoryAsync(ModelHistoryRequest r) => Task.FromResult(ModelHistory(r));
        public Task<ModelThumbnailResponse> ModelThumbnailAsync(ModelThumbnailRequest r) => Task.FromResult(ModelThumbnail(r));
    }
}
