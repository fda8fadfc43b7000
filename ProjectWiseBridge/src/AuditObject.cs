/*
 * Type code at byte 0, then gID and iID overlaid at byte 4, so writing iID overwrites gID's first
 * four bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace ProjectWiseBridge
{
    [StructLayout(LayoutKind.Explicit)]
    public struct AuditObject
    {
        [FieldOffset(0)]
        public Int32 iObjectType;

        [FieldOffset(4)]
        public Guid gID;

        [FieldOffset(4)]
        public Int32 iID;
    }
}
