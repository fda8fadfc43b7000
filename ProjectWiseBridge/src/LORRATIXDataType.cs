/*
 * Three type codes, 1 to 3; no member has the value 0.
 */
namespace ProjectWiseBridge
{
    public enum LORRATIXDataType : int
    {
        NUMERIC = 1,
        STRING = 2,
        GUID = 3,
    }
}
