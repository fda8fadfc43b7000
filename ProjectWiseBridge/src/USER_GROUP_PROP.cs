/*
 * Five consecutive codes from ID at 1 to SECPROVIDER at 5.
 */
namespace ProjectWiseBridge
{
    public enum USER_GROUP_PROP : int
    {
        ID = 1,
        NAME = 2,
        DESC = 3,
        TYPE = 4,
        SECPROVIDER = 5,
    }
}
