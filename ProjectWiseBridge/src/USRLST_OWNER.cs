/*
 * Two owner codes: GLOBAL is 0 and USERS is -1.
 */
namespace ProjectWiseBridge
{
    public enum USRLST_OWNER : int
    {
        GLOBAL = 0,
        USERS = -1,
    }
}
