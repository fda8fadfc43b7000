/*
 * Eight consecutive codes from TABLEID at 1; the COLUMN_ codes fill 3 to 8.
 */
namespace ProjectWiseBridge
{
    public enum LINKDATA_PROP : int
    {
        TABLEID = 1,
        COLUMNID = 2,
        COLUMN_TYPE = 3,
        COLUMN_LENGTH = 4,
        COLUMN_NAME = 5,
        COLUMN_FORMAT = 6,
        COLUMN_DESC = 7,
        COLUMN_NATIVE_TYPE = 8,
    }
}
