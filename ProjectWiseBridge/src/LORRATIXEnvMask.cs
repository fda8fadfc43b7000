/*
 * Combinable single bits 0 to 6, so NAME is 0x10; ALL sets all 32 bits, more than the seven named
 * ones.
 */
using System;

namespace ProjectWiseBridge
{
    [Flags]
    public enum LORRATIXEnvMask : UInt32
    {
        NONE = 0,
        ID = 0x00000001 << 0,
        TABLEID = 0x00000001 << 1,
        FLAGS = 0x00000001 << 2,
        ATTRNO = 0x00000001 << 3,
        NAME = 0x00000001 << 4,
        DESC = 0x00000001 << 5,
        VIEWID = 0x00000001 << 6,
        ALL = 0xFFFFFFFF,
    }
}
