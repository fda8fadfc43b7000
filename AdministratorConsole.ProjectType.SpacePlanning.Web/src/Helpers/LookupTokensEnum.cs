namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers
{
    /// <summary>
    ///The search options for data 
    /// </summary>
    public enum LookupTokensEnum
    {
        /// <summary>
        /// Numeric values are fixed explicitly; keep them if stored or compared as numbers.
        /// </summary>
        ExternalId = 0,
        Name = 1,        
        ReqId = 2
    }
}
