/*
 * Numbers the layout versions of the basic file information stream. The values rise one by one
 * from 0 to 13, so a reader can compare them to test whether a field is present.
 */
namespace Dalrafen.ModelStorage
{
    public enum BasicFileInfoStreamVersion
    {
        BFISV_Orig = 0,
        BFISV_LastSavePath = 1,
        BFISV_DetailedBuildVersion = 2,
        BFISV_OpenWorksetDefault = 3,
        BFISV_IsLT = 4,
        BFISV_CentralModelIdentity = 5,
        BFISV_LocaleWhenSaved = 6,
        BFISV_AllLocalChangesSavedToCentral = 7,
        BFISV_LatestCentralVersionAndEpisode = 8,
        BFISV_UniqueDocumentVersionIdentifier = 9,
        BFISV_V10 = 10,
        BFSIV_V11 = 11,
        BFISV_V12 = 12,
        BFISV_VerAndBuildSeaparated = 13,
    }
}
