using System.Collections.Generic;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Interfaces
{
    /// <summary>
    /// The one-row reads and writes every repository has from BaseRepository.
    /// </summary>
    public interface IRepository<T>
    {
        T GetById(int id);
        IEnumerable<T> GetAll();
        long Insert(T entity);
        bool Update(T entity);
        bool Delete(T entity);
    }
}
