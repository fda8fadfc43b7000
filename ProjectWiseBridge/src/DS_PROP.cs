/*
 * Eleven consecutive codes from TYPE at 1 to HOSTNAME at 11, with no value reused.
 */
namespace ProjectWiseBridge
{
    public enum DS_PROP : int
    {
        TYPE = 1,
        NATIVETYPE = 2,
        NAME = 3,
        INTERNALNAME = 4,
        SRVADDRESS = 5,
        ISPUBLISHEDBYCONNSRV = 6,
        FULLNAME = 7,
        IS_SSO = 8,
        IS_SECURE = 9,
        IS_VERSION_MISMATCH = 10,
        HOSTNAME = 11,
    }
}
