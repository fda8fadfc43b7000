/*
 * Chooses between the Search and Content scan APIs for each request while reacting to HTTP 429
 * throttling. Add429Call counts 429 responses inside a time window that starts at the first one.
 * Each GetScanType call first runs check, which flips the global mode when the count passes the
 * retry limit inside that window, and restores a fresh Search state once Content has been active
 * longer than the window. Per-folder modes set through SetFolderScanType override the global mode
 * until such a restore replaces the state.
 */
using Dalrafen.SkyScraperMonitor;
using Dalrafen.SkyScraperMonitor.ModelScanRefactor;
using System;
using System.Collections.Generic;

namespace Dalrafen.SkyScraperApiProxy
{
    public class ScanSwitchHelperNew
    {
        public int _numberOf429;

        internal DateTime DateStart429Check = DateTime.MinValue;

        internal class ScanState
        {
            internal SearchParametersNew.SearchApiType _currentMode;

            internal DateTime DateSwitched = DateTime.MinValue;

            private readonly IDictionary<string, SearchParametersNew.SearchApiType> _folderScanType = new Dictionary<string, SearchParametersNew.SearchApiType>();

            public ScanState()
            {
                _currentMode = SearchParametersNew.SearchApiType.Search;

                DateSwitched = DateTime.Now;
            }

            public ScanState(SearchParametersNew.SearchApiType mode)
            {
                _currentMode = mode;

                DateSwitched = DateTime.Now;
            }

            /// <summary>
            /// Flips in both directions, so 429s received while already in Content switch back to
            /// Search; setting DateSwitched restarts the revert timer.
            /// </summary>
            internal void Toggle()
            {
                _currentMode = _currentMode == SearchParametersNew.SearchApiType.Search ? SearchParametersNew.SearchApiType.Content : SearchParametersNew.SearchApiType.Search;

                DateSwitched = DateTime.Now;
            }

            internal static ScanState Init()
            {
                return new ScanState();
            }

            internal bool IsSearch()
            {
                return _currentMode == SearchParametersNew.SearchApiType.Search;
            }

            /// <summary>
            /// A folder override wins only for a non-empty urn that has an entry; otherwise the
            /// global mode answers.
            /// </summary>
            internal bool IsSearch(string folderUrn)
            {
                if (!string.IsNullOrEmpty(folderUrn) && _folderScanType.ContainsKey(folderUrn))
                {
                    return _folderScanType[folderUrn] == SearchParametersNew.SearchApiType.Search;
                }
                return IsSearch();
            }

            /// <summary>
            /// Empty urns are ignored, and a repeated urn overwrites its earlier mode.
            /// </summary>
            internal void SetFolderScanType(string folderUrn, SearchParametersNew.SearchApiType mode)
            {
                if (string.IsNullOrEmpty(folderUrn))
                    return;

                if (_folderScanType.ContainsKey(folderUrn))
                {
                    _folderScanType[folderUrn] = mode;
                }
                else
                {
                    _folderScanType.Add(folderUrn, mode);
                }
            }
        }

        private ScanState _currentScanState;
        private readonly Log4NetExt _logExt;


        public ScanSwitchHelperNew(Log4NetExt logExt)
        {
            _currentScanState = ScanState.Init();

            _logExt = logExt;

            DateStart429Check = DateTime.Now;
        }

        /// <summary>
        /// True only when the count exceeds the limit while the window is still open. For example,
        /// if maxRetryBeforeSwitchScanMechanism is 3, a fourth 429 within the window triggers a
        /// toggle, while the same count after the window has closed does not.
        /// </summary>
        private bool needsToggle()
        {
            if (_numberOf429 > HTTPClientRequestConsts.maxRetryBeforeSwitchScanMechanism)
            {
                var delay = DateTime.Now - DateStart429Check;
                if (delay.TotalMinutes < HTTPClientRequestConsts.defaultToggleScanMechanismInMinutes)
                {
                    _logExt?.Info($"Too many 429's ({_numberOf429})! Changing scan state from {_currentScanState._currentMode}");
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only Content can revert, and the elapsed time is measured from the last toggle rather
        /// than from the start of the 429 window.
        /// </summary>
        private bool needsRevert()
        {
            if (_currentScanState._currentMode == SearchParametersNew.SearchApiType.Content)
            {
                var delay = DateTime.Now - _currentScanState.DateSwitched;

                if (delay.TotalMinutes > HTTPClientRequestConsts.defaultToggleScanMechanismInMinutes)
                {
                    _logExt?.Info($"Reverting to original search scan state because enough time has passed.");
                    return true;
                }
            }
            return false;
        }

        internal void Add429Call()
        {
            // Starts a new window on the first 429 or once the window has run its full length, so
            // old hits never add to the count; the increment then records the current hit.
            if (_numberOf429 == 0 || (DateTime.Now - DateStart429Check).TotalMinutes >= HTTPClientRequestConsts.defaultToggleScanMechanismInMinutes)
            {
                _numberOf429 = 0;
                DateStart429Check = DateTime.Now;
            }
            _numberOf429 += 1;
        }

        internal void SetFolderScanType(string folderId, SearchParametersNew.SearchApiType mode)
        {
            _currentScanState.SetFolderScanType(folderId, mode);
        }

        internal SearchParametersNew.SearchApiType GetScanType(string folderUrn, bool forceContent)
        {
            // Runs even when forceContent is set, so a pending toggle or revert still takes effect
            // on this call.
            check();

            if (forceContent)
            {
                return SearchParametersNew.SearchApiType.Content;
            }
            
            if (!_currentScanState.IsSearch(folderUrn))
            {
                return SearchParametersNew.SearchApiType.Content;
            }

            return SearchParametersNew.SearchApiType.Search;
        }

        private void reset429Count()
        {
            _numberOf429 = 0;
            DateStart429Check = DateTime.Now;
        }

        private void check()
        {
            if (needsToggle())
            {
                _currentScanState.Toggle();

                reset429Count();
            }

            if (needsRevert())
            {
                // A fresh state resets the mode to Search and drops every per-folder override.
                _currentScanState = ScanState.Init();

                reset429Count();
            }
        }
    }
}
