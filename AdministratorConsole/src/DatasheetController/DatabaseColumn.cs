namespace AdministratorConsole.Models
{
    /// <summary>
    /// A column of a table of a project's database, as the column and filter pickers offer it.
    /// </summary>
    public class DatabaseColumn
    {
        public string TableName { get; set; }
        public string Name { get; set; }
        public string DataType { get; set; }
    }
}
