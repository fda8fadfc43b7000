/*
 * A fluent builder whose setters return the builder for chaining; GetParser yields an
 * ItemJSONParser.
 */
namespace Dalrafen.SkyScraperApiProxy
{
    public interface IItemJSONParserBuilder
    {
        ItemJSONParser GetParser();
        IItemJSONParserBuilder SetFolderId(string id);
        IItemJSONParserBuilder SetUseDetailsForModelName(bool useDetailsForModelName);
    }
}
