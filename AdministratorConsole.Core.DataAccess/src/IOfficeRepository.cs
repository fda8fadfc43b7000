/*
 * Declares access to Office rows and the users, task processors and projects linked to them, with
 * a separate Save.
 */
using AdministratorConsole.Core.Models.DB;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IOfficeRepository
    {
        Office Get(int officeId);
        Office GetByName(string officeName);
        /// <summary>
        /// Returns an array, since one user id can map to several offices.
        /// </summary>
        Office[] GetByUserId(int userId);
        Office[] GetAllWithAssignedUsers();
        Office[] GetAll();
        Office Insert(Office office);
        void Update(int id, string name);
        void Delete(Office office);
        TaskProcessor[] GetTaskProcessors(int officeId);
        /// <summary>
        /// Both task processor and project lookups accept either one office id or an array of them.
        /// </summary>
        TaskProcessor[] GetTaskProcessors(int[] officeIds);
        Project[] GetProjects(int officeId);
        Project[] GetProjects(int[] officeIds);
        void Save();
        List<RevitUser> GetOfficeUnasignedUsers(int officeId);
        /// <summary>
        /// Assignment takes the office and user ids.
        /// </summary>
        void AssignUserToOffice(int officeId, int userId);
        /// <summary>
        /// Takes a single id, not the office and user pair used by AssignUserToOffice.
        /// </summary>
        void DeleteUserAssignmentToOffice(int id);
    }
}
