/*
 * Values 1 to 7 match the Win32 IDOK through IDNO constants; IDNONE is 0.
 */
namespace ProjectWiseBridge
{
    public enum DialogCode : int
    {
         IDNONE = 0,
         IDOK = 1,
         IDCANCEL = 2,
         IDABORT = 3,
         IDRETRY = 4,
         IDIGNORE = 5,
         IDYES = 6,
         IDNO = 7,
    }
}
