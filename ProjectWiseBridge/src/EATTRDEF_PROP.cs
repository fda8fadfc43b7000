/*
 * Nineteen consecutive codes from ENVIRONMENTID at 1; the first three match those in EATTRGUI_PROP
 * and ECODDEF_PROP, and EXTRA1 to EXTRA5 fill 15 to 19.
 */
namespace ProjectWiseBridge
{
    public enum EATTRDEF_PROP : int
    {
        ENVIRONMENTID = 1,
        TABLEID = 2,
        COLUMNID = 3,
        CONTROLTYPE = 4,
        EDITFONT_HEIGHT = 5,
        FIELDFLAGS = 6,
        DEFVALUE_TYPE = 7,
        FIELDLENGTH = 8,
        FIELDACCESS = 9,
        VALLIST_TYPE = 10,
        EDITFONT = 11,
        DEFVALUE = 12,
        FIELDFORMAT = 13,
        VALLIST_SOURCE = 14,
        EXTRA1 = 15,
        EXTRA2 = 16,
        EXTRA3 = 17,
        EXTRA4 = 18,
        EXTRA5 = 19,
    }
}
