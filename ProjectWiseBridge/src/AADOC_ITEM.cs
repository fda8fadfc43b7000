/*
 * Two 32-bit ids, project then document, held together as one value.
 */
using System;

namespace ProjectWiseBridge
{
    public struct AADOC_ITEM
    {
        public Int32 lProjectId;
        public Int32 lDocumentId;
    }
}
