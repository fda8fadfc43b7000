/*
 * Plain field bundle of 32-bit counts, raw IntPtr pointers, flags and two date strings; the struct
 * neither allocates nor frees memory behind its pointers, so whoever fills them owns that memory.
 */
using System;

namespace ProjectWiseBridge
{
    public struct AuditCriteria
    {
        public Int32 lObjectType;
        public Int32 lObjectCount;
        public IntPtr lpObjects;
        public bool bRecursive;
        public bool bIncludeChildObjects;
        public Int32 lActionCount;
        public IntPtr lplActions;
        public UInt32 ulDateTimeType;
        public string lpctstrStartDate;
        public string lpctstrEndDate;
        public Int32 lUserCount;
        public IntPtr lplUsers;
    }
}
