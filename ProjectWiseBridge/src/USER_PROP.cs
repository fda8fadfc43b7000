/*
 * Nine consecutive codes from ID at 1 to CREATEDATE at 9.
 */
namespace ProjectWiseBridge
{
    public enum USER_PROP : int
    {
        ID = 1,
        NAME = 2,
        DESC = 3,
        PASSWORD = 4,
        EMAIL = 5,
        TYPE = 6,
        SECPROVIDER = 7,
        FLAGS = 8,
        CREATEDATE = 9,
    }
}
