// Stands in for Dapper.Contrib's SqlMapperExtensions (Dapper.Contrib is not served): Get, GetAll,
// Insert, Update and Delete of one entity, with SQL built from the class and its attributes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Dapper.Contrib.Extensions
{
    public static class SqlMapperExtensions
    {
        private static readonly ConcurrentDictionary<Type, string> TableNames = new ConcurrentDictionary<Type, string>();

        public static T Get<T>(this IDbConnection connection, dynamic id, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            var type = typeof(T);
            var sql = $"select * from {GetTableName(type)} where [{GetKey(type).Name}] = @id";
            return connection.QueryFirstOrDefault<T>(sql, new { id = (object)id }, transaction, commandTimeout);
        }

        public static IEnumerable<T> GetAll<T>(this IDbConnection connection, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            return connection.Query<T>($"select * from {GetTableName(typeof(T))}", null, transaction, true, commandTimeout);
        }

        /// <summary>Inserts the entity, sets its key to the new identity and returns it.</summary>
        public static long Insert<T>(this IDbConnection connection, T entityToInsert, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            // The entity type is taken as it is: a list or array is not inserted item by item as
            // Dapper.Contrib does, so its own properties would become the columns.
            var type = typeof(T);
            var key = GetKey(type);
            var columns = WrittenProperties(type).Where(p => p != key).ToList();
            // The SQL is always SQL Server's, ending in SCOPE_IDENTITY(), whatever the connection,
            // while Dapper.Contrib picks the syntax by the connection's type.
            var sql = $"insert into {GetTableName(type)} ({string.Join(", ", columns.Select(p => "[" + p.Name + "]"))}) " +
                      $"values ({string.Join(", ", columns.Select(p => "@" + p.Name))});select SCOPE_IDENTITY() id";
            var id = connection.ExecuteScalar(sql, entityToInsert, transaction, commandTimeout);
            if (id == null || id is DBNull) return 0;
            var newId = Convert.ToInt64(id);
            if (key.CanWrite) key.SetValue(entityToInsert, Convert.ChangeType(newId, Nullable.GetUnderlyingType(key.PropertyType) ?? key.PropertyType));
            return newId;
        }

        /// <summary>Updates every written column of the row with the entity's key; true when a row changed.</summary>
        public static bool Update<T>(this IDbConnection connection, T entityToUpdate, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            var type = typeof(T);
            var key = GetKey(type);
            var columns = WrittenProperties(type).Where(p => p != key);
            var sql = $"update {GetTableName(type)} set {string.Join(", ", columns.Select(p => $"[{p.Name}] = @{p.Name}"))} where [{key.Name}] = @{key.Name}";
            return connection.Execute(sql, entityToUpdate, transaction, commandTimeout) > 0;
        }

        /// <summary>Deletes the row with the entity's key; true when a row went.</summary>
        public static bool Delete<T>(this IDbConnection connection, T entityToDelete, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            var type = typeof(T);
            var key = GetKey(type);
            var sql = $"delete from {GetTableName(type)} where [{key.Name}] = @{key.Name}";
            return connection.Execute(sql, entityToDelete, transaction, commandTimeout) > 0;
        }

        private static string GetTableName(Type type)
        {
            return TableNames.GetOrAdd(type, t =>
            {
                var table = t.GetCustomAttribute<TableAttribute>(true);
                return table != null ? table.Name : t.Name + "s";
            });
        }

        private static PropertyInfo GetKey(Type type)
        {
            var properties = type.GetProperties();
            var key = properties.FirstOrDefault(p => p.GetCustomAttribute<KeyAttribute>(true) != null)
                      ?? properties.FirstOrDefault(p => string.Equals(p.Name, "id", StringComparison.OrdinalIgnoreCase));
            if (key == null) throw new DataException($"{type.Name} has no [Key] or Id property");
            return key;
        }

        private static IEnumerable<PropertyInfo> WrittenProperties(Type type)
        {
            return type.GetProperties().Where(p => p.CanRead
                && p.GetCustomAttribute<ComputedAttribute>(true) == null
                && (p.GetCustomAttribute<WriteAttribute>(true)?.Write ?? true));
        }
    }
}
