/*
 * Hands back the model held by an injected IBIM360ModelBuilder by delegation alone, so the model
 * reflects every setter applied so far.
 */
namespace Dalrafen.SkyScraperApiProxy
{
    public class BIM360ModelCreator
    {
        private readonly IBIM360ModelBuilder _bim360ModelBuilder;
        public BIM360ModelCreator(IBIM360ModelBuilder modelBuilder)
        {
            _bim360ModelBuilder = modelBuilder;
        }

        public SkyScraperApiModel GetModel()
        {
            return _bim360ModelBuilder.GetBIM360Model();
        }
    }
}
