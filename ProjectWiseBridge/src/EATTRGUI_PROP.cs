/*
 * Nineteen consecutive codes; label geometry sits at 8 to 11 and edit geometry at 12 to 15, each
 * in X, Y, width, height order.
 */
namespace ProjectWiseBridge
{
    public enum EATTRGUI_PROP : int
    {
        ENVIRONMENTID = 1,
        TABLEID = 2,
        COLUMNID = 3,
        GUIID = 4,
        PAGENO = 5,
        TABORDER = 6,
        LABELFONT_HEIGHT = 7,
        LABEL_X = 8,
        LABEL_Y = 9,
        LABEL_WIDTH = 10,
        LABEL_HEIGHT = 11,
        EDIT_X = 12,
        EDIT_Y = 13,
        EDIT_WIDTH = 14,
        EDIT_HEIGHT = 15,
        GUIFLAGS = 16,
        LABEL = 17,
        LABELFONT = 18,
        PROMPT = 19,
    }
}
