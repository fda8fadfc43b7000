/*
 * Turns a DataTable into a list of objects by matching each column name to a writable public
 * property of T and converting each cell to that property's type. The second GetList first narrows
 * the rows to the report's columns and then calls the first. A column with no matching property is
 * kept only for ODataModel items, in their DynamicProperties dictionary.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.Models.DB.Reporting;

namespace AdministratorConsole.Core.Services
{
    /// <summary>Maps the rows of a query result onto objects, column by property name.</summary>
    public class SqlDataReaderHelper
    {
        /// <summary>
        /// One T per row: each column sets the property of its name, converted to the
        /// property's type; a column with no property goes to an OData model's DynamicProperties.
        /// </summary>
        public List<T> GetList<T>(DataTable table) where T : new()
        {
            var list = new List<T>();
            if (table == null)
            {
                return list;
            }
            // The column-to-property map is built once per table, not once per row. GetProperty
            // matches names case-sensitively, so a column 'name' does not fill a property Name.
            var properties = new Dictionary<DataColumn, PropertyInfo>();
            foreach (DataColumn column in table.Columns)
            {
                var property = typeof(T).GetProperty(column.ColumnName, BindingFlags.Public | BindingFlags.Instance);
                if (property != null && property.CanWrite)
                {
                    properties[column] = property;
                }
            }
            foreach (DataRow row in table.Rows)
            {
                var item = new T();
                foreach (DataColumn column in table.Columns)
                {
                    // DBNull becomes null, so a null cell gives the default of a value-type
                    // property and is never stored in DynamicProperties.
                    var value = row[column] == DBNull.Value ? null : row[column];
                    if (properties.TryGetValue(column, out var property))
                    {
                        property.SetValue(item, ConvertTo(value, property.PropertyType));
                    }
                    else if (item is ODataModel model && value != null)
                    {
                        (model.DynamicProperties ?? (model.DynamicProperties = new Dictionary<string, object>()))[column.ColumnName] = value;
                    }
                }
                list.Add(item);
            }
            return list;
        }

        /// <summary>One T per row, with only the given report columns of each row.</summary>
        public List<T> GetList<T>(IList<AdministratorConsole.Core.Services.Models.ReportQueryColumn> columns, DataRow[] rows) where T : new()
        {
            if (rows.Length == 0)
            {
                return new List<T>();
            }
            // CopyToDataTable throws on an empty array, hence the early return. ToTable(false,
            // ...) keeps duplicate rows, returns only the listed columns in the given order, and
            // throws for a column name the rows lack.
            return GetList<T>(new DataView(rows.CopyToDataTable()).ToTable(false, columns.Select(c => c.ColumnName).ToArray()));
        }

        private static object ConvertTo(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
            {
                // Example: a null cell gives 0 for int, null for int? and null for string.
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            if (target.IsEnum)
            {
                // Enum text is parsed ignoring case, so 'active' gives Active; a number maps to
                // the member with that value.
                return value is string text ? Enum.Parse(target, text, true) : Enum.ToObject(target, value);
            }
            if (target == typeof(Guid))
            {
                return Guid.Parse(value.ToString());
            }
            if (target == typeof(DateTimeOffset))
            {
                return new DateTimeOffset(Convert.ToDateTime(value));
            }
            return Convert.ChangeType(value, target);
        }
    }
}
