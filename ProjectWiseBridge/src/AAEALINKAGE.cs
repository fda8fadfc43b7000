/*
 * Couples an AADMS_EALNK linkage type with an AADOC_ITEM project and document pair.
 */
namespace ProjectWiseBridge
{
    public struct AAEALINKAGE
    {
        public AADMS_EALNK lLinkageType;
        public AADOC_ITEM documentId;
    }
}
