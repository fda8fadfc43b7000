namespace Dalrafen.ProjectUtility.Objects
{
    /// <summary>A tag projects can carry.</summary>
    internal class DalrafenTag
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>A tag on a project.</summary>
    internal class DalrafenProjectTag
    {
        public int Id { get; set; }
        public int ProjectId { get; set; }
        public int TagId { get; set; }
    }
}
