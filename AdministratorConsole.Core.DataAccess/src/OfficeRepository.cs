using AdministratorConsole.Core.Models.DB;

using log4net;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    /// <summary>
    /// Repository for offices, their user assignments, and the task processors and projects that
    /// belong to an office. All methods share one data context, so pending changes from a failed
    /// call stay queued and are sent by the next Save.
    /// </summary>
    public class OfficeRepository : IOfficeRepository
    {
        #region Fields

        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IRevitDataContext _dbContext;
        private string _databaseConnectionString;

        #endregion // Fields



        #region Constructors

        public OfficeRepository(string databaseConnectionString)
        {
            // The connection string is kept only when this constructor is used; the
            // context-injecting constructor leaves it null.
            _dbContext = new RevitDataContext(databaseConnectionString);
            _databaseConnectionString = databaseConnectionString;
        }

        public OfficeRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }

        #endregion // Constructors



        #region IOfficeRepository

        /// <summary>
        /// Gets an Office object based on officeId.
        /// </summary>
        /// <param name="officeId">officeId key</param>
        /// <returns>a single Office object</returns>
        public Office Get(int officeId)
        {
            try
            {
                // SingleOrDefault returns null when no office matches, and throws on duplicate
                // ids, which the catch turns into a null result as well.
                return _dbContext.Offices.SingleOrDefault(o => o.Id == officeId);
            }
            catch (Exception exc)
            {
                _Log.Error("Get(" + officeId + "): An exception occured retrieving an office.", exc);
                return null;
            }
        }

        /// <summary>
        /// Gets an Office object based on name.
        /// </summary>
        /// <param name="officeName">name of the office to retrieve</param>
        /// <returns>a single Office object</returns>
        public Office GetByName(string officeName)
        {
            try
            {
                // A null name returns null before the query runs, so it is never compared against
                // the database.
                if (officeName == null) { return null; }

                // Both sides are trimmed and lowered, so " Main " and "main" match the same
                // office. Two names that collide this way make SingleOrDefault throw, and the
                // result is null.
                return _dbContext.Offices.SingleOrDefault(o => o.Name.Trim().ToLower() == officeName.Trim().ToLower());
            }
            catch (Exception exc)
            {
                _Log.Error("GetByName(" + officeName + "): Error retrieving office", exc);
                return null;
            }
        }

        public Office[] GetByUserId(int userId)
        {
            try
            {
                // Returns every office the user is assigned to, or an empty array if none. Null
                // means only that the query failed.
                return _dbContext.Offices.Where(o => o.OfficeRevitUsers.Any(oru => oru.RevitUserId == userId)).ToArray();
            }
            catch (Exception exc)
            {
                _Log.Error("GetByUserId(" + userId + "): Error retrieving offices", exc);
                return null;
            }
        }

        /// <summary>
        /// Gets all Offices.
        /// </summary>
        /// <returns>a list of Office objects</returns>
        public Office[] GetAllWithAssignedUsers()
        {
            try
            {
                // Loads the same rows as GetAll; related users are fetched lazily when accessed.
                return _dbContext.Offices.ToArray();
            }
            catch (Exception exc)
            {
                _Log.Error("GetOffices(): An exception occured retrieving offices.", exc);
                return new Office[] { };
            }
        }

        /// <summary>
        /// Gets all Offices.
        /// </summary>
        /// <returns>a list of Office objects</returns>
        public Office[] GetAll()
        {
            try
            {
                return _dbContext.Offices.ToArray();
            }
            catch (Exception exc)
            {
                _Log.Error("GetOffices(): An exception occured retrieving offices.", exc);
                return new Office[] {  };
            }
        }

        /// <summary>
        /// Inserts a single Office to the datasource.
        /// </summary>
        /// <param name="office">Office to be inserted.</param>
        public Office Insert(Office office)
        {
            try
            {
                // InsertOnSubmit only queues the row; nothing is written until Save submits it.
                _dbContext.Offices.InsertOnSubmit(office);
                Save();

                // After a successful submit, the returned instance carries any database-generated
                // key.
                return office;
            }
            catch (Exception exc)
            {
                _Log.Error("Insert(): Error inserting office", exc);
                return null;
            }
        }

        /// <summary>
        /// Update a single Office to the datasource.
        /// </summary>
        /// <param name="id">Id of the office.</param>
        /// <param name="name">Name of the office.</param>
        public void Update(int id, string name)
        {
            Office office = null;
            try
            {
                office = _dbContext.Offices.SingleOrDefault(o => o.Id == id);
            }
            catch (Exception exc)
            {
                _Log.Error("Update(): An exception occured retrieving office.", exc);
                return;
            }

            // A missing id is logged at Info and otherwise ignored, so callers cannot tell it from
            // success.
            if (office != null)
            {
                try
                {
                    office.Name = name;
                    Save();
                }
                catch (Exception exc)
                {
                    _Log.Error("Update(): Error updating office", exc);
                }
            }
            else
            {
                _Log.Info("Update(): Unable to find office " + id);
            }
        }

        /// <summary>
        /// Deletes the Office from the datasource.
        /// </summary>
        /// <param name="office">Office to be deleted</param>
        public void Delete(Office office)
        {
            try
            {
                _dbContext.Offices.DeleteOnSubmit(office);
                Save();
            }
            catch (Exception exc)
            {
                _Log.Error("Delete(): Error deleting office", exc);
            }
        }

        public TaskProcessor[] GetTaskProcessors(int officeId)
        {
            // Unlike the other lookups, these four methods have no catch, so database errors reach
            // the caller.
            return _dbContext.TaskProcessors.Where(tp => tp.OfficeId == officeId).ToArray();
        }

        public TaskProcessor[] GetTaskProcessors(int[] officeIds)
        {
            // Rows with a null OfficeId are excluded before Contains, which becomes a SQL IN list
            // built from officeIds.
            return _dbContext.TaskProcessors.Where(tp => tp.OfficeId.HasValue && officeIds.Contains(tp.OfficeId.Value)).ToArray();
        }

        public Project[] GetProjects(int officeId)
        {
            return _dbContext.Projects.Where(tp => tp.OfficeId == officeId).ToArray();
        }

        public Project[] GetProjects(int[] officeIds)
        {
            return _dbContext.Projects.Where(tp => tp.OfficeId.HasValue && officeIds.Contains(tp.OfficeId.Value)).ToArray();
        }

        #endregion // IOfficeRepository



        #region Helpers
        public void Save()
        {
            try
            {
                _dbContext.SubmitChanges();
            }
            catch (Exception exc)
            {
                // Rethrowing with "throw exc" resets the stack trace; every caller here catches
                // and logs it.
                throw exc;
            }
        }
        #endregion

        public List<RevitUser> GetOfficeUnasignedUsers(int officeId)
        {
            try
            {
                // Users not yet assigned to this office and not disabled, who have an
                // administrator or project coordinator role (matched trimmed and case-insensitive)
                // or more than one ProjectAdministrators entry.
                return (from users in _dbContext.RevitUsers
                             join xr in _dbContext.OfficeRevitUsers
                             on users.Id equals xr.RevitUserId
                             into xrs
                             where !xrs.Any(i => i.OfficeId == officeId) &&
                             !users.Disabled &&
                                   (users.RevitUserRoles.Any(role => role.UserRole.Type.Trim().ToLower() == "administrator") ||
                                   users.RevitUserRoles.Any(role => role.UserRole.Type.Trim().ToLower() == "project coordinator") ||
                                    users.ProjectAdministrators.Count > 1)
                             select users).ToList();
            }
            catch (Exception exc)
            {
                _Log.Error("Error retriving office unasigned users", exc);
                return null;
            }
        }

        public void AssignUserToOffice(int officeId, int userId)
        {
            OfficeRevitUser assignment = new OfficeRevitUser()
            {
                OfficeId = officeId,
                RevitUserId = userId
            };
            try
            {
                // No check for an existing assignment is made here; a duplicate pair is inserted
                // unless the database rejects it.
                _dbContext.OfficeRevitUsers.InsertOnSubmit(assignment);
                Save();
            }
            catch (Exception exc)
            {
                _Log.Error("Error saving user assignment", exc);
                _dbContext.OfficeRevitUsers.DeleteOnSubmit(assignment);
                throw;
            }
        }

        public void DeleteUserAssignmentToOffice(int id)
        {
            try
            {
                // Single throws when the id is missing; the catch logs it and the deletion is
                // silently skipped.
                OfficeRevitUser userAssigned = _dbContext.OfficeRevitUsers.Single(i => i.Id == id); ;
                _dbContext.OfficeRevitUsers.DeleteOnSubmit(userAssigned);
                Save();
            }
            catch (Exception exc)
            {
                _Log.Error("Error deleting user assignment", exc);
            }
        }
    }
}
