// Stand-in for the mapping attributes of FreeSql (not served here); the in-memory store reads
// Column.IsPrimary, Column.IsIdentity and Navigate, the rest only describes the table.
using System;

namespace FreeSql.DataAnnotations
{
    /// <summary>
    /// Table name of an entity.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// Column of an entity property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnAttribute : Attribute
    {
        public string Name { get; set; }
        public bool IsPrimary { get; set; }
        public bool IsIdentity { get; set; }
        public string DbType { get; set; }
        public int StringLength { get; set; }
    }

    /// <summary>
    /// Navigation property; for a list, the name of the child's property that holds the parent's primary key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NavigateAttribute : Attribute
    {
        public NavigateAttribute(string bind)
        {
            Bind = bind;
        }

        public string Bind { get; }
    }
}
