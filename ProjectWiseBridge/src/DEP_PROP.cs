/*
 * Four consecutive codes from ID at 1 to DISPLAYNAME at 4.
 */
namespace ProjectWiseBridge
{
    public enum DEP_PROP : int
    {
        ID = 1,
        NAME = 2,
        DESC = 3,
        DISPLAYNAME = 4,
    }
}
