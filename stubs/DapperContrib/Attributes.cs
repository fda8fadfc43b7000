// Stands in for Dapper.Contrib's mapping attributes (Dapper.Contrib is not served).
using System;

namespace Dapper.Contrib.Extensions
{
    /// <summary>Names the table a class is stored in (default: the class name plus "s").</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public TableAttribute(string tableName) { Name = tableName; }
        public string Name { get; set; }
    }

    /// <summary>Marks the database-generated key (default: the property named Id).</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class KeyAttribute : Attribute { }

    /// <summary>Write(false): the property is read but never inserted or updated.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class WriteAttribute : Attribute
    {
        public WriteAttribute(bool write) { Write = write; }
        public bool Write { get; }
    }

    /// <summary>The database computes the value: skipped on insert and update.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ComputedAttribute : Attribute { }
}
