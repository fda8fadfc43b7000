/*
 * Declares P/Invoke entry points into dmscli.dll and keeps a process-wide table of logged-in
 * sessions. Login2 logs in, falling back to a token sign-in when allowed. It then reads the active
 * datasource handle and files it under GetCredentialHash of the same five credential values.
 * LogoutByHandle2 and ResetLogin look that handle up again under the same hash, so a caller must
 * hash exactly the values it logged in with. ClearSession, ClearSession2 and
 * ClearAllActiveSessions drop entries, and every access to the table locks on the table itself.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace ProjectWiseBridge
{
    /// <summary>
    /// The bridge's declarations of the ProjectWise SDK's native client library (dmscli), plus the
    /// session book-keeping the bridge relies on: each login is remembered under a hash of its
    /// credentials, so a wrapper can log that session out or make it active again later.
    /// </summary>
    public static class ProjectWiseAPI
    {
        /// <summary>
        /// A bare file name, so Windows finds the library through its normal DLL search order on
        /// the first call to any import. A missing or wrong-bitness library surfaces at that call
        /// as DllNotFoundException or BadImageFormatException, not when the class loads.
        /// </summary>
        private const string DmsCli = "dmscli.dll";

        /// <summary>
        /// Its one member, Unknown, is 0. Login2 and GetCredentialHash pass the enum as its int
        /// value, so any other value cast into this type reaches aaApi_Login and the hash
        /// unchanged.
        /// </summary>
        public enum DataSourceType
        {
            Unknown = 0,
        }

        /// <summary>
        /// Numbered from 1: the second and third members take 2 and 3 implicitly, so inserting a
        /// member between them shifts every value after it.
        /// </summary>
        public enum DatasourceTypes
        {
            DMS_DATASOURCE_ORACLE = 1,
            DMS_DATASOURCE_ORACLE_CONFIGURABLE,
            DMS_DATASOURCE_ORACLE_ESTABLISHED,
        }

        public enum DocumentFieldCodes
        {
            DOCF_DOCSTR_IDOBJECT = 1,
        }

        /// <summary>
        /// The values are explicit and not contiguous; aaApi_SelectProjectsByType takes a plain
        /// int, so a member is passed cast to int.
        /// </summary>
        public enum ProjectType
        {
            Normal = 0,
            Rich = 2,
        }

        /// <summary>
        /// Maps a credential hash to the handle aaApi_GetActiveDatasource returned right after that
        /// login. It is static, so every caller in the process shares it. Entries are removed only
        /// by ClearSession, ClearSession2 and ClearAllActiveSessions, never by a logout alone.
        /// </summary>
        private static readonly Dictionary<string, IntPtr> _sessions = new Dictionary<string, IntPtr>();

        /// <summary>A hash naming one set of credentials, so its password is not kept.</summary>
        public static string GetCredentialHash(DataSourceType type, string dsName, string user, string password, string schema)
        {
            // The using block disposes the hashing object even if ComputeHash throws.
            using (var sha = SHA256.Create())
            {
                // The five values are joined by newlines, the type as its integer, and the result
                // is UTF-8 encoded. string.Join writes a null element as empty text, so a null
                // schema and an empty one give the same hash. For example, Unknown, ds, u, p and s
                // hash the five-line text 0, ds, u, p, s.
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(string.Join("\n", (int)type, dsName, user, password, schema)));
                // BitConverter writes the 32 hash bytes as 95 characters of dash-separated
                // uppercase hex pairs. Removing the dashes leaves a 64-character key, and every
                // lookup must match it exactly, case included.
                return BitConverter.ToString(hash).Replace("-", "");
            }
        }

        /// <summary>
        /// Logs in to the datasource and remembers the session under the credentials' hash. When the
        /// account login fails, an IMS-enabled bridge tries the connection client's sign-in.
        /// </summary>
        public static bool aaApi_Login2(DataSourceType type, string dsName, string user, string password, string schema, bool silent, bool supportsIMS, Action<string, bool> log)
        {
            // The account login runs first, with the enum passed as its int; a true result needs
            // no second attempt.
            bool success = aaApi_Login((int)type, dsName, user, password, schema);
            // The token sign-in runs only when the account login failed and the caller allows it.
            // If it is skipped or also fails, success stays false.
            if (!success && supportsIMS)
                success = aaApi_LoginWithConnectionClient(dsName, log);
            if (success)
            {
                // The handle is read right after a successful login and stored through the
                // indexer. Logging in again with the same five values replaces the stored handle,
                // and the earlier one is not logged out here.
                lock (_sessions)
                    _sessions[GetCredentialHash(type, dsName, user, password, schema)] = aaApi_GetActiveDatasource();
            }
            else if (!silent && log != null)
            {
                // Failures are logged only when silent is false and a callback is given, with true
                // as the second argument. The text is the library's latest error. After a failed
                // token sign-in it belongs to that call, but when no token was found no native
                // call followed, so it is the account login's.
                log("ProjectWiseAPI: login to " + dsName + " failed: " + aaApi_GetLastErrorMessage(), true);
            }
            return success;
        }

        /// <summary>Logs in with the connection client's (IMS) token for the datasource.</summary>
        public static bool aaApi_LoginWithConnectionClient(string dsName, Action<string, bool> log)
        {
            // The log callback is passed through unchanged to the token lookup.
            string token = ConnectionClientToken.GetLoginToken(dsName, log);
            // A null or empty token returns false without any native call and is logged with true
            // when a callback exists.
            if (string.IsNullOrEmpty(token))
            {
                if (log != null) log("ProjectWiseAPI: no connection client token for " + dsName, true);
                return false;
            }
            // Signs in not as admin, with a null hostname and IntPtr.Zero for the type pointer.
            // The session is not filed in _sessions here; only Login2 does that.
            return aaApi_LoginWithSecurityToken(dsName, token, false, null, IntPtr.Zero);
        }

        /// <summary>Logs out the session remembered under the hash.</summary>
        public static bool aaApi_LogoutByHandle2(string credentialHash)
        {
            IntPtr handle;
            lock (_sessions)
            {
                // Null is checked first because Dictionary.TryGetValue throws
                // ArgumentNullException for a null key. A null or unknown hash returns false and
                // makes no native call.
                if (credentialHash == null || !_sessions.TryGetValue(credentialHash, out handle))
                    return false;
            }
            // Runs after the lock is released, so a slow logout does not block other lookups. The
            // entry stays in _sessions until one of the ClearSession methods removes it.
            return aaApi_LogoutByHandle(handle);
        }

        /// <summary>Makes the session remembered under the hash the active one again.</summary>
        public static bool aaApi_ResetLogin(string credentialHash, Action<string, bool> log = null)
        {
            IntPtr handle;
            lock (_sessions)
            {
                // The same null guard as in LogoutByHandle2, but here a miss is also logged, with
                // false as the second argument.
                if (credentialHash == null || !_sessions.TryGetValue(credentialHash, out handle))
                {
                    if (log != null) log("ProjectWiseAPI: no session to reset", false);
                    return false;
                }
            }
            // Activates the stored handle outside the lock and returns the library's result.
            // _sessions is left as it is either way.
            return aaApi_ActivateDatasourceByHandle(handle);
        }

        /// <summary>Forgets the session remembered under the hash.</summary>
        public static void ClearSession(string credentialHash)
        {
            // An unknown hash is a no-op, since Remove just returns false, and nothing is logged
            // out.
            lock (_sessions)
                _sessions.Remove(credentialHash);
        }

        /// <summary>
        /// Works like ClearSession, but tells the log callback whether an entry was removed, with
        /// false as the second argument. The result is captured inside the lock and logged after it
        /// is released.
        /// </summary>
        public static void ClearSession2(string credentialHash, Action<string, bool> log)
        {
            bool removed;
            lock (_sessions)
                removed = _sessions.Remove(credentialHash);
            if (log != null) log(removed ? "ProjectWiseAPI: session cleared" : "ProjectWiseAPI: no session to clear", false);
        }

        /// <summary>Logs out and forgets every remembered session.</summary>
        public static void ClearAllActiveSessions()
        {
            lock (_sessions)
            {
                // Each handle is logged out while the lock is held, so no login can add or replace
                // an entry during the loop. The logout results are not checked, and every entry is
                // cleared afterwards, whatever those results were.
                foreach (IntPtr handle in _sessions.Values)
                    aaApi_LogoutByHandle(handle);
                _sessions.Clear();
            }
        }

        /// <summary>
        /// lDSType receives the DataSourceType as an int. CharSet.Unicode on every import here
        /// marshals strings as UTF-16, and a bool return is read as a 4-byte Win32 BOOL, where any
        /// nonzero value means true. No import sets SetLastError, so failures are read through
        /// aaApi_GetLastErrorId, aaApi_GetLastErrorMessage or aaApi_GetLastErrorDetail rather than
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_Login(int lDSType, string lpctstrDSource, string lpctstrUser, string lpctstrPassword, string lpctstrSchema);
        /// <summary>
        /// plDSType is an IntPtr, so a caller can pass IntPtr.Zero, as LoginWithConnectionClient
        /// does, instead of a variable to receive the type.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_LoginWithSecurityToken(string lpctstrDSource, string lpctstrToken, bool bAsAdmin, string lpctstrHostname, IntPtr plDSType);
        /// <summary>
        /// The shown callers pass handles taken from _sessions: LogoutByHandle2 for one entry and
        /// ClearAllActiveSessions for all of them.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_LogoutByHandle(IntPtr hDataSource);
        /// <summary>
        /// ResetLogin's native step, called with a handle that Login2 stored.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_ActivateDatasourceByHandle(IntPtr hDataSource);
        /// <summary>
        /// A ref int is passed as a pointer to the caller's variable, so a value the library
        /// writes, such as iMemberID, is visible after the call. The argument must be a local or a
        /// field, not a property.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_AddLSetMember(int iSetId, int childProjectId, int childItemId, int relation, string transfer, ref int iMemberID);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_ChangeDocumentFile(int projectID, int documentID, string localPath);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_ChangeDocumentVersion(int lArg1, int projectID, int documentID3, int documentID4, string sArg5, string sArg6, ref int lNewVersionNumber);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_CheckInDocument(int projectID, int documentID);
        /// <summary>
        /// A StringBuilder is marshalled as a writable UTF-16 buffer sized from its capacity, and
        /// the text written into it is copied back after the call. The caller must therefore create
        /// it with enough capacity first. The same holds for every StringBuilder parameter below.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_CheckOutDocument(int projectID, int documentID, string localPath, StringBuilder newpath, int lArg5);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_CopyOutDocument(int projectID, int documentID, string localPath, StringBuilder newpath, int lArg5);
        /// <summary>
        /// ref Guid passes a pointer to the caller's 16-byte Guid. Guid is blittable, so the
        /// library reads and writes the caller's value in place.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_CreateAuditTrailRecordByGUID(int lArg1, ref Guid lpcguidObjGUID, int lActionTypeId, string lpctstrComment, int lParam1, int lParam2, string lpctstrParam, ref Guid lpcguidGUIDParam);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_CreateAuditTrailRecordById(int lObjectTypeId, int lObjectId, int lActionTypeId, string lpctstrComment, int lParam1, int lParam2, string lpctstrParam, ref Guid lpcguidGUIDParam);
        /// <summary>
        /// Eighteen parameters that must follow the native order exactly. The compiler cannot catch
        /// a swapped argument among the runs of ints and strings, because their types match.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_CreateDocument(ref int lPWDocumentID, int lParentId, int lArg3, int lArg4, int lArg5, int lPWApp, int lArg7, int lPWProfile, string localPath, string sArg10, string sArg11, string sArg12, string sArg13, bool bArg14, uint ulArg15, StringBuilder newpath, int lArg17, ref int lErrorID);
        /// <summary>
        /// The structure is passed by ref, so the library gets a pointer to it, and any field it
        /// fills is seen by the caller afterwards. Its layout must match the native one field for
        /// field.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_CreateDocument2(ref ProjectWiseDocumentCreateParameter createBuffer);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_CreateEnvAttr(int lEnvLinkId, ref AAEALINKAGE docEALinkageParams, ref int lLinkID2);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_CreateLSet(ref int iSetId, int parentProjectId, int parentItemId, int childProjectId, int childItemId, int relation, string transfer, ref int iMemberID);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_CreateProject(ref int newPrjId, int projectID, int lStorageId, int lManagerID, int lArg5, int lArg6, int lArg7, int lArg8, string projName, string sArg10);
        /// <summary>
        /// Takes its parameter structure by ref, like aaApi_CreateDocument2; access is passed by
        /// value as an int.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_CreateProject2(ref LORRATIXProjectCreateParameter bvParam, int access);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_DeleteAuditTrailByGUID(ref Guid lpcidObjectGUID, uint ulFlags);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_DeleteAuditTrailById(int lArg1, int lObjectId, uint ulFlags);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_DeleteDocument(int lArg1, int projectID, int documentID);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_DmsDataBufferAppend(IntPtr pAuditObj, IntPtr lpDataBuf, int lArg3, int lArg4);
        /// <summary>
        /// An IntPtr result is a raw native pointer or handle that the marshaller neither tracks
        /// nor frees, so releasing it is up to the caller.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern IntPtr aaApi_DmsDataBufferCopy(IntPtr zero, IntPtr ipBuffer, int lArg3);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern IntPtr aaApi_DmsDataBufferCreateEmpty(int lArg1);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern void aaApi_DmsDataBufferFree(IntPtr lpDataBuf);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_DmsDataBufferGetCount(IntPtr lpObjects);
        /// <summary>
        /// Returns a Guid by value; the marshaller copies the 16-byte struct out of the native
        /// return.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern Guid aaApi_DmsDataBufferGetGuidProperty(IntPtr buffer, int lColumnNumber, int i);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_DmsDataBufferGetNumericProperty(IntPtr lpObjects, int lColumnNumber, int iTmp);
        /// <summary>
        /// Declared returning IntPtr under a private name. A string return type would make the
        /// marshaller copy the text and then free the pointer with CoTaskMemFree, while IntPtr
        /// leaves the memory to the library. EntryPoint keeps the real export name, because the C#
        /// method has a leading underscore so the public wrapper can use the plain name. Every
        /// string-returning function in this class uses the same pair.
        /// </summary>
        [DllImport(DmsCli, EntryPoint = "aaApi_DmsDataBufferGetStringProperty", CharSet = CharSet.Unicode)]
        private static extern IntPtr _aaApi_DmsDataBufferGetStringProperty(IntPtr lpObjects, int lColumnNumber, int iTmp);
        /// <summary>
        /// Marshal.PtrToStringUni returns null for IntPtr.Zero, so a null pointer from the library
        /// reaches the caller as null rather than as an exception. Otherwise it copies the text up
        /// to the first null character.
        /// </summary>
        public static string aaApi_DmsDataBufferGetStringProperty(IntPtr lpObjects, int lColumnNumber, int iTmp) { return Marshal.PtrToStringUni(_aaApi_DmsDataBufferGetStringProperty(lpObjects, lColumnNumber, iTmp)); }
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_DmsDataBufferGetType(IntPtr lpDataBuf);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_FetchDocumentFromServer(int lArg1, int projectID, int documentID, string localPath, StringBuilder filepath, int lArg6);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_FreeDocument(int projectID, int documentID, int lArg3);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern void aaApi_FreeLinkDataInsertDesc();
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_FreeLinkDataUpdateDesc();
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_GUIDSelectDocument(ref Guid parentGuid);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern IntPtr aaApi_GUIDSelectDocumentDataBuffer(ref Guid docGuid);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern IntPtr aaApi_GUIDSelectProjectDataBuffer(ref Guid gProjectGuid);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern IntPtr aaApi_GUIDSelectSetReferencesDataBuffer(ref Guid docId);
        /// <summary>
        /// Login2 calls this right after a successful login and stores the result as that session's
        /// handle.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern IntPtr aaApi_GetActiveDatasource();
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetActiveDatasourceType();
        [DllImport(DmsCli, EntryPoint = "aaApi_GetApplicationStringProperty", CharSet = CharSet.Unicode)]
        private static extern IntPtr _aaApi_GetApplicationStringProperty(int propertyId, int index);
        public static string aaApi_GetApplicationStringProperty(int propertyId, int index) { return Marshal.PtrToStringUni(_aaApi_GetApplicationStringProperty(propertyId, index)); }
        [DllImport(DmsCli, EntryPoint = "aaApi_GetAuditTrailActionTypeName", CharSet = CharSet.Unicode)]
        private static extern IntPtr _aaApi_GetAuditTrailActionTypeName(int lArg1, ref int lObjectType);
        public static string aaApi_GetAuditTrailActionTypeName(int lArg1, ref int lObjectType) { return Marshal.PtrToStringUni(_aaApi_GetAuditTrailActionTypeName(lArg1, ref lObjectType)); }
        [DllImport(DmsCli, EntryPoint = "aaApi_GetAuditTrailObjectTypeName", CharSet = CharSet.Unicode)]
        private static extern IntPtr _aaApi_GetAuditTrailObjectTypeName(int tmpObjectType);
        public static string aaApi_GetAuditTrailObjectTypeName(int tmpObjectType) { return Marshal.PtrToStringUni(_aaApi_GetAuditTrailObjectTypeName(tmpObjectType)); }
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetColumnNumericProperty(int propertyId, int i);
        [DllImport(DmsCli, EntryPoint = "aaApi_GetColumnStringProperty", CharSet = CharSet.Unicode)]
        private static extern IntPtr _aaApi_GetColumnStringProperty(int propertyId, int i);
        public static string aaApi_GetColumnStringProperty(int propertyId, int i) { return Marshal.PtrToStringUni(_aaApi_GetColumnStringProperty(propertyId, i)); }
        /// <summary>
        /// session is a by-ref uint, so the value the library writes lands in the caller's
        /// variable.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_GetCurrentSession(ref uint session);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetCurrentUserId();
        [DllImport(DmsCli, EntryPoint = "aaApi_GetDatasourceName", CharSet = CharSet.Unicode)]
        private static extern IntPtr _aaApi_GetDatasourceName(int i);
        public static string aaApi_GetDatasourceName(int i) { return Marshal.PtrToStringUni(_aaApi_GetDatasourceName(i)); }
        [DllImport(DmsCli, EntryPoint = "aaApi_GetDepartmentStringProperty", CharSet = CharSet.Unicode)]
        private static extern IntPtr _aaApi_GetDepartmentStringProperty(int propertyId, int index);
        public static string aaApi_GetDepartmentStringProperty(int propertyId, int index) { return Marshal.PtrToStringUni(_aaApi_GetDepartmentStringProperty(propertyId, index)); }
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern uint aaApi_GetDocumentAccess(int projectID, int documentID, int lArg3);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetDocumentCount(int projectID);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetDocumentId(int i);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetDocumentNumericProperty(int propertyId, int i);
        [DllImport(DmsCli, EntryPoint = "aaApi_GetDocumentStringProperty", CharSet = CharSet.Unicode)]
        private static extern IntPtr _aaApi_GetDocumentStringProperty(int propertyId, int i);
        public static string aaApi_GetDocumentStringProperty(int propertyId, int i) { return Marshal.PtrToStringUni(_aaApi_GetDocumentStringProperty(propertyId, i)); }
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetEnvNumericProperty(int propertyId, int index);
        [DllImport(DmsCli, EntryPoint = "aaApi_GetEnvStringProperty", CharSet = CharSet.Unicode)]
        private static extern IntPtr _aaApi_GetEnvStringProperty(int propertyId, int index);
        public static string aaApi_GetEnvStringProperty(int propertyId, int index) { return Marshal.PtrToStringUni(_aaApi_GetEnvStringProperty(propertyId, index)); }
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_GetEnvTableInfoByProject(int folderId, ref int lReplicaID, ref int lEnvLinkId, ref int lAttrLinkId);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetFExtensionApplication(string sArg1);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetGroupCount();
        /// <summary>
        /// Enum parameters such as USER_GROUP_PROP are passed as their underlying integer value.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetGroupNumericProperty(USER_GROUP_PROP propertyId, int intIndex);
        [DllImport(DmsCli, EntryPoint = "aaApi_GetGroupStringProperty", CharSet = CharSet.Unicode)]
        private static extern IntPtr _aaApi_GetGroupStringProperty(USER_GROUP_PROP propertyId, int intIndex);
        public static string aaApi_GetGroupStringProperty(USER_GROUP_PROP propertyId, int intIndex) { return Marshal.PtrToStringUni(_aaApi_GetGroupStringProperty(propertyId, intIndex)); }
        [DllImport(DmsCli, EntryPoint = "aaApi_GetLastErrorDetail", CharSet = CharSet.Unicode)]
        private static extern IntPtr _aaApi_GetLastErrorDetail();
        public static string aaApi_GetLastErrorDetail() { return Marshal.PtrToStringUni(_aaApi_GetLastErrorDetail()); }
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetLastErrorId();
        [DllImport(DmsCli, EntryPoint = "aaApi_GetLastErrorMessage", CharSet = CharSet.Unicode)]
        private static extern IntPtr _aaApi_GetLastErrorMessage();
        /// <summary>
        /// Login2 puts this text into its failure message.
        /// </summary>
        public static string aaApi_GetLastErrorMessage() { return Marshal.PtrToStringUni(_aaApi_GetLastErrorMessage()); }
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetLinkDataColumnNumericProperty(int propertyId, int i);
        [DllImport(DmsCli, EntryPoint = "aaApi_GetLinkDataColumnValue", CharSet = CharSet.Unicode)]
        private static extern IntPtr _aaApi_GetLinkDataColumnValue(int iRowNumber, int i);
        public static string aaApi_GetLinkDataColumnValue(int iRowNumber, int i) { return Marshal.PtrToStringUni(_aaApi_GetLinkDataColumnValue(iRowNumber, i)); }
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetLinkNumericProperty(int propertyId, int i);
        [DllImport(DmsCli, EntryPoint = "aaApi_GetLinkStringProperty", CharSet = CharSet.Unicode)]
        private static extern IntPtr _aaApi_GetLinkStringProperty(int propertyId, int i);
        public static string aaApi_GetLinkStringProperty(int propertyId, int i) { return Marshal.PtrToStringUni(_aaApi_GetLinkStringProperty(propertyId, i)); }
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetProjectId(int i);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetProjectIdByNamePath(string sNamePath);
        /// <summary>
        /// Both the Guid and the id are passed as pointers, so the id the library writes lands in
        /// the caller's prjId.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_GetProjectIdsByGUIDs(int lArg1, ref Guid prjGuid, ref int prjId);
        /// <summary>
        /// sDelimiter is a C# char, which CharSet.Unicode passes as a 2-byte UTF-16 character.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_GetProjectNamePath2(int setProjectId, bool bArg2, char sDelimiter, StringBuilder sPath, int lArg5);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetProjectNumericProperty(int propertyId, int i);
        [DllImport(DmsCli, EntryPoint = "aaApi_GetProjectStringProperty", CharSet = CharSet.Unicode)]
        private static extern IntPtr _aaApi_GetProjectStringProperty(int propertyId, int i);
        public static string aaApi_GetProjectStringProperty(int propertyId, int i) { return Marshal.PtrToStringUni(_aaApi_GetProjectStringProperty(propertyId, i)); }
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetSetCount(int projectID, int documentID, int lArg3, int lArg4);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern Guid aaApi_GetSetGuidProperty(int propertyId, int iIndex);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetSetNumericProperty(int propertyId, int iIndex);
        [DllImport(DmsCli, EntryPoint = "aaApi_GetSetStringProperty", CharSet = CharSet.Unicode)]
        private static extern IntPtr _aaApi_GetSetStringProperty(int propertyId, int iIndex);
        public static string aaApi_GetSetStringProperty(int propertyId, int iIndex) { return Marshal.PtrToStringUni(_aaApi_GetSetStringProperty(propertyId, iIndex)); }
        [DllImport(DmsCli, EntryPoint = "aaApi_GetStateStringProperty", CharSet = CharSet.Unicode)]
        private static extern IntPtr _aaApi_GetStateStringProperty(int propertyId, int index);
        public static string aaApi_GetStateStringProperty(int propertyId, int index) { return Marshal.PtrToStringUni(_aaApi_GetStateStringProperty(propertyId, index)); }
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetStorageId(int lArg1);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetStorageIdByProjectNamePath(string fullPath);
        [DllImport(DmsCli, EntryPoint = "aaApi_GetStorageStringProperty", CharSet = CharSet.Unicode)]
        private static extern IntPtr _aaApi_GetStorageStringProperty(int propertyId, int index);
        public static string aaApi_GetStorageStringProperty(int propertyId, int index) { return Marshal.PtrToStringUni(_aaApi_GetStorageStringProperty(propertyId, index)); }
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetUserListNumericProperty(USER_LIST_PROP propertyId, int intIndex);
        [DllImport(DmsCli, EntryPoint = "aaApi_GetUserListStringProperty", CharSet = CharSet.Unicode)]
        private static extern IntPtr _aaApi_GetUserListStringProperty(USER_LIST_PROP propertyId, int intIndex);
        public static string aaApi_GetUserListStringProperty(USER_LIST_PROP propertyId, int intIndex) { return Marshal.PtrToStringUni(_aaApi_GetUserListStringProperty(propertyId, intIndex)); }
        [DllImport(DmsCli, EntryPoint = "aaApi_GetUserStringProperty", CharSet = CharSet.Unicode)]
        private static extern IntPtr _aaApi_GetUserStringProperty(int propertyId, int index);
        public static string aaApi_GetUserStringProperty(int propertyId, int index) { return Marshal.PtrToStringUni(_aaApi_GetUserStringProperty(propertyId, index)); }
        [DllImport(DmsCli, EntryPoint = "aaApi_GetWorkflowStringProperty", CharSet = CharSet.Unicode)]
        private static extern IntPtr _aaApi_GetWorkflowStringProperty(int propertyId, int index);
        public static string aaApi_GetWorkflowStringProperty(int propertyId, int index) { return Marshal.PtrToStringUni(_aaApi_GetWorkflowStringProperty(propertyId, index)); }
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetWorkspaceProfileId(int projectID, int lArg2);
        /// <summary>
        /// uint parameters such as ulArg1 are passed as unsigned 32-bit values.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_Initialize(uint ulArg1);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_InitializeModules(uint ulArg1);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_IsCurrentUserAdmin();
        /// <summary>
        /// Logs out by datasource name rather than by handle and does not touch _sessions. An entry
        /// that Login2 filed stays until one of the ClearSession methods removes it.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_Logout(string dsName);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_NewDocumentVersion(int lArg1, int projectID, int documentID, string version, string sArg5, ref int lNewVersionNumber);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectAllGroups();
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectAllUserLists();
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectApplication(int lArg1);
        /// <summary>
        /// Takes the criteria structure by ref and returns a raw IntPtr, which the marshaller does
        /// not track.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern IntPtr aaApi_SelectAuditTrailRecords(ref AuditCriteria oAuditCriteria);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectChildProjects(int projectID);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectColumnsByTable(int tableId);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern IntPtr aaApi_SelectDataSourceDataBufferByHandle(IntPtr vAA_DATASOURCE);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern IntPtr aaApi_SelectDataSourceDataBufferByServer2(int lArg1, string server, int lArg3);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectDatasourcesByServer2(int lArg1, string server, int lArg3);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectDepartment(int lArg1);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectDocument(int projectID, int documentID);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern IntPtr aaApi_SelectDocumentDataBuffer(int folderId, int docId);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectDocumentVersions(int projectID, int documentID);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectDocumentsByProjectId(int projectID);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectEnv(int lEnvID);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectGroup(int intUserGroupID);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectGroupsByUser(int intCurrentUserID);
        /// <summary>
        /// Mixes by-value and by-ref arguments: numLinks and attrTableId are pointers the library
        /// can write through, while empty is an ordinary input string.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectLinkDataByObject(int tableId, int lArg2, int folderId, int docId, string empty, ref int numLinks, ref int attrTableId, int lArg8);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectLinks(int folderId, int docId);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern IntPtr aaApi_SelectParentRichProject(int folderId);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectProject(int prjId);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern IntPtr aaApi_SelectProjectDataBuffer(int bvProjID);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectProjectsByProp(string sArg1, string name, string description, string sArg4);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectProjectsByType(int rich);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern IntPtr aaApi_SelectSetDataBuffer(int lSetId);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectSetReferences(int projectID, int documentID);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectState(int lArg1);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectStorage(int lArg1);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectStoragesForProject(int projectID);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectUser(int userId);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectUserList(int intUserListID);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectUserListsByMembers(USRLST_TYPE stArg1, USRLST_OWNER stArg2, USRLST_MGRTYPE stArg3, int intCurrentUserID);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectWorkflow(int lArg1);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern IntPtr aaApi_SelectWorkspaceProfile(int lArg1);
        /// <summary>
        /// The uint goes in by value, unlike the by-ref value of aaApi_GetCurrentSession.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_SetCurrentSession(uint sessionHandle);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_SetLinkDataColumnValue(int tableId, int iColID, string sArg3);
        /// <summary>
        /// Both arguments after the SQL text are by ref, so the library can read and update the
        /// caller's AABINDREQ and lpMaxColEntries.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern int aaApi_SqlSelect(string sSQL, ref AABINDREQ aABINDREQ, ref int lpMaxColEntries);
        [DllImport(DmsCli, EntryPoint = "aaApi_SqlSelectGetData", CharSet = CharSet.Unicode)]
        private static extern IntPtr _aaApi_SqlSelectGetData(int i, int j);
        /// <summary>
        /// i and j are passed straight through, and a null pointer comes back as null, as with the
        /// other string wrappers.
        /// </summary>
        public static string aaApi_SqlSelectGetData(int i, int j) { return Marshal.PtrToStringUni(_aaApi_SqlSelectGetData(i, j)); }
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_Uninitialize();
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_UpdateEnvAttr(int tableId, int lLinkID);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_UpdateLinkData(int tableID, int columnID, string sPrimaryID);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaApi_UpdateLinkDataColumnValue(int tableId, int iColID, string nValue);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern IntPtr aaOApi_FindAttributePtr(int attrID);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern void aaOApi_FreeInstance(IntPtr bufInstace);
        /// <summary>
        /// bufferSize is an ordinary int passed alongside. The marshalled buffer itself is sized
        /// from propName's capacity, not from this value.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaOApi_GetAttributeStringProperty(IntPtr bufAttr, int propertyId, StringBuilder propName, int bufferSize);
        /// <summary>
        /// Nine parameters, six of them ref int outputs written into the caller's variables;
        /// bufInstace is passed as a plain pointer value.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaOApi_GetInstanceAttrId(IntPtr bufInstace, int i, int lArg3, int lArg4, ref int attrID, ref int order, ref int query, ref int lArg8, ref int type);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaOApi_GetInstanceAttrValueToType(IntPtr bufInstace, int attrID, int lArg3, StringBuilder propValue, int dataType);
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern bool aaOApi_GetInstanceNumAttrs(IntPtr bufInstace, int lArg2, int lArg3, ref int propLength);
        /// <summary>
        /// Like every import here, it is bound on first use, so a missing export shows up as
        /// EntryPointNotFoundException only when this method is first called.
        /// </summary>
        [DllImport(DmsCli, CharSet = CharSet.Unicode)]
        public static extern IntPtr aaOApi_LoadInstanceByIds(int lArg1, int instanceId, int lArg3);

    }
}
