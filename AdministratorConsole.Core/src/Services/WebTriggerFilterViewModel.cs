/*
 * Plain holder of one filter condition as six strings: filter type, attribute id and name,
 * operator, value and previous value.
 */
namespace AdministratorConsole.Core.Services
{
    public class WebTriggerFilterViewModel 
    {
        public string FilterType { get; set; }
        public string AttributeId { get; set; }        
        public string AttributeName { get; set; }
        public string Operator { get; set; }
        public string Value { get; set; }
        public string PreviousValue { get; set; }
    }
}
