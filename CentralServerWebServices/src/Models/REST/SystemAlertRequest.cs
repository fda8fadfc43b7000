namespace CentralServerWebServices.Models.REST
{
    /// <summary>A system alert a Dalrafen server raises or clears: its category, type, message and context.</summary>
    public class SystemAlertRequest
    {
        public string Message { get; set; }
        public string CreatedBy { get; set; }
        public int CategoryId { get; set; }
        public int TypeId { get; set; }
        public string Context { get; set; }
        public string ClearedBy { get; set; }
    }
}
