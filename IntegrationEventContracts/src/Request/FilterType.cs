/*
 * The kinds of filter: file name, metadata attribute match, or metadata attribute change.
 */
namespace IntegrationEventContracts.Request
{
    public enum FilterType
    {
        FileName,
        MetadataAttributeMatch,
        MetadataAttributeChange
    }
}
