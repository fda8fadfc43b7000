/*
 * Flag bits, one per member, that can be combined; DEFAULT sets none and ALL, 0x1FFFF, sets bits 0
 * through 16, every named bit.
 */
using System;

namespace ProjectWiseBridge
{
    [Flags]
    public enum AADOCCREM : UInt32
    {
        DEFAULT = 0,
        /// <summary>
        /// Example: FILE_TYPE | DESCRIPTION is 0x1 | 0x20, giving 0x21.
        /// </summary>
        FILE_TYPE = 0x00000001 << 0,
        ITEM_TYPE = 0x00000001 << 1,
        APPLICATION = 0x00000001 << 2,
        DEPARTMENT = 0x00000001 << 3,
        FILE_NAME = 0x00000001 << 4,
        DESCRIPTION = 0x00000001 << 5,
        STORAGE_ID = 0x00000001 << 6,
        VERSION = 0x00000001 << 7,
        WORK_FILE = 0x00000001 << 8,
        FLAGS = 0x00000001 << 9,
        WORKSPACE_PROFILE = 0x00000001 << 10,
        ATTRIBUTE_ID = 0x00000001 << 11,
        PROJECT_GUID = 0x00000001 << 12,
        DOCUMENT_GUID = 0x00000001 << 13,
        MIME_TYPE = 0x00000001 << 14,
        HANDLED_RELATIONS = 0x00000001 << 15,
        DOC_NAME = 0x00000001 << 16,
        ALL = 0x0001FFFF,
    }
}
