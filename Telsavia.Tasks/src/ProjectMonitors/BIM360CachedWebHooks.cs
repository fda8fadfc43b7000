
/*
 * Builds and keeps an in-memory list of BIM360 data webhooks, pruning and repairing the remote
 * hooks as it goes. Init walks each token's data access in order, fetches that token's webhooks,
 * deletes those that fail the keep rules and patches and caches the rest in _allWebHooks. Because
 * the duplicate check compares against hooks already cached from earlier tokens, the order of the
 * token list decides which token keeps a shared hook. After Init, Get, Add and Remove read and
 * change the same list without taking the lock.
 */
using Dalrafen.OAuth;
using Dalrafen.SkyScraperApiProxy;
using Dalrafen.SkyScraperMonitor.Models;
using System;
using System.Collections.Generic;

using System.Linq;
using System.Reflection;

namespace Telsavia.Tasks.ProjectMonitors
{

    internal class BIM360CachedWebHooks
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        Dalrafen.SkyScraperApiProxy.BIM360Api _bim360Api;
        /// <summary>
        /// Guards the scan loop in Init; Get, Add and Remove do not take it.
        /// </summary>
        private readonly object _lockObject = new object();
        /// <summary>
        /// Holds every kept webhook across all tokens; filled by Init and changed later through Add
        /// and Remove.
        /// </summary>
        IList<WebHookDetails> _allWebHooks = new List<WebHookDetails>();

        public BIM360CachedWebHooks(BIM360Api bim360API, string connectionString)
        {
            this._bim360Api = bim360API;
        }

        /// <summary>
        /// A token whose auth result fails, whose token is marked invalid, or whose utility comes
        /// back null is skipped without touching its hooks; any exception for one token is logged
        /// and the loop moves to the next token.
        /// </summary>
        internal void Init(List<ITokenDataAccess> tokenDA)
        {
            int iCount = 0;

            lock (_lockObject)
            {
                foreach (var da in tokenDA)
                {
                    _log.Info($"Starting {++iCount}/{tokenDA.Count} token scan. Token Details: {da.PrintableInfo}");
                    try
                    {
                        var authTokenResult = da.GetAuthToken();
                        if (!authTokenResult.Success)
                        {
                            continue;
                        }
                        if (authTokenResult.Token.Invalid)
                        {
                            _log.WarnMExt($"The BIM360 oAuth authorization token is invalid.  Please reset this in the Dalrafen host server oAuth settings.", null);
                            continue;
                        }
                        // Copies the shared API object with this token's data access, so the
                        // webhook calls run under this token rather than the one given to the
                        // constructor.
                        var webHookUtil = (Dalrafen.SkyScraperApiProxy.BIM360Api.Copy(da, _bim360Api).GetWebHooksUtil());

                        if (webHookUtil == null)
                        {
                            _log.WarnMExt($"Unable to get web hook utility for oAuth: {authTokenResult.Token.ToString()}", null);
                            continue;
                        }

                        var webHooks = webHookUtil.GetAllDataWebHooks(da.TokenIdentifier);
                        foreach (var wh in webHooks)
                        {
                            // A hook is kept only if no other token already owns an identical one,
                            // its event is in the supported set, and its folder group does not
                            // need repair. Otherwise it is deleted remotely and never cached.
                            if (!(canCreateWithToken(da.TokenIdentifier, wh)
                                && isOnValidEvent(wh)
                                && !needsModificationsButInAnExistingGroup(wh, webHooks)))
                            {
                                webHookUtil.DeleteDataWebHook(wh);
                            }
                            else
                            {
                                // Kept hooks are repaired before caching, so the cached copy
                                // carries the corrected filter.
                                patchWebHooks(webHookUtil, wh);
                                _allWebHooks.Add(wh);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        _log.Warn($"Unable to query for projects using token. Token Details: {da.PrintableInfo} Error Details: {exc.Message}");
                    }
                }
            }

            // Runs outside the lock and reports the total across all tokens scanned in this call.
            _log.Debug($"Watching {_allWebHooks.Count} Forge webhooks : {string.Join(",", _allWebHooks.Select(x => x.Id))}");
        }

        private bool isOnValidEvent(WebHookDetails wh)
        {
            if (!BIM360WebHooks.HookEvents.Contains(wh.Event))
            {
                _log.Debug($@"Web hook is on invalid event: {wh.Event}, removing.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fixes only one thing per call: a wrong extension filter is patched first, and only when
        /// the filter is already correct are the status and auto-reactivate flag fixed. A hook with
        /// a wrong filter and an inactive status therefore gets just the filter patch on this pass.
        /// Always returns true.
        /// </summary>
        private bool patchWebHooks(BIM360WebHooks webHookUtil, WebHookDetails wh)
        {
            // if the filter is wrong, just update it
            if (WebHookDetails.DefaultExtensionFilter != wh.Filter)
            {
                _log.Debug($@"Web hook {wh.Id}({wh.ProjectId}) is an invalid extension filter {wh.FilterAsDisplay}, updating to {WebHookDetails.DefaultExtensionFilter}");
                webHookUtil.PatchDataWebHook(wh, WebHookDetails.DefaultExtensionFilter);
                // Updates the local copy to match the patch, so later filter comparisons against
                // cached hooks see the new value.
                wh.Filter = WebHookDetails.DefaultExtensionFilter;
            }
            // if the status is inactive, just reactivate it
            else if (wh.Status != @"active" ||
                    wh.AutoReactivateHook.ToLower() != @"true")
            {
                if (wh.Status != @"active")
                {
                    _log.Info($@"Web hook for {wh.Id}({wh.ProjectId})  needs activating {wh.FilterAsDisplay}, updating.");
                }
                if (wh.AutoReactivateHook.ToLower() != @"true")
                {
                    _log.Info($@"Web hook for {wh.Id}({wh.ProjectId})  needs setting to auto reactivate {wh.FilterAsDisplay}, updating.");
                }

                webHookUtil.PatchDataWebHook(wh);
            }

            return true;
        }

        /// <summary>
        /// Returns false when a cached hook with the same project, folder, event and filter belongs
        /// to a different positive token id. Example: token 1 cached a hook on project P, folder F;
        /// when token 2 finds the same hook it is marked for deletion. Hooks cached under the same
        /// token id, or with a token id of 0, never block.
        /// </summary>
        private bool canCreateWithToken(int tokenId, WebHookDetails wh)
        {
            var webHookWithSameInfo = _allWebHooks.Where(x => x.ProjectId == wh.ProjectId
                                                            && x.FolderUrn == wh.FolderUrn
                                                            && x.Event == wh.Event
                                                            && x.TokenId > 0
                                                            && tokenId != x.TokenId
                                                            && wh.Filter == x.Filter).ToList();
            if (webHookWithSameInfo != null
                && webHookWithSameInfo.Count > 0)
            {
                _log.Debug(string.Format("The Web hook {0} {1} was found previously : {2} {3} {4}.  Marking for deletion.", wh.Id, wh.FilterAsDisplay, webHookWithSameInfo.First().Id, webHookWithSameInfo.First().FilterAsDisplay, webHookWithSameInfo.First().TokenId));
                return false;
            }
            return true;
        }
        /// <summary>
        /// Groups this token's hooks by project and folder, ignoring event. If the group has two or
        /// more hooks and any of them is inactive or has a non-default filter, the method returns
        /// true for every member, so the whole group is deleted. Example: two hooks on folder F,
        /// one inactive, means both go; a lone inactive hook is patched instead.
        /// </summary>
        private bool needsModificationsButInAnExistingGroup(WebHookDetails wh, List<WebHookDetails> webHooks)
        {
            var webHookGroup = webHooks.Where(x => x.ProjectId == wh.ProjectId &&
                                    x.FolderUrn == wh.FolderUrn).ToList();

            if (webHookGroup != null
                && webHookGroup.Count > 1)
            {
                if (webHookGroup.Any(x => x.Status == @"inactive")
                        || webHookGroup.Any(x => x.Filter != WebHookDetails.DefaultExtensionFilter))
                {
                    _log.Debug(string.Format("The Web hook {0} {1} was found in an inactive state with {2} other web hooks pointing to the same folder. Marking for deletion.", wh.Id, wh.FilterAsDisplay, webHookGroup.Count - 1));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a new list of cached hooks whose project id matches exactly, so callers can
        /// change it without affecting the cache.
        /// </summary>
        internal IList<WebHookDetails> Get(string projectId)
        {
            return _allWebHooks.Where(x => x.ProjectId == projectId).ToList();
        }

        /// <summary>
        /// Matches by Id only and removes at most the first match; an unknown hook is ignored.
        /// </summary>
        internal void Remove(WebHookDetails eh)
        {
            var rem = _allWebHooks.FirstOrDefault(x => x.Id == eh.Id);
            if (rem != null)
            {
                _allWebHooks.Remove(rem);
            }
        }

        /// <summary>
        /// Adds without checking for an existing hook with the same Id.
        /// </summary>
        internal void Add(WebHookDetails webHookDetails)
        {
            _allWebHooks.Add(webHookDetails);
        }
    }

}
