/*
 * Four single-bit flags in bits 0 to 3; ALL is their OR, 15.
 */
namespace ProjectWiseBridge
{
    public enum AARELATION
    {
        LINKSETS = (1 << 0),
        LOGICAL_SETS = (1 << 1),
        FLAT_SETS = (1 << 2),
        ASSOCIATIONS = (1 << 3),
        ALL = (LINKSETS | LOGICAL_SETS | FLAT_SETS | ASSOCIATIONS),
    }
}
