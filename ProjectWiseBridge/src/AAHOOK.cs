/*
 * Integer codes grouped mostly by hundreds, with comments marking the area each block covers; most
 * blocks start at a value ending in 02. The numbers are not contiguous, so a value between FIRST
 * and LAST_RESERVED need not match any named member.
 */
using System;

namespace ProjectWiseBridge
{
    public enum AAHOOK : int
    {
        /// <summary>
        /// LOGIN is defined as FIRST, so both names denote 1002.
        /// </summary>
        FIRST = 1002,

        //  Session
        LOGIN = FIRST,
        LOGOUT = 1003,

        //  Projects
        CREATE_PROJECT = 1102,
        MOVE_PROJECT = 1103,
        DELETE_PROJECT = 1104,
        MODIFY_PROJECT = 1105,
        PROJECT_WORKFLOW = 1106,
        CHECKOUT_PROJECT = 1107,
        COPYOUT_PROJECT = 1108,
        PURGE_PROJECT = 1109,
        EXPORT_PROJECT = 1110,

        // Project Extensions
        UPGRADE_PROJECT_TO_RICHPRJ = 1111,
        DOWNGRADE_PROJECT_TO_FOLDER = 1112,

        // Documents
        CREATE_DOCUMENT = 1202,
        MOVE_DOCUMENT = 1203,
        DELETE_DOCUMENT = 1204,
        MODIFY_DOCUMENT = 1205,
        CHECKOUT_DOCUMENT = 1206,
        COPYOUT_DOCUMENT = 1207,
        /// <summary>
        /// No member has 1208, which lies between COPYOUT_DOCUMENT and EXPORT_DOCUMENT.
        /// </summary>
        EXPORT_DOCUMENT = 1209,
        CHECKIN_DOCUMENT = 1210,
        PURGE_DOCUMENT_COPY = 1211,
        FREE_DOCUMENT = 1212,
        REFRESH_DOC_SERV_COPY = 1213,
        REFRESH_DOCUMENT_COPY = 1214,
        CHANGE_DOC_VERSION = 1215,
        CHANGE_DOC_STATE = 1216,
        CREATE_REDLINE_DOC = 1217,
        UPDATE_LINK_DATA = 1218,
        DELETE_LINK_DATA = 1219,
        LOCK_DOCUMENT = 1220,
        ADD_DOCUMENT_FILE = 1221,
        DELETE_DOCUMENT_FILE = 1222,
        CHANGE_DOCUMENT_FILE = 1223,
        FETCH_MULTIDOCS = 1224,
        DELETE_DOCUMENT_EXT = 1225,
        DELETE_DOCUMENTS = 1226,

        // Sets
        CREATE_SET = 1302,
        ADD_SET_MEMBER = 1303,
        DELETE_SET_MEMBER = 1304,

        // Version
        VERIFY_VERSION = 1402,

        // Server Setup
        VERIFY_TABLES = 1403,
        CREATE_TABLES = 1404,

        // Batch
        COPY_DOC_ATTRIBUTES = 1502,

        // Users
        DELETE_USER = 1602,

        // State
        SET_DOC_FINAL_STATUS = 1603,

        /// <summary>
        /// These codes continue the 1600 block after SET_DOC_FINAL_STATUS, running through 1610.
        /// </summary>
        DELETE_GROUP = 1604,
        DELETE_WORKFLOW = 1605,
        DELETE_STATE = 1606,
        DEL_WORKFLOW_STATE = 1607,
        DELETE_ENVIRONMENT = 1608,
        INVALIDATE_CACHE = 1609,
        ACTIVATE_INTERFACE = 1610,

        COPY_DOCUMENTS = 1702,

        // Users
        DELETE_USERLIST = 1703,

        // VIEWS
        CREATE_VIEW = 1717,
        MODIFY_VIEW = 1718,
        DELETE_VIEW = 1719,
        ENUMERATE_VIEWS = 1720,
        GET_VIEWCOLUMN_NAME = 1721,

        GEN_SETTING_SET_VALUE = 1732,
        USER_SETTING_SET_VALUE = 1733,
        READ_DOC_ATTRIBUTES = 1734,

        /// <summary>
        /// LAST has the same value as USER_SETTING_SET_VALUE, so a lookup of 1733 by value may
        /// return either name.
        /// </summary>
        LAST = 1733,
        LAST_RESERVED = 2000,
    };
}
