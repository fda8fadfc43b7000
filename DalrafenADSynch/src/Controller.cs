/*
 * Synchronizes directory users into Dalrafen. GetUserRules queries the directory once per
 * configured rule and merges all rules that select the same user. Synch signs in and loads the
 * existing projects, users and groups once. For each merged rule it then creates or updates the
 * web user and applies global roles, project assignments and group memberships. The project ids
 * loaded by Synch stay in the instance for GetCachedProjectIds, and the most recently constructed
 * Controller is kept statically for GetLastInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DalrafenADSynch.AdminService;
using DalrafenADSynch.GroupService;
using log4net;

namespace DalrafenADSynch {
    /// <summary>
    /// Runs one synch: reads the users each rule's filter selects from the directory, merges the
    /// rules per user, and creates/updates those users, their roles and groups in Dalrafen.
    /// </summary>
    public class Controller {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set by every constructor call; null until a Controller exists.
        /// </summary>
        private static Controller _lastInstance;

        private readonly SynchConfigModel _config;
        private readonly IDirectoryProvider _directory;
        /// <summary>
        /// Empty until Synch loads the projects, and replaced on each Synch.
        /// </summary>
        private List<string> _projectIds = new List<string>();

        public Controller(SynchConfigModel config, IDirectoryProvider directory) {
            _config = config;
            _directory = directory;
            _lastInstance = this;
        }

        public static Controller GetLastInstance() {
            return _lastInstance;
        }

        /// <summary>
        /// The Dalrafen project ids read at the start of the synch ("all projects" rules).
        /// </summary>
        public List<string> GetCachedProjectIds() {
            return _projectIds;
        }

        /// <summary>
        /// One entry per directory user, holding every rule whose filter selected that user.
        /// </summary>
        public Dictionary<string, SynchConfigItemUser> GetUserRules() {
            // Keys use the default case-sensitive comparer, so user ids that differ only in case
            // get separate entries.
            var userRules = new Dictionary<string, SynchConfigItemUser>();
            foreach ( var item in _config.SynchItems ) {
                var users = _directory.GetUsers(item.Filter);
                // A rule whose query returns null is skipped. Later rules for an already seen user
                // are merged in config order, and any warnings Merge returns are logged.
                if ( users == null ) { continue; }
                foreach ( var user in users ) {
                    if ( userRules.ContainsKey(user.UserId) ) {
                        foreach ( var warning in userRules[user.UserId].Merge(item) ) { _Log.Warn(warning); }
                    } else {
                        userRules.Add(user.UserId, new SynchConfigItemUser(item, user));
                    }
                }
            }
            return userRules;
        }

        public void Synch() {
            // The configured password is encrypted with EncryptionHelper before it is sent to
            // DalrafenSignIn; a null or empty token aborts the whole synch before any call that
            // changes data.
            var password = CentralServerWebServices.Helpers.EncryptionHelper.Encrypt(_config.DalrafenPassword, "ENCRYPTION_KEY_PLACEHOLDER", true);
            var token = ServiceFactory.GetSecurity(_config.DalrafenServer, _config.UseSSL).DalrafenSignIn(_config.DalrafenUser, password, Environment.MachineName);
            if ( string.IsNullOrEmpty(token) ) {
                throw new ApplicationException("Unable to sign in to Dalrafen as " + _config.DalrafenUser);
            }
            // One header serves every later call; Call copies it into each request with the target
            // service's namespace.
            var header = new DalrafenServiceHeader() { UserName = _config.DalrafenUser, Token = token, MachineName = Environment.MachineName };
            var admin = ServiceFactory.GetAdmin(_config.DalrafenServer, _config.UseSSL);
            var groups = ServiceFactory.GetGroups(_config.DalrafenServer, _config.UseSSL);

            // Projects, users and groups are read once. Users created in the loop are not added to
            // webUsers, while new groups are added to webGroups.
            _projectIds = admin.GetAllProjects(header).Select(p => p.Id).ToList();
            var webUsers = admin.GetAllUsers(header).ToList();
            var webGroups = groups.GetAllGroups(header).ToList();

            foreach ( var rule in GetUserRules().Values ) {
                _Log.Info(rule.ToString());
                // The first web user whose directory id or email matches, ignoring case, is taken;
                // a match on email alone also turns an existing non-directory user into a
                // directory user below.
                var webUser = webUsers.FirstOrDefault(w => string.Equals(w.ActiveDirectoryUserId, rule.User.UserId, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(w.Email, rule.User.Email, StringComparison.OrdinalIgnoreCase));
                if ( webUser == null ) {
                    // New users get the directory id as both Revit user name and directory id, and
                    // a random GUID as password. Only the returned id is kept; the assignments
                    // below fill in the rest before UpdateUser.
                    var id = admin.CreateUser(header, rule.User.FirstName, rule.User.LastName, rule.User.Email, rule.User.UserId, true, rule.User.UserId, Guid.NewGuid().ToString());
                    _Log.Info("Created user " + rule.User.UserId + ": " + id);
                    webUser = new WebUser() { ExternalId = id };
                }
                webUser.FirstName = rule.User.FirstName;
                webUser.LastName = rule.User.LastName;
                webUser.Email = rule.User.Email;
                webUser.IsActiveDirectoryUser = true;
                webUser.ActiveDirectoryUserId = rule.User.UserId;
                SetGlobalRoles(webUser, rule);
                admin.UpdateUser(header, webUser);

                if ( rule.SetProjectSpecificRoles && rule.AccessRules != null ) {
                    // Projects with access None are left out; e.g. {P1: ViewOnly, P2: None} sends
                    // one assignment, P1 as Viewer.
                    var assignments = rule.AccessRules.Where(r => r.Value != SynchConfigItemUser.AccessTypeEnum.None)
                        .Select(r => new ProjectAssignment() { ProjectId = r.Key, ProjectRole = ToProjectRole(r.Value) }).ToArray();
                    admin.SetProjectAssignments(header, webUser.ExternalId, assignments);
                }

                if ( rule.SetGroupMembership && rule.AssignedGroups != null ) {
                    foreach ( var groupName in rule.AssignedGroups ) {
                        // Group names match case-sensitively. A missing group is created with a
                        // new GUID id and cached so later users in this run reuse it, and each
                        // user is added with one call per group.
                        var webGroup = webGroups.FirstOrDefault(g => g.Name == groupName);
                        if ( webGroup == null ) {
                            webGroup = new WebGroup() { ExternalId = Guid.NewGuid().ToString(), Name = groupName };
                            groups.CreateGroup(header, webGroup.ExternalId, webGroup.Name);
                            webGroups.Add(webGroup);
                        }
                        groups.AddUsersToGroup(header, webGroup.ExternalId, new[] { webUser });
                    }
                }
            }
        }

        /// <summary>
        /// Yes adds the role and No removes it; where merged rules set both, Yes is kept.
        /// </summary>
        public static void SetGlobalRoles(WebUser webUser, SynchConfigItemUser rule) {
            setRole(webUser, WebUserRole.Administrator, rule.SetGlobalAdminYes, rule.SetGlobalAdminNo);
            setRole(webUser, WebUserRole.ProjectCoordinator, rule.SetGlobalProjectCoordYes, rule.SetGlobalProjectCoordNo);
            setRole(webUser, WebUserRole.ChangeRequestEditor, rule.SetGlobalChangeRequestEditorYes, rule.SetGlobalChangeRequestEditorNo);
            setRole(webUser, WebUserRole.WebEditor, rule.SetGlobalWebEditorYes, rule.SetGlobalWebEditorNo);
        }

        /// <summary>
        /// Cases: yes adds the role unless it is already present; no without yes removes it, which
        /// does nothing when the role is absent; neither leaves the roles unchanged.
        /// </summary>
        private static void setRole(WebUser webUser, WebUserRole role, bool yes, bool no) {
            if ( yes && !webUser.GlobalRoles.Contains(role) ) {
                webUser.GlobalRoles.Add(role);
            } else if ( no && !yes ) {
                webUser.GlobalRoles.Remove(role);
            }
        }

        /// <summary>
        /// Any access value not listed, including None, maps to Standard; Synch filters None out
        /// before calling this.
        /// </summary>
        internal static ProjectUserRole ToProjectRole(SynchConfigItemUser.AccessTypeEnum access) {
            switch ( access ) {
                case SynchConfigItemUser.AccessTypeEnum.ViewOnly: return ProjectUserRole.Viewer;
                case SynchConfigItemUser.AccessTypeEnum.Coordinator: return ProjectUserRole.Coordinator;
                case SynchConfigItemUser.AccessTypeEnum.TaskCoordinator: return ProjectUserRole.TaskCoordinator;
                default: return ProjectUserRole.Standard;
            }
        }
    }
}
