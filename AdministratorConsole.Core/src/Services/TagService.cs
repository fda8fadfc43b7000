/*
 * Manages tags and their links to projects through the project, tag, tag-category and project-tag
 * repositories, each built from the database connection string. UpdateProjectTags replaces a
 * project's whole tag set. It resolves the project, clears its existing links, then links each
 * distinct cleaned value, creating missing tags along the way. All the new links are saved with
 * one Save at the end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Services
{
    /// <summary>The tags projects are grouped by.</summary>
    public class TagService
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string _databaseConnectionString;
        private readonly string _projectConnectionString;

        public TagService(string databaseConnectionString, string projectConnectionString)
        {
            _databaseConnectionString = databaseConnectionString;
            _projectConnectionString = projectConnectionString;
        }

        public IList<Tag> GetAllTags()
        {
            return new TagDataRepository(_databaseConnectionString).GetAll();
        }

        /// <summary>Gives the project exactly these tags (by value); tags that do not exist yet are added to the first tag category.</summary>
        public void UpdateProjectTags(string projectExternalId, IList<string> tags)
        {
            Project project;
            // The project repository is disposed right after the lookup; only the project's Id is
            // used afterwards.
            using (var projects = new ProjectDataRepository(_databaseConnectionString, _projectConnectionString))
            {
                project = projects.GetProject(projectExternalId);
            }
            // An unknown project returns before anything is deleted, so no tags change.
            if (project == null)
            {
                return;
            }
            var tagRepository = new TagDataRepository(_databaseConnectionString);
            var projectTagRepository = new ProjectTagDataRepository(_databaseConnectionString);
            // Existing links are cleared first, so the result is exactly the given list rather
            // than a merge with the old one.
            projectTagRepository.DeleteAll(project.Id);
            // Blank entries are dropped and values trimmed before Distinct, so " A" and "A" give
            // one link; Distinct is case-sensitive, so "a" and "A" stay separate.
            foreach (var value in tags.Where(t => !string.IsNullOrWhiteSpace(t)).Select(t => t.Trim()).Distinct())
            {
                var tag = tagRepository.Get(value);
                if (tag == null)
                {
                    // A new tag goes into whichever category GetAll returns first; with no
                    // category at all the value is logged and skipped, and the remaining values
                    // are still linked.
                    var category = new TagCategoryDataRepository(_databaseConnectionString).GetAll().FirstOrDefault();
                    if (category == null)
                    {
                        _Log.Warn("UpdateProjectTags(): no tag category to add the tag " + value + " to");
                        continue;
                    }
                    tag = tagRepository.Insert(new Tag { Value = value, TagCategoryId = category.Id });
                }
                projectTagRepository.Insert(new ProjectTag { ProjectId = project.Id, TagId = tag.Id });
            }
            projectTagRepository.Save();
        }
    }
}
