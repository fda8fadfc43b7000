/*
 * Three codes, ID, NAME and DESC, numbered 1 to 3.
 */
namespace ProjectWiseBridge
{
    public enum STATE_PROP : int
    {
        ID = 1,
        NAME = 2,
        DESC = 3,
    }
}
