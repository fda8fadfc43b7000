/*
 * Joins one directory user with every rule that applies to them. The constructor copies one rule's
 * settings and works out a per-project access map from it. Merge then folds further rules into the
 * same object and returns any conflict warnings. Flags are only ever switched on, access per
 * project keeps the highest level, and group names are added to the list. getAccessRules resolves
 * the project list either from the Controller's cached project ids or from the rule's selected
 * projects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalrafenADSynch {
    public class SynchConfigItemUser : SynchConfigItem {
        public DirectoryUser User { get; protected set; }


        public Dictionary<string, AccessTypeEnum> AccessRules { get; protected set; }

        /// <summary>
        /// The two lists are copied into new lists, so later Merge calls that add to them leave the
        /// source item's lists untouched.
        /// </summary>
        public SynchConfigItemUser(SynchConfigItem item, DirectoryUser user) {
            this.User = user;
            this.Name = item.Name;
            this.Filter = item.Filter;

            this.SetGlobalAdminYes = item.SetGlobalAdminYes;
            this.SetGlobalAdminNo = item.SetGlobalAdminNo;
            this.SetGlobalProjectCoordYes = item.SetGlobalProjectCoordYes;
            this.SetGlobalProjectCoordNo = item.SetGlobalProjectCoordNo;

            this.SetGlobalChangeRequestEditorNo = item.SetGlobalChangeRequestEditorNo;
            this.SetGlobalChangeRequestEditorYes = item.SetGlobalChangeRequestEditorYes;

            this.SetGlobalWebEditorNo = item.SetGlobalWebEditorNo;
            this.SetGlobalWebEditorYes = item.SetGlobalWebEditorYes;

            this.SetProjectSpecificRoles = item.SetProjectSpecificRoles;
            this.SetProjectRoleNone = item.SetProjectRoleNone;
            this.SetProjectRoleStandard = item.SetProjectRoleStandard;
            this.SetProjectRoleCoord = item.SetProjectRoleCoord;
            this.SetProjectRoleViewOnly = item.SetProjectRoleViewOnly;
            this.ApplyToAllProjects = item.ApplyToAllProjects;

            if ( item.ApplySelectedProjects != null ) {
                this.ApplySelectedProjects = new List<string>();
                this.ApplySelectedProjects.AddRange(item.ApplySelectedProjects);
            }

            this.SetGroupMembership = item.SetGroupMembership;
            if(item.AssignedGroups != null) {
                this.AssignedGroups = new List<string>();
                this.AssignedGroups.AddRange(item.AssignedGroups);
            }
            // May be null when the rule resolves to no projects; Merge creates the dictionary in
            // that case.
            this.AccessRules = getAccessRules(item);
        }

        /// <summary>
        /// Name is extended before the checks, so merging "B" into "A" gives "A,B", and the
        /// warnings quote that combined name.
        /// </summary>
        public List<string> Merge(SynchConfigItem item) {
            var warnings = new List<string>();
            Name = Name + "," + item.Name;

            // Each flag ends as the OR of both rules. If this object has No and the item brings
            // Yes, both Yes and No end up true and a warning saying "keeping Yes" is added. The
            // flags do not depend on merge order, but the wording of the warnings does.
            if ( item.SetGlobalAdminYes ) {
                if ( !SetGlobalAdminYes ) {
                    SetGlobalAdminYes = true;
                }
                if ( SetGlobalAdminNo ) {
                    SetGlobalAdminYes = true;
                    warnings.Add("SetGlobalAdmin: Yes, conflicts between " + item.Name + " and " + Name + " (keeping Yes)");
                }
            }
            // Setting No does not clear an existing Yes; the conflict is only reported.
            if ( item.SetGlobalAdminNo ) {
                if ( !SetGlobalAdminNo ) {
                    SetGlobalAdminNo = true;
                }
                if ( SetGlobalAdminYes ) {
                    warnings.Add("SetGlobalAdmin: No, conflicts between " + item.Name + " and " + Name + " (keeping Yes)");
                }
            }
            if ( item.SetGlobalProjectCoordYes ) {
                if ( !SetGlobalProjectCoordYes ) {
                    SetGlobalProjectCoordYes = true;
                }
                if ( SetGlobalProjectCoordNo ) {
                    SetGlobalProjectCoordYes = true;
                    warnings.Add("SetGlobalProjectCoord: Yes, conflicts between " + item.Name + " and " + Name + " (keeping Yes)");
                }
            }
            if ( item.SetGlobalProjectCoordNo ) {
                if ( !SetGlobalProjectCoordNo ) {
                    SetGlobalProjectCoordNo = true;
                }
                if ( SetGlobalProjectCoordYes ) {
                    warnings.Add("SetGlobalProjectCoord: No, conflicts between " + item.Name + " and " + Name + " (keeping Yes)");
                }
            }
            if ( item.SetGlobalChangeRequestEditorYes ) {
                if ( !SetGlobalChangeRequestEditorYes ) {
                    SetGlobalChangeRequestEditorYes = true;
                }
                if ( SetGlobalChangeRequestEditorNo ) {
                    SetGlobalChangeRequestEditorYes = true;
                    warnings.Add("SetGlobalChangeRequestEditor: Yes, conflicts between " + item.Name + " and " + Name + " (keeping Yes)");
                }
            }
            if ( item.SetGlobalChangeRequestEditorNo ) {
                if ( !SetGlobalChangeRequestEditorNo ) {
                    SetGlobalChangeRequestEditorNo = true;
                }
                if ( SetGlobalChangeRequestEditorYes ) {
                    warnings.Add("SetGlobalChangeRequestEditor: No, conflicts between " + item.Name + " and " + Name + " (keeping Yes)");
                }
            }
            if ( item.SetGlobalWebEditorYes ) {
                if ( !SetGlobalWebEditorYes ) {
                    SetGlobalWebEditorYes = true;
                }
                if ( SetGlobalWebEditorNo ) {
                    SetGlobalWebEditorYes = true;
                    warnings.Add("SetGlobalWebEditor: Yes, conflicts between " + item.Name + " and " + Name + " (keeping Yes)");
                }
            }
            if ( item.SetGlobalWebEditorNo ) {
                if ( !SetGlobalWebEditorNo ) {
                    SetGlobalWebEditorNo = true;
                }
                if ( SetGlobalWebEditorYes ) {
                    warnings.Add("SetGlobalWebEditor: No, conflicts between " + item.Name + " and " + Name + " (keeping Yes)");
                }
            }

            // Access rules are merged only when the incoming rule sets project-specific roles.
            if ( item.SetProjectSpecificRoles ) { SetProjectSpecificRoles = true; }
            if ( item.SetProjectSpecificRoles ) {
                var itemAccessRules = getAccessRules(item);
                if ( itemAccessRules != null ) {
                    if ( AccessRules == null ) { AccessRules = new Dictionary<string, AccessTypeEnum>(); }

                    foreach ( var kvp in itemAccessRules ) {
                        if ( AccessRules.ContainsKey(kvp.Key) ) {
                            // The larger enum value wins, so ViewOnly (1) already held and
                            // Coordinator (3) incoming leaves Coordinator, while a lower incoming
                            // level is ignored.
                            if ( kvp.Value > AccessRules[kvp.Key] ) {
                                AccessRules[kvp.Key] = kvp.Value;
                            }
                        } else {
                            AccessRules.Add(kvp.Key, kvp.Value);
                        }
                    }
                }
            }
            // we need to handle duplicate groups...
            if(item.SetGroupMembership) {
                // A null AssignedGroups on the incoming item counts as empty.
                if(AssignedGroups == null) { AssignedGroups = new List<string>(); }
                // When membership is already on, only group names not yet in the list are added.
                // Otherwise membership is switched on and the item's groups are appended as they
                // are.
                if(SetGroupMembership) {
                    foreach(var ag in item.AssignedGroups ?? Enumerable.Empty<string>()) {
                        if ( !AssignedGroups.Contains(ag) ) {
                            AssignedGroups.Add(ag);
                        }
                    }
                } else {
                    SetGroupMembership = true;
                    foreach ( var ag in item.AssignedGroups ?? Enumerable.Empty<string>() ) {
                        AssignedGroups.Add(ag);
                    }
                }
            }

            return warnings;
        }
        public override string ToString() {
            return "User: " + User.UserId + ": Rules: " + Name;
        }

        /// <summary>
        /// Returns null when the resolved project list is null or empty. A project id that appears
        /// twice makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, AccessTypeEnum> getAccessRules(SynchConfigItem item) {
            var accessRules = new Dictionary<string, AccessTypeEnum>();

            List<string> appProjs = null;
            if ( item.ApplyToAllProjects ) {
                appProjs = Controller.GetLastInstance().GetCachedProjectIds();
            } else {
                appProjs = item.ApplySelectedProjects;
            }
            if ( appProjs == null || appProjs.Count == 0 ) {
                return null;
            }
            foreach ( var proj in appProjs ) {
                var access = AccessTypeEnum.None;

                // The checks run in order and the last true flag wins. If both SetProjectRoleCoord
                // and SetProjectRoleViewOnly are set, the result is ViewOnly. With no role flag
                // set the result is None; SetProjectRoleNone is not read here.
                if ( item.SetProjectRoleStandard ) { access = AccessTypeEnum.Standard; }
                if ( item.SetProjectRoleCoord ) { access = AccessTypeEnum.Coordinator; }
                if ( item.SetProjectRoleViewOnly ) { access = AccessTypeEnum.ViewOnly; }
                if ( item.SetProjectRoleTaskCoord ) { access = AccessTypeEnum.TaskCoordinator; }
                accessRules.Add(proj, access);
            }
            return accessRules;
        }



        /// <summary>
        /// The numeric order is what Merge compares with greater-than, so a higher value replaces a
        /// lower one for the same project.
        /// </summary>
        public enum AccessTypeEnum : int {
            None = 0,
            ViewOnly = 1,
            Standard = 2,
            Coordinator = 3,
            TaskCoordinator = 4
        }
    }
}
