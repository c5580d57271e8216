// Stand-in for SQLiteNetExtensions' CascadeOperation: which operations on a parent also reach the
// rows of its relationship.
using System;

namespace SQLiteNetExtensions.Attributes
{
    [Flags]
    public enum CascadeOperation
    {
        /// <summary>Reads below the first level of children follow the relationship.</summary>
        CascadeRead = 1,
        /// <summary>Writes of the parent insert or replace its children's rows.</summary>
        CascadeInsert = 2,
        All = CascadeRead | CascadeInsert
    }
}
