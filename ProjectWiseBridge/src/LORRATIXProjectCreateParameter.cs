/*
 * C# structs default to sequential layout, so field order here is memory order; reordering or
 * inserting fields changes the layout that native code receives.
 */
using System;
using System.Runtime.InteropServices;

namespace ProjectWiseBridge
{
    public struct LORRATIXProjectCreateParameter
    {
        public AADMSPROJF _ulMask;
        public Int32 _lProjectId;
        public Int32 _lEnvironmentId;
        public Int32 _lParentId;
        public Int32 _lStorageId;
        public Int32 _lManagerId;
        public Int32 _lTypeId;
        public Int32 _lWorkflowId;
        /// <summary>
        /// Marshaled as a pointer to a null-terminated UTF-16 string, as is _sDesc below.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string _sName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string _sDesc;
        public Int32 _lManagerType;
        public Int32 _lWorkspaceProfileId;

        public Guid _gProjectGuid;
        public Int32 _lComponentClassId;
        public Int32 _lComponentInstanceId;
        public AADMSPROJF _uProjFlagMask;
        public UInt32 _uProjFlags;
    }
}
