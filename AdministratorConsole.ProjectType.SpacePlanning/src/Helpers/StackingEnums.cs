namespace AdministratorConsole.ProjectType.SpacePlanning.Helpers
{
    /// <summary>What the stacking chart stacks per level; the NoLevel kinds are the requirements without a level.</summary>
    public enum StackingCategory
    {
        ByDepartment, ByFunctionalArea, ByRoomType,
        ByDepartmentNoLevelAssigned, ByFunctionalAreaNoLevel, ByRoomTypeNoLevel
    }

    /// <summary>Program (requirements) or actual (modelled spaces) stacking.</summary>
    public enum StackingChartType { Program, Actual }
}
