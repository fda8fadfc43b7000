/*
 * Seven consecutive codes from ID at 1 to DISPLAYNAME at 7.
 */
namespace ProjectWiseBridge
{
    public enum STORAGE_PROP : int
    {
        ID = 1,
        NAME = 2,
        DESC = 3,
        NODE = 4,
        PATH = 5,
        PROTOCOL = 6,
        DISPLAYNAME = 7,
    }
}
