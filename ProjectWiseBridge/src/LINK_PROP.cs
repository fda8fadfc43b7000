/*
 * Six consecutive codes from PROJECTID at 1 to DOCGUID at 6.
 */
namespace ProjectWiseBridge
{
    public enum LINK_PROP : int
    {
        PROJECTID = 1,
        ITEMID = 2,
        TABLEID = 3,
        COLUMNID = 4,
        COLUMN_VALUE = 5,
        DOCGUID = 6,
    }
}
