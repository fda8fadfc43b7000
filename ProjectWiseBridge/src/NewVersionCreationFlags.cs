/*
 * Two combinable bits: None is 0 and CopyAttrs | KeepRelations is 3.
 */
using System;

namespace ProjectWiseBridge
{
    [Flags]
    public enum NewVersionCreationFlags : UInt32
    {
        None = 0,
        CopyAttrs = 1 << 0,
        KeepRelations = 1 << 1,
    }
}
