/*
 * Turns a list of Dalrafen projects into the list of their ExternalProjectId values, and passes a
 * null list through as null.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;


namespace Telsavia.Tasks.DataAccess
{
    internal static class BIM360DataConverter
    {
        public static IList<string> ConvertProjectToSkyscraperIdList(List<Project> dalrafenProject)
        {
            if (dalrafenProject == null)
            {
                return null;
            }

            return dalrafenProject.Select(x => x.ExternalProjectId).ToList();
        }
    }
}
