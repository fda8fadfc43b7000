/*
 * Eight consecutive codes, 1 to 8, sharing their first three with EATTRDEF_PROP.
 */
namespace ProjectWiseBridge
{
    public enum ECODDEF_PROP : int
    {
        ENVIRONMENTID = 1,
        TABLEID = 2,
        COLUMNID = 3,
        TYPE = 4,
        SERIALTYPE = 5,
        FLAGS = 6,
        ORDERNUMBER = 7,
        CONNECT_STRING = 8,
    }
}
