/*
 * Holds the model locks for a locks page, a flag for whether reading locks had errors, and the
 * page's menu navigation model.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;
using System.Collections.Generic;

namespace AdministratorConsole.Models.ServerController
{
    public class LocksViewModel
    {
        #region Public Constructors

        public LocksViewModel()
        {
            // A new model reports no errors and an empty lock list until a controller fills them.
            LockErrors = false;
            ModelLocks = new List<ModelLock>();
        }

        #endregion Public Constructors

        #region Public Properties

        public bool LockErrors { get; set; }
        public List<ModelLock> ModelLocks { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
        #endregion Public Properties
    }
}
