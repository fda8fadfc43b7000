namespace ProjectWiseBridge
{
    public enum USRLST_TYPE : int
    {
        // DO NOT CHANGE THESE DEFINITIONS!!!!!!!!
        // They need to match what the GS has defined.
        ACCE = 1,
        ADDRBOOK = 2,
    }
}
