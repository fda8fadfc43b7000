/*
 * Describes a hub by id, name and region; an empty name falls back to the id and an empty region
 * to "US", so after construction Region is never empty.
 */
namespace Dalrafen.SkyScraperApiProxy
{
    public class SkyScraperApiHub
    {
        public string Id { get; private set; }

        public string Name { get; private set; }

        public string Region { get; set; }

        public SkyScraperApiHub(string id, string n, string r)
        {
            Id = id;
            Name = n;
            Region = r;

            if (string.IsNullOrEmpty(Name))
            {
                Name = Id;
            }

            if (string.IsNullOrEmpty(Region))
            {
                Region = "US";
            }
        }
    }
}
