/*
 * Signed project type codes where NONE is -1; no member has the value 1.
 */
namespace ProjectWiseBridge
{
    public enum AADMS_PROJECT_TYPE : int
    {
        NONE = -1,
        NORMAL = 0,
        RICH = 2,
    }
}
