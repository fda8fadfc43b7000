/*
 * Fourteen consecutive codes from 1 to 14; PROJECTID and ITEMID take 1 and 2, as in LINK_PROP.
 */
namespace ProjectWiseBridge
{
    public enum LOC_PROP : int
    {
        PROJECTID = 1,
        ITEMID = 2,
        STORAGEID = 3,
        SETID = 4,
        USERID = 5,
        FILE_NAME = 6,
        NODE = 7,
        TIME = 8,
        TYPE = 9,
        DIRECTORY = 10,
        DOCGUID = 11,
        FILEREVISION = 12,
        CHKLGUID = 13,
        FLAGS = 14,
    }
}
