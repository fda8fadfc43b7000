namespace ProjectWiseBridge
{
    // Property, option and type codes of the ProjectWise SDK that the bridge hands to the native
    // calls in ProjectWiseAPI, with the members the bridge uses. The SDK headers that give their
    // numbers can't be had here, so the members are numbered in order: take the numbers from the
    // SDK headers before running against the real library.

    public enum AADMSDOC
    {
        APPID = 1,
        CHARCHECKEDIN,
        CREATEDBY,
        CREATEDDATE,
        CURRENTUSER,
        DEPID,
        DESC,
        DMSSTATUS,
        DOCUMENTGUID,
        EXTAPP,
        EXTERNALID,
        FILENAME,
        FILENAME_NATIVE_CODEPAGE,
        FILEREVISION,
        FILEUPDATEDBY,
        FILEUPDATEDDATE,
        ID,
        ORIGDOCUMENTGUID,
        ORIGINALFILENAME,
        ORIGINALVERSION,
        PROJECTID,
        STATEID,
        STORAGEID,
        TYPE,
        UPDATEDBY,
        UPDATEDDATE,
        VERSION,
        VERSIONNO,
        WORKFLOWID,
        WSPID,
    }

    public enum AADMSPROJNAT
    {
        ACCESS = 1,
        ARCHIVE,
        CODE,
        COMPONENTCLASSID,
        COMPONENTINSTANCEID,
        CREATETIME,
        CREATOR,
        DESCRIPTION,
        ENVIRONMENTID,
        FLAGS,
        GUID,
        ISPARENT,
        LOCATIONID,
        LOCATIONSOURCE,
        MANAGERID,
        MANAGERTYPE,
        NAME,
        PARENTID,
        STATE,
        STORAGEID,
        TYPEID,
        UPDATER,
        UPDATETIME,
        USERPROJECTNO,
        VERSION,
        VERSIONNO,
        WORKFLOW,
        WORKSPACEPROFILEID,
    }

    public enum AADMSPROJ
    {
        CODE = 1,
        COMPONENT_CLASSID,
        COMPONENT_INSTANCEID,
        DESC,
        ENVID,
        ID,
        NAME,
        PARENTID,
        PROJECTGUID,
        STATEID,
        STORAGEID,
        TYPE,
        WORKFLOW,
        WSPID,
    }

    public enum AADMSDSCONNECT
    {
        ORACLE = 1,
        ORACLE_ADONET,
        ORACLE_OCI,
    }

    public enum LORRATIXTransactionType
    {
        CHECKIN = 1,
        CHECKOUT,
        COPYOUT,
        EXPORT,
        METADEXTRACTSERVERSIDE,
        REFRESH,
        SAVE,
    }

    public enum BINDTYPES
    {
        C_PCHAR = 1,
    }

    public enum AADMSENV
    {
        ATTRID = 1,
        NAME,
        TABLEID,
    }

    public enum AADMSENVCOL
    {
        ID = 1,
        NAME,
    }

    public enum AADMSUSER
    {
        SYSNAME = 1,
    }

    public enum AADMSWSTYPEPROF
    {
        NAME = 1,
    }

    public enum AADMSWORKFLOW
    {
        NAME = 1,
    }

    public enum AADMSSTORAGE
    {
        NAME = 1,
    }

    public enum AADMSSTATE
    {
        NAME = 1,
    }

    public enum AADMSLINKOBJTYPE
    {
        DOCUMENT = 1,
    }

    public enum AADMSDATASOURCE
    {
        NAME = 1,
        SERVERTYPE,
    }

    public enum AADMSREF
    {
        REF_DOCUMENTGUID = 1,
    }

    public enum AADMSLINK
    {
        ROW_ID = 1,
    }

    public enum AADMSDOCSTR
    {
        FILENAME = 1,
    }

    public enum AADMSDEPART
    {
        NAME = 1,
    }

    public enum AADMSDELDOCOPT
    {
        DELETE_TO_RECYCLER = 1,
    }

    public enum AADMSAPP
    {
        NAME = 1,
    }

    public enum AADMS_NEWVERSION_FLAGS
    {
        CHECKOUTFLAG = 1,
    }

    public enum AALINK
    {
        TABLEID = 1,
    }

    public enum OAATTR
    {
        AATTR_NAME = 1,
    }

    /// <summary>Options of aaApi_SelectLinkDataByObject, passed as plain ints.</summary>
    public static class AADMSGETCOLDATAOPT
    {
        public const int AADMSGCDO_DEFAULT = 0;
    }

    public partial struct AASQLBINDCOL
    {
        /// <summary>ODBC C types of a bound result column.</summary>
        public static class SQLBINDTYPE
        {
            public const int CHAR = 1;
        }
    }
}
