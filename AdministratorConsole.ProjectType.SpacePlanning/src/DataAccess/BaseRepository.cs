/*
 * Gives repositories one short-lived SqlConnection per call. Get runs a function and returns its
 * result, and Execute runs an action; both open the connection first and dispose of it when the
 * delegate returns. Anything a delegate returns must not need the connection after that. The typed
 * members wrap Dapper.Contrib calls in Get and work on the table named by T's Table attribute.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Dapper.Contrib.Extensions;

namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess
{
    /// <summary>
    /// Opens a connection on the given connection string for each call; the Contrib methods read and
    /// write one T row by its Id.
    /// </summary>
    public abstract class BaseRepository<T> where T : class
    {
        private readonly string _connectionString;

        protected BaseRepository(string connectionString)
        {
            _connectionString = connectionString;
        }

        public TResult Get<TResult>(Func<IDbConnection, TResult> query)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                connection.Open();
                return query(connection);
            }
        }

        public void Execute(Action<IDbConnection> command)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                connection.Open();
                command(connection);
            }
        }

        public T GetById(int id)
        {
            return Get(c => c.Get<T>(id));
        }

        public IEnumerable<T> GetAll()
        {
            return Get(c => c.GetAll<T>());
        }

        /// <summary>
        /// Dapper.Contrib returns the identity value of the new row, widened to long.
        /// </summary>
        public long Insert(T entity)
        {
            return Get(c => c.Insert(entity));
        }

        /// <summary>
        /// Update and Delete return true only when at least one row was affected, so an entity with
        /// an unknown Id gives false.
        /// </summary>
        public bool Update(T entity)
        {
            return Get(c => c.Update(entity));
        }

        public bool Delete(T entity)
        {
            return Get(c => c.Delete(entity));
        }
    }
}
