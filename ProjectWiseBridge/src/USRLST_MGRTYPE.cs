namespace ProjectWiseBridge
{
    public enum USRLST_MGRTYPE : int
    {
        // DO NOT CHANGE THESE DEFINITIONS!!!!!!!!
        // They need to match what the GS has defined.
        USER = 1,
        GROUP = 2,
        USERLIST = 3,
        ALLUSERS = 4,
    }
}
