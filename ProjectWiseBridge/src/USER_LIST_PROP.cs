/*
 * Five consecutive codes from ID at 1 to OWNER at 5.
 */
namespace ProjectWiseBridge
{
    public enum USER_LIST_PROP : int
    {
        ID = 1,
        NAME = 2,
        DESC = 3,
        TYPE = 4,
        OWNER = 5,
    }
}
