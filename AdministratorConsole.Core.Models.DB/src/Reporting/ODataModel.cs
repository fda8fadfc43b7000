using System.Collections.Generic;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// Base of every reporting row served as an OData feed; the feed controllers take any
    /// ODataModel with a parameterless constructor. DynamicProperties holds the row's values that
    /// have no property of their own (the feeds' open properties); it is null until one is added.
    /// </summary>
    public abstract class ODataModel
    {
        public IDictionary<string, object> DynamicProperties { get; set; }
    }
}
