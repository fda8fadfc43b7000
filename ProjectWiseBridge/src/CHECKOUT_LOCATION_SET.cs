/*
 * Property codes numbered 1 to 4, 10 to 17 and 20; 5 to 9, 18 and 19 have no name.
 */
namespace ProjectWiseBridge
{
    public enum CHECKOUT_LOCATION_SET : int
    {
        CHKL_PROP_PROJECTID = 1,
        CHKL_PROP_DOCUMENTID = 2,
        CHKL_PROP_SETID = 3,
        CHKL_PROP_CHECKOUT_TYPE = 4,
        /// <summary>
        /// Remote entries take 10 to 12 and local entries 13 to 15, both in host, directory,
        /// filename order.
        /// </summary>
        CHKL_PROP_REMOTE_HOST = 10,
        CHKL_PROP_REMOTE_DIRECTORY = 11,
        CHKL_PROP_REMOTE_FILENAME = 12,
        CHKL_PROP_LOCAL_HOST = 13,
        CHKL_PROP_LOCAL_DIRECTORY = 14,
        CHKL_PROP_LOCAL_FILENAME = 15,

        CHKL_PROP_FILE_REVISION = 16,
        CHKL_PROP_FILE_MIME = 17,
        CHKL_PROP_DOCGUID = 20,
    }
}
