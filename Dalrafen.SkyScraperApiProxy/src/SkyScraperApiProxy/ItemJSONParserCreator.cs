/*
 * Returns whatever parser the supplied builder has built, adding no setup of its own.
 */
namespace Dalrafen.SkyScraperApiProxy
{
    public class ItemJSONParserCreator
    {
        private readonly IItemJSONParserBuilder _builder;

        public ItemJSONParserCreator(IItemJSONParserBuilder b)
        {
            _builder = b;
        }

        public ItemJSONParser GetParser()
        {
            return _builder.GetParser();
        }
    }
}
