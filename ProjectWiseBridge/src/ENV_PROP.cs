namespace ProjectWiseBridge
{
    /// <summary>
    /// These codes start at 1 for ID and run in the same order as the bits of LORRATIXEnvMask: code n
    /// goes with bit n-1.
    /// </summary>
    public enum ENV_PROP : int
    {
        NONE = 0,
        ID = 1,
        TABLEID = 2,
        FLAGS = 3,
        ATTRNO = 4,
        NAME = 5,
        DESC = 6,
        VIEWID = 7,
    }
}
