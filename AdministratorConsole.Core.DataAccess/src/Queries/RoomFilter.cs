namespace AdministratorConsole.Core.Models.DB
{
    /// <summary>
    /// One condition on a project's rooms; the conditions are joined with AND into the WHERE clause.
    /// </summary>
    public class RoomFilter
    {
        public string Query { get; set; }
    }
}
