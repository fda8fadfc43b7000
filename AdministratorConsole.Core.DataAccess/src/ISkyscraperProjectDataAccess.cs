/*
 * Declares access to SkyscraperProject records addressed either by an integer id or by a
 * skyscraper id string, with name and hub type filters, inserts, and two Update overloads that set
 * hostname and name.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.DataAccess
{
    public interface ISkyscraperProjectDataAccess
    {
        void TestAccess();

        IList<SkyscraperProject> GetAll();

        IList<SkyscraperProject> GetAllAvailable(string hubType);

        IList<SkyscraperProject> GetByName(string name);

        IList<SkyscraperProject> GetAllById(string skyscraperId);

        SkyscraperProject GetById(int id);

        SkyscraperProject GetBySkyscraperId(string skyscraperId);

        SkyscraperProject Insert(SkyscraperProject skyscraperProject);

        /// <summary>
        /// Takes a string id, while the overload below takes an integer id together with a
        /// skyscraper id.
        /// </summary>
        SkyscraperProject Update(string id, string hostname, string name);

        SkyscraperProject Update(int id, string skyscraperId, string hostname, string name);

        bool IsAssignedToDalrafenProject(string skyscraperId);

        void Save();

        void Dispose();
    }
}
