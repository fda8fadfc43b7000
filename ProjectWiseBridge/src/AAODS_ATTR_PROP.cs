/*
 * Integer property codes from 1 to 9, then 12 to 16, then 32; 10, 11 and 17 to 31 have no name.
 */
namespace ProjectWiseBridge
{
    public enum AAODS_ATTR_PROP : int
    {
        ID = 1,
        NAME = 2,
        DESCR = 3,
        VISIBILITY = 4,
        DATATYPE = 5,
        DATALEN = 6,
        CONTROL = 7,
        INSTANCECOLUMN = 8,
        LABEL = 9,

        FUNCID = 12,
        MIRRORID = 13,

        LINKID = 14,
        LINKATTRID = 15,

        DIRECTION = 16,

	    UITYPE = 32,
    }
}
