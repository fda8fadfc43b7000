/*
 * Holds a project query and the projects it may run on, and derives tag groupings from that set.
 * GetProjectTags gathers the distinct tags across AllProjects. GetProjectsWithTag maps a tag back
 * to its linked projects and keeps only those also in AllProjects, so groupings never reach
 * outside the set.
 */
namespace AdministratorConsole.Models.ProjectQueryController.Partials
{
    using System.Collections.Generic;
    using System.Linq;

    using AdministratorConsole.Core.Models.DB;
    using AdministratorConsole.Core.Services.Models;

    public class ProjectQuerySelectionViewModel
    {
        #region CONSTRUCTORS

        public ProjectQuerySelectionViewModel()
        {
            AllProjects = new List<Project> ( );
        }

        #endregion

        #region PROPERTIES

        public ProjectQuery ProjectQuery
        {
            get;
            set;
        }

        public List<Project> AllProjects
        {
            get;
            set;
        }

        #endregion

        #region METHODS

        public IList<Tag> GetProjectTags()
        {
            // Tags are collected in the order they are first seen while walking projects and their
            // tag links.
            List<Tag> tags = new List<Tag> ( );

            foreach ( Project project in AllProjects )
            {
                foreach ( Tag tag in project.ProjectTags.Select ( pt => pt.Tag ) )
                {
                    // Duplicates are found by Id rather than by reference, so the first Tag
                    // instance seen for an id is the one kept.
                    if ( tags.Where ( t => t.Id == tag.Id ).Count ( ) == 0 )
                    {
                        tags.Add ( tag );
                    }
                }
            }

            return tags;
        }

        public IList<Project> GetProjectsWithTag(Tag tag)
        {
            List<Project> projects = new List<Project> ( );

            // The tag's own ProjectTags links supply the candidates, which may include projects
            // outside AllProjects.
            foreach ( Project project in tag.ProjectTags.Select ( pt => pt.Project ) )
            {
                // Membership is decided by Id, and each candidate rescans AllProjects, so cost
                // grows with both counts.
                if ( AllProjects.Select ( p => p.Id ).Contains ( project.Id ) )
                {
                    projects.Add ( project );
                }
            }

            return projects;
        }

        #endregion
    }
}
