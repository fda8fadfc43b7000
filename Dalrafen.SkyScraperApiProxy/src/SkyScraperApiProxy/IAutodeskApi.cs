namespace Dalrafen.SkyScraperApiProxy
{
    /// <summary>
    /// Marks a client of the Autodesk (BIM360/ACC) service.
    /// </summary>
    public interface IAutodeskApi
    {
    }
}
