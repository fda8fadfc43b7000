/*
 * Turns a Revit server model record into a Checkin activity item with a message and date stamp,
 * and adds the project id and a link to the model's page only when the model's project is found in
 * the data context.
 */
using System.Linq;

namespace Telsavia.Tasks
{
    /// <summary>
    /// Builds the "Checkin" activity item for a new model or a new version of one.
    /// </summary>
    internal static class ActivityItems
    {
        internal static ActivityItem getActivityFromNewModel(TaskDataClassesDataContext context, RevitServerModel model, bool isNew)
        {
            var item = new ActivityItem();
            item.Type = "Checkin";
            item.FileId = model.Id;
            item.DateStamp = model.LastModified;
            item.Message = isNew ? $"{ model.LastModifiedBy } has added a new model: { model.Path }"
                                 : $"{ model.LastModifiedBy } has sync'd a new version of: { model.Path }";

            var project = model.ProjectId == null ? null : context.Projects.FirstOrDefault(p => p.Id == model.ProjectId);
            if (project != null)
            {
                item.ProjectId = project.Id;
                // Backslashes become '#' before encoding, and the '+' that UrlEncode writes for a
                // space becomes %20, so "Site\A B.rvt" turns into "Site%23A%20B.rvt".
                string modelPath = System.Web.HttpUtility.UrlEncode(model.Path.Replace(@"\", "#")).Replace("+", "%20");
                item.ActivityURL = $"/CentralAdministrator/RevitFile/Index/{ project.ExternalId }/{ modelPath }";
            }
            return item;
        }
    }
}
