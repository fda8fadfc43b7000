/*
 * Property codes numbered 1 to 17 and then 21 to 32; 18 to 20 have no name.
 */
namespace ProjectWiseBridge
{
    public enum PROJ_PROP : int
    {
        ID = 1,
        VERSIONNO = 2,
        MANAGERID = 3,
        STORAGEID = 4,
        CREATORID = 5,
        UPDATERID = 6,
        WORKFLOWID = 7,
        STATEID = 8,
        TYPE = 9,
        ARCHIVEID = 10,
        ISPARENT = 11,
        NAME = 12,
        DESC = 13,
        CODE = 14,
        VERSION = 15,
        CREATE_TIME = 16,
        UPDATE_TIME = 17,
        /// <summary>
        /// Numbering resumes at 21 after UPDATE_TIME at 17, so any loop over codes must skip 18 to
        /// 20.
        /// </summary>
        ENVIRONMENTID = 21,
        PARENTID = 22,
        MGRTYPE = 23,
        ACCESS = 24,
        PROJGUID = 25,
        PPRJGUID = 26,
        WSPACEPROFID = 27,
        COMPONENT_CLASSID = 28,
        LOCATIONID = 29,
        FLAGS = 30,
        COMPONENT_INSTANCEID = 31,
        LOCATIONSOURCE = 32,
    }
}
