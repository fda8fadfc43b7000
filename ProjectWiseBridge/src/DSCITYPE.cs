/*
 * Item-type codes stored as unsigned 32-bit values, each written as 1 plus an offset, so
 * DEFAULT_ROOT is 1 and SAVED_QUERY_ITEM is 23.
 */
using System;

namespace ProjectWiseBridge
{
    public enum DSCITYPE : UInt32
    {
        NONE = 0,
        DEFAULT_ROOT = 0x00000001 + (0),

        //  DataSources
        DATASOURCE_ROOT =   0x00000001 + (1),
        DATASOURCE =        0x00000001 + (2),

        //  Pw Vault
        VAULTROOT =     0x00000001 + (3),
        DMSVAULT =      0x00000001 + (4),
        DMSDOCUMENT =   0x00000001 + (5),

        //  Message Folders
        MSGFLDRROOT =       0x00000001 + (10),
        MSGFOLDER =         0x00000001 + (11),
        MSGSPECIALFOLDER =  0x00000001 + (12),

        //  User Workspace Profiles
        UWSPROOT =      0x00000001 + (13),
        UWSPACE =       0x00000001 + (14),
        UWSPACE_FOLDER =0x00000001 + (15),
        UWSPACE_USER =  0x00000001 + (16),
        DMSDOCUMENTSET = 0x00000001 + (17),
        HTMLPG =        0x00000001 + (18),

        // Ad-hoc Search
        SEARCH_RESULTS =    0x00000001 + (19),

        //  Saved Query ItemTypes
        SAVED_QUERY_ROOT =  0x00000001 + (20),
        SAVED_QUERY_TYPE =  0x00000001 + (21),
        SAVED_QUERY_ITEM =  0x00000001 + (22),
        
        /// <summary>
        /// ALL is UInt32.MaxValue, 0xFFFFFFFF, not a bitwise union of the members, which are
        /// sequential numbers rather than single bits.
        /// </summary>
        ALL = UInt32.MaxValue,
    }
}
