/*
 * Each class holds one href string, a link to a resource.
 */
namespace Dalrafen.PathMigration.Models
{
	public class Self
	{
		public string href { get; set; }
	}

	public class WebView
	{
		public string href { get; set; }
	}
}
