/*
 * Eleven consecutive property codes from 1 to 11, starting at COLUMN_ID.
 */
namespace ProjectWiseBridge
{
    public enum COLUMN_PROP : int
    {
        COLUMN_ID = 1,
        TABLE_ID = 2,
        SQLTYPE = 3,
        PRECISION = 4,
        SCALE = 5,
        TYPE = 6,
        LENGTH = 7,
        UNIQUE = 8,
        NAME = 9,
        DESC = 10,
        FORMAT = 11,
    }
}
