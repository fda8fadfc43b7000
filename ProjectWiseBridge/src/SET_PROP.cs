/*
 * Fourteen consecutive codes from 1; the three GUID codes come last, at 12 to 14.
 */
namespace ProjectWiseBridge
{
    public enum SET_PROP : int
    {
        ID = 1,
        MEMBERID = 2,
        TYPE = 3,
        PARENT_PROJECTID = 4,
        PARENT_ITEMID = 5,
        CHILD_PROJECTID = 6,
        CHILD_ITEMID = 7,
        RELATION = 8,
        TRANSFER = 9,
        SET_PROJECTID = 10,
        SET_ITEMID = 11,
        SDOCGUID = 12,
        PDOCGUID = 13,
        CDOCGUID = 14,
    }
}
