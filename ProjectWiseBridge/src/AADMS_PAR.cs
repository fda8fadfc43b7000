/*
 * Integer codes arranged mostly in blocks of ten. A block usually opens with a base member and
 * ends with a *_LAST marker. Many members are written as base plus offset, so they move with the
 * base. Several names share one value, and an enum lookup by that value may return any one of
 * them, so compare numbers rather than names.
 */
namespace ProjectWiseBridge
{
    public enum AADMS_PAR : int
    {
        MIN_VALUE = 100,

        GEN = 110,
        GEN_USE_AUDIT_TRAIL = 111,
        GEN_USE_ACCESS_CONTROL = 112,
        GEN_EXP_POLICY = 113,
        GEN_READONLY_LOGIN_ONLY = 114,
        ADMS_PAR_GEN_LAST = 115,

        PRO = 120,
        /// <summary>
        /// Offsets from PRO give 121 through 124; 125 and 126 have no name.
        /// </summary>
        PRO_CREATE_MOD_DEL = PRO + 1,
        PRO_STATES = PRO + 2,
        PRO_CREATE = PRO + 3,
        PRO_DELETE = PRO + 4,

        PRO_CAN_TOGGLE_SHAREABLE = 127,
        PRO_LAST = 128,

        DLG = 130,
        /// <summary>
        /// DLG plus 1 to 6 gives 131 through 136, so DLG_LAST at 137 sits just past the last
        /// offset.
        /// </summary>
        DLG_ADMIN = DLG + 1,
        DLG_GROUPS = DLG + 2,
        DLG_VERSIONS = DLG + 3,
        DLG_ICONS = DLG + 4,
        DLG_ATTR_SILENT_UPDT = DLG + 5,
        DLG_ATTR_FLAGS = DLG + 6,
        DLG_LAST = 137,

        DOC_WORKFLOW_STATE = 138,
        DOC_CAPTIVE_ENVIRONMENT = 139,
        DOC = 140,
        DOC_CREATE_MOD_DEL = DOC + 1,
        DOC_STATES_VERSIONS = DOC + 2,
        DOC_CREATE_FILE_NAME = DOC + 3,
        DOC_CREATE_VERSION_NAME = DOC + 4,
        DOC_FILE_NAME = DOC + 5,
        DOC_VERSION_NAME = DOC + 6,
        DOC_ALLOW_VERSION_CO = DOC + 7,
        DOC_CREATE = DOC + 8,
        DOC_DELETE = DOC + 9,
        /// <summary>
        /// DOC plus 1 to 9 gives 141 through 149; DOC_LAST and DIS below both equal 150.
        /// </summary>
        DOC_LAST = 150,

        DIS = 150,
        DIS_SHOW_VERSION = DIS + 1,
        DIS_HIDE_PROJECTHIERARCHY = DIS + 4,
        DIS_LAST = 155,

        WRK = 170,
        WRK_WORKING_DIRECTORY = WRK + 1,
        WRK_LAST = 174,

        DOC_EXT_USE_RECYCLEBIN = 181,
        /// <summary>
        /// DOC_EXT_USE_RECYCLEBIN (181) plus 1 to 4 gives 182 through 185, just below
        /// DOC_EXT_CAN_TOGGLE_SHAREABLE at 186.
        /// </summary>
        DOC_EXT_LEAVEOPY_ON = DOC_EXT_USE_RECYCLEBIN + 1,
        DOC_EXT_USE_UPTODATE_COPY = DOC_EXT_USE_RECYCLEBIN + 2,
        DOC_EXT_SETFINALSTATUS = DOC_EXT_USE_RECYCLEBIN + 3,
        DOC_EXT_REMOVEFINALSTATUS = DOC_EXT_USE_RECYCLEBIN + 4,

        DOC_EXT_CAN_TOGGLE_SHAREABLE = 186,
        DOC_EXT_FREE = 187,
        DOC_EXT_LAST = 188,

        NFLDR_OPTS = 210,
        GLISTS_OPTS = 211,
        UWSP_OPTS = 212,
        OPERATION_FLAGS = 213,
        OP_DBLCLICK = 214,

        /// <summary>
        /// The CNF range runs from 220 to 235 in three sub-ranges, each FIRST equal to its FLAGS
        /// member (220, 225, 230); CNF_DOC_LAST and CNF_LAST both close at 235.
        /// </summary>
        CNF_FIRST = 220,
        CNF_ACT_FIRST = 220,
        CNF_ACT_FLAGS = 220,
        CNF_ACT_ACTION = 221,
        CNF_ACT_LAST = 222,

        CNF_VER_FIRST = 225,
        CNF_VER_FLAGS = 225,
        CNF_VER_FORMAT = 226,
        CNF_VER_LAST = 227,

        CNF_DOC_FIRST = 230,
        CNF_DOC_FLAGS = 230,
        CNF_DOC_NAME_ACTION = 231,
        CNF_DOC_NAME_FORMAT = 232,
        CNF_DOC_FNAME_ACTION = 233,
        CNF_DOC_FNAME_FORMAT = 234,
        CNF_DOC_LAST = 235,
        CNF_LAST = 235,

        AUDIT_TRAIL = 250,
        AUDIT_TRAIL_REP = 251,
        AUDIT_TRAIL_COMMENT = 252,
        AUDIT_TRAIL_DEL = 253,
        ADM = 260,
        ADM_OPTS = 261,
        ADM_AUTHORIZE_DELEGATION = 262,

        DLG_FIRST2 = 270,
        UI_FEATURE = 270,
        DLG_LAST2 = 271,
  
        MANAGED_WORKSPACEPROFILE = 280,
        MWP_EXORT_REL_RES_ERR = 281,

        RICH_PROJECT_ACCESS = 290,

        LICENSE_SOURCE = 300,
	
        NET = 320,
        NET_ENABLE_DELTA_FILE_XFER = 321,
        NET_ENABLE_COMPRESSION = 322,
        NET_LAST = 322,

        LAST = 1000,
    };
}
