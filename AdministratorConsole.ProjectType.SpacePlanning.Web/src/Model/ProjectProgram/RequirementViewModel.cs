/*
 * Bundles what a room requirements view needs: the requirements with their parameters, plus lookup
 * lists of room types, levels, groupings, departments, custom parameters and scenarios. Groupings
 * are carried as FunctionalAreaViewModel items, which are Id and Name pairs.
 */
using System;
using System.Collections.Generic;
using AdministratorConsole.Models.SpacePlanningController;
using AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectProgram
{
    public class RequirementViewModel
    {
        public IEnumerable<RoomRequirementWithParameterModel_Main> Requirements { get; set; }
        public IEnumerable<RoomTypeViewModel> RoomTypes { get; set; }
        public IEnumerable<LevelViewModel> Levels { get; set; }
        public IEnumerable<FunctionalAreaViewModel> Groupings { get; set; }
        public IEnumerable<DepartmentViewModel> Departments { get; set; }
        public IEnumerable<ParameterViewModel> CustomParameters { get; set; }
        public IEnumerable<ScenarioViewModel> Scenarios { get; set; }
        public bool IsRoomRequirementOneToOne { get; set; }
    }

    public class ParameterViewModel
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public string DataType { get; set; }
        /// <summary>
        /// Value and Range are held as text whatever DataType says, so whatever displays them has
        /// to interpret them.
        /// </summary>
        public string Value { get; set; }
        public string Range { get; set; }
        public bool IsCalculatedParameter { get; set; }
    }

    public class FunctionalAreaViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// This is a single Id and Name pair; the ProjectSetup class with the same name holds entity
    /// lists instead.
    /// </summary>
    public class DepartmentViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

}
