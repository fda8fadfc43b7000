/*
 * Attaches tags to projects and removes them, creating Tag rows on demand. AddTagToProject and
 * RemoveTagFromProject check that the project exists and then call GetId. GetId finds a Tag by its
 * exact Value or inserts one under the TagCategory named for the TagType. GetId uses its own
 * context, so a new Tag is committed even if the later link step fails. The ProjectTag link is
 * then inserted or deleted and submitted through save, and failures are logged and reported as
 * false or -1 rather than thrown.
 */
using Telsavia.Tasks.Models;
using log4net;
using System;
using System.Data.Linq;
using System.Linq;
using System.Reflection;

namespace Telsavia.Tasks.DataAccess
{
    internal class TagsDataAccess
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private string _connStr = string.Empty;

        internal TagsDataAccess(string connStr)
        {
            _connStr = connStr;
        }

        /// <summary>
        /// The numbers are not stored anywhere here; convertTypeName maps each member to a
        /// TagCategory name, and any other value maps to "Custom".
        /// </summary>
        public enum TagType
        {
            RevitVersion = 0,
            ProjectType = 1,
            Office = 2,
            NewProject = 3
        }

        /// <summary>
        /// Returns true only when a new link was inserted and has a positive Id after submit. An
        /// existing link returns false, as do a missing project, an unresolved tag and any
        /// exception, so false alone does not say which.
        /// </summary>
        public bool AddTagToProject(int projectId, string tagName, TagType tagType)
        {
            try
            {
                using (TaskDataClassesDataContext da = new TaskDataClassesDataContext(_connStr))
                {
                    // check if the project is valid
                    Project proj = da.Projects.FirstOrDefault(u => u.Id == projectId);
                    if (proj == null)
                    {
                        throw new ApplicationException("Unable to find project with Id " + projectId.ToString());
                    }

                    // Convert the tag tagname into a tagId
                    int tagId = GetId(tagName, tagType);
                    // -1 from GetId covers both an empty name and a database error; the throw
                    // sends either case to the catch below, which returns false.
                    if (tagId == -1)
                    {
                        throw new ApplicationException("Invalid tag found.");
                    }

                    // Check if the tag already exists.
                    ProjectTag pTag = da.ProjectTags.FirstOrDefault(t => t.ProjectId == projectId && t.TagId == tagId);
                    if (pTag == null)
                    {
                        pTag = new ProjectTag() { TagId = tagId, ProjectId = projectId };
                        da.ProjectTags.InsertOnSubmit(pTag);
                        save(da);

                        return pTag.Id > 0;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("AddTagToProject(): Unable to retrieve Tag " + tagName, ex);
                return false;
            }
        }

        /// <summary>
        /// Matches on Value alone and ignores tagType, so a tag already filed under another
        /// category is reused as it is. For example, GetId("North", TagType.Office) returns the Id
        /// of any existing "North" tag, and otherwise inserts one under the "Office" category.
        /// </summary>
        public int GetId(string tagName, TagType tagType )
        {
            try
            {
                // An empty or null name is refused before any database call.
                if (string.IsNullOrEmpty(tagName))
                {
                    log.Error("GetId(): Unable to retrieve empty tag name for type " + tagType.ToString());
                    return -1;
                }

                using (TaskDataClassesDataContext da = new TaskDataClassesDataContext(_connStr))
                {
                    Tag tag = da.Tags.FirstOrDefault(u => u.Value == tagName);
                    if (tag == null)
                    {
                        int typeid = getTagType(convertTypeName( tagType));
                        tag = new Tag() { Value = tagName, TagCategoryId = (typeid) };
                        da.Tags.InsertOnSubmit(tag);

                        save(da);
                    }

                    return tag.Id;
                }
            }
            catch (Exception ex)
            {
                log.Error("GetId(): Unable to retrieve Tag " + tagName, ex);
                return -1;
            }
        }

        private string convertTypeName(TagType tagType)
        {
            switch (tagType)
            {
                case TagType.ProjectType: return "Project Type";
                case TagType.RevitVersion: return "Revit Version";
                case TagType.Office: return "Office";
                case TagType.NewProject: return "New Project";
                default:
                    return "Custom";
            }
        }

        /// <summary>
        /// Logs and rethrows, so the catch in the calling public method turns the failure into
        /// false or -1.
        /// </summary>
        private void save(TaskDataClassesDataContext context)
        {
            try
            {
                context.SubmitChanges();
            }
            catch (Exception ex)
            {
                log.Error("Error updating Server Process data.", ex);
                throw;
            }
        }

        private int getTagType(string typeName)
        {
            try
            {
                using (TaskDataClassesDataContext da = new TaskDataClassesDataContext(_connStr))
                {
                    // Looks up the category ignoring case and falls back to the one named CUSTOM;
                    // if neither exists, or any other error occurs, the catch returns 4.
                    TagCategory tagcat = da.TagCategories.FirstOrDefault(u => u.Name.ToUpper() == typeName.ToUpper());
                    if (tagcat == null)
                    {
                        log.Error("getTagType(): Unable to retrieve category with name " + typeName + " using custom tag category");
                        tagcat = da.TagCategories.FirstOrDefault(u => u.Name.ToUpper() == "CUSTOM");
                        if (tagcat == null)
                        {
                            throw new ArgumentOutOfRangeException("No Custom Tag Category found!");
                        }
                    }

                    return tagcat.Id;
                }
            }
            catch (Exception ex)
            {
                log.Error("getTagType(): Unable to retrieve category with name " + typeName, ex);
                return 4;
            }
        }

        /// <summary>
        /// Goes through GetId, which inserts the Tag if it is missing, so asking to remove an
        /// unknown tag creates that Tag and then returns false. Returns true when a link existed
        /// and was deleted.
        /// </summary>
        internal bool RemoveTagFromProject(int projectId, string tagName, TagType tagType)
        {
            {
                try
                {
                    using (TaskDataClassesDataContext da = new TaskDataClassesDataContext(_connStr))
                    {
                        // check if the project is valid
                        Project proj = da.Projects.FirstOrDefault(u => u.Id == projectId);
                        if (proj == null)
                        {
                            throw new ApplicationException("Unable to find project with Id " + projectId.ToString());
                        }

                        // Convert the tag tagname into a tagId
                        int tagId = GetId(tagName, tagType);
                        if (tagId == -1)
                        {
                            throw new ApplicationException("Invalid tag found.");
                        }

                        // Check if the tag already exists.
                        ProjectTag pTag = da.ProjectTags.FirstOrDefault(t => t.ProjectId == projectId && t.TagId == tagId);
                        if (pTag != null)
                        {
                            da.ProjectTags.DeleteOnSubmit(pTag);
                            save(da);

                            // pTag.Id still holds the value loaded before the delete, so this is
                            // true for any link that had a positive Id.
                            return pTag.Id > 0;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("RemoveTagFromProject(): Unable to retrieve Tag " + tagName, ex);
                    return false;
                }
            }
        }
    }
}
