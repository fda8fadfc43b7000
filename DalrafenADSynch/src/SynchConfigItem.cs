/*
 * Holds the settings of one synchronisation rule: a name, an LDAP filter, separate Yes and No
 * flags for each global right, project role flags with their project scope, and group membership.
 * Instructions turns the true flags into a readable summary, and ToString prefixes that summary
 * with the rule name. The fields marked OptionalField let data that was serialized before they
 * existed still deserialize, leaving them at false or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace DalrafenADSynch {
    [Serializable]
    public class SynchConfigItem {
        /// <summary>
        /// VersionAdded 2 marks these members as missing from older serialized data, so their
        /// absence is not an error.
        /// </summary>
        [OptionalField(VersionAdded = 2)]
        public bool SetGroupMembership = false;
        [OptionalField(VersionAdded = 2)]
        public List<string> AssignedGroups;

        [OptionalField(VersionAdded = 2)]
        public bool SetProjectRoleTaskCoord = false;

        public string Name { get; set; }

        public string Filter { get; set; }

        /// <summary>
        /// Yes and No are independent booleans, so both, one or neither may be true;
        /// generateInstructions lists each one that is.
        /// </summary>
        private bool _setGlobalChangeRequestEditorYes = false;
        public bool SetGlobalChangeRequestEditorYes {
            get { return _setGlobalChangeRequestEditorYes; }
            set { _setGlobalChangeRequestEditorYes = value; }
        }

        private bool _setGlobalChangeRequestEditorNo = false;
        public bool SetGlobalChangeRequestEditorNo {
            get { return _setGlobalChangeRequestEditorNo; }
            set { _setGlobalChangeRequestEditorNo = value; }
        }

        private bool _setGlobalWebEditorYes = false;
        public bool SetGlobalWebEditorYes {
            get { return _setGlobalWebEditorYes; }
            set { _setGlobalWebEditorYes = value; }
        }

        private bool _setGlobalWebEditorNo = false;
        public bool SetGlobalWebEditorNo {
            get { return _setGlobalWebEditorNo; }
            set { _setGlobalWebEditorNo = value; }
        }

        public bool SetGlobalAdminYes { get; set; }
        public bool SetGlobalAdminNo { get; set; }
        public bool SetGlobalProjectCoordYes { get; set; }
        public bool SetGlobalProjectCoordNo { get; set; }

        public bool SetProjectSpecificRoles { get; set; }

        public bool SetProjectRoleNone { get; set; }
        public bool SetProjectRoleStandard { get; set; }
        public bool SetProjectRoleCoord { get; set; }
        public bool SetProjectRoleViewOnly { get; set; }

        public bool ApplyToAllProjects { get; set; }

        public List<string> ApplySelectedProjects { get; set; }

        /// <summary>
        /// Recomputed from the flags on every read, so it always matches the current settings.
        /// </summary>
        public string Instructions {
            get {
                return generateInstructions();
            }
        }

        public SynchConfigItem() {
            SetProjectRoleNone = true;
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the copy shares the AssignedGroups and
        /// ApplySelectedProjects lists with the original.
        /// </summary>
        public SynchConfigItem Copy() {
            return (this.MemberwiseClone() as SynchConfigItem);
        }
        public override string ToString() {
            return Name + ": " + Instructions;
        }
        /// <summary>
        /// With only SetGlobalAdminYes and SetProjectSpecificRoles set, and SetProjectRoleNone left
        /// true by the constructor, this gives "Set: Global Admin: Yes,Project Role: None: Selected
        /// Project(s)". With no flags set it gives "Set: ".
        /// </summary>
        private string generateInstructions() {
            var sb = "Set: ";

            var apply = "";

            var ls = new List<string>();
            if ( SetGlobalAdminYes ) { ls.Add("Global Admin: Yes"); }
            if ( SetGlobalAdminNo ) { ls.Add("Global Admin: No"); }
            if ( SetGlobalProjectCoordYes ) { ls.Add("Global Coordinator: Yes"); }
            if ( SetGlobalProjectCoordNo ) { ls.Add("Global Coordinator: No"); }

            if ( SetGlobalChangeRequestEditorNo ) { ls.Add("Global Change Request Editor: No"); }
            if ( SetGlobalChangeRequestEditorYes ) { ls.Add("Global Change Request Editor: Yes"); }

            if ( SetGlobalWebEditorYes ) { ls.Add("Global Web Editor: Yes"); }
            if ( SetGlobalWebEditorNo ) { ls.Add("Global Web Editor: No"); }

            // Role flags and the project scope only appear when SetProjectSpecificRoles is true.
            // The names of the selected projects are never listed.
            if ( SetProjectSpecificRoles ) {
                if ( SetProjectRoleNone ) { ls.Add("Project Role: None"); }
                if ( SetProjectRoleStandard ) { ls.Add("Project Role: Standard"); }
                if ( SetProjectRoleCoord ) { ls.Add("Project Role: Coordinator"); }
                if ( SetProjectRoleViewOnly ) { ls.Add("Project Role: View-Only"); }
                if ( SetProjectRoleTaskCoord ) { ls.Add("Project Role: Task Coordinatator"); }
                if ( ApplyToAllProjects ) {
                    apply = ": All Projects";
                } else {
                    apply = ": Selected Project(s)";
                }
            }
            if ( SetGroupMembership ) { ls.Add("Set Group Membership"); }

            return sb + string.Join(",", ls) + apply;
        }
    }
}
