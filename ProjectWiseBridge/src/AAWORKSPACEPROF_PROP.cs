/*
 * Property codes 1 through 10, numbered consecutively from ID with no gaps.
 */
namespace ProjectWiseBridge
{
    public enum AAWORKSPACEPROF_PROP : int
    {
        ID = 1,
        NAME = 2,
        DESC = 3,
        ROOT = 4,
        USERCFGNAME = 5,
        PROJECTCFGNAME = 6,
        USERINTNAME = 7,
        FLAGS = 8,
        PARAMETERS = 9,

        ACADPROFILENAME = 10,
    }
}
