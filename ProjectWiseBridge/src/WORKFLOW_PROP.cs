/*
 * Four consecutive codes, with TYPE at 2 and NAME at 3.
 */
namespace ProjectWiseBridge
{
    public enum WORKFLOW_PROP : int
    {
        ID = 1,
        TYPE = 2,
        NAME = 3,
        DESC = 4,
    }
}
