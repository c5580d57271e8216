// Stand-in for SQLiteNetExtensions' ForeignKeyAttribute: marks the column that holds the primary key
// of the parent row of the given type.
using System;

namespace SQLiteNetExtensions.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : Attribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }

        public Type ForeignType { get; }
    }
}
