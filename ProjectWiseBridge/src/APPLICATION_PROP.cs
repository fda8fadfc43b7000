/*
 * Three property codes, 1 to 3, starting at ID.
 */
namespace ProjectWiseBridge
{
    public enum APPLICATION_PROP : int
    {
        ID = 1,
        NAME = 2,
        VIEWER_ID = 3,
    }
}
