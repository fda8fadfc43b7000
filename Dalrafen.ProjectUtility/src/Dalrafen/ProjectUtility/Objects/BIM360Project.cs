namespace Dalrafen.ProjectUtility.Objects {
    /// <summary>
    /// Plain holder for a BIM 360 hub and project pair plus region. Every property starts null and
    /// nothing here checks or links the values.
    /// </summary>
    internal class BIM360Project
    {
        
        /// <summary>
        /// Hub name
        /// 
        /// Corresponds to @HubName attribute
        /// </summary>
        public string HubName { get; set; }
        
        /// <summary>
        /// Hub id
        /// 
        /// Corresponds to @HubId attribute
        /// </summary>
        public string HubId { get; set; }
        
        /// <summary>
        /// Project name
        /// 
        /// Corresponds to @ProjectName attribute
        /// </summary>
        public string ProjectName { get; set; }
        
        /// <summary>
        /// ProjectId
        /// 
        /// Corresponds to @ProjectId attribute
        /// </summary>
        public string ProjectId { get; set; }
        
        /// <summary>
        /// BIM 360 region
        /// 
        /// Corresponds to @Region attribute
        /// </summary>
        public string Region { get; set; }
    }
}
