/*
 * Fields are laid out in declaration order, since C# structs default to sequential layout, and
 * _ulMask takes AADOCCREM flags. Strings marked LPWStr marshal as pointers to null-terminated
 * UTF-16 text. The two Guid fields are held inline at 16 bytes each.
 */
using System;
using System.Runtime.InteropServices;

namespace ProjectWiseBridge
{
    public struct ProjectWiseDocumentCreateParameter
    {
        public AADOCCREM _ulMask;
        public Int32 _lProjectId;
        public Int32 _lDocumentId;
        public Int32 _lFileType;
        public Int32 _lItemType;
        public Int32 _lApplicationId;
        public Int32 _lDepartmentId;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string _sFileName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string _sName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string _sDesc;
        public Int32 _lStorageId;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string _sSourceFile;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string _sVersion;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string _sWorkingFile;
        public Int32 _lBufferSize;
        public UInt32 _ulFlags;
        public Int32 _lWorkspaceProfileId;
        /// <summary>
        /// With no MarshalAs attribute, this bool marshals by default as a 4-byte Win32 BOOL.
        /// </summary>
        public bool _bLeaveOut;
        public Int32 _iAttributeId;
        public Guid _gProjectGuid;
        public Guid _gDocumentGuid;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string _sMimeType;
        public UInt32 _ulHandledRelations;
    }
}
