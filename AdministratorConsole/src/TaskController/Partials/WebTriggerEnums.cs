namespace AdministratorConsole.Models.TaskController.Partials
{
    /// <summary>How the filters of a web trigger combine.</summary>
    public enum FilterCondition
    {
        And,
        Or
    }

    /// <summary>The kinds of web trigger filter.</summary>
    public enum FilterType
    {
        ChangeOf,
        Filename,
        Metadata
    }

    /// <summary>How a filter compares a value.</summary>
    public enum ConditionalOperator
    {
        Equals,
        NotEquals,
        Contains,
        StartsWith,
        EndsWith
    }
}
