/*
 * Single-bit masks in bits 16 to 20 of a 32-bit value; ALL, 0x1F0000, sets that whole five-bit
 * span.
 */
using System;

namespace ProjectWiseBridge
{
    public enum AADMS_STYPEMASK : UInt32
    {
        FLAT = 0x00000001 << 16,
        LOGICAL = 0x00000001 << 17,
        REDLINE = 0x00000001 << 19,
        REF = 0x00000001 << 20,
        ALL = 0x001F0000,
    }
}
