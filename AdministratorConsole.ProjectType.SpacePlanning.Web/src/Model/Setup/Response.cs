/*
 * Declares a callback type that returns a list of category strings for a catalog id.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.Setup
{
    public delegate List<string> GetCategories(string catalogId);

}
