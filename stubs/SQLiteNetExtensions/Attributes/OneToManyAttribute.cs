// Stand-in for SQLiteNetExtensions' OneToManyAttribute: marks a List<T> property that holds the rows
// of T whose [ForeignKey] names this class. It is an sqlite-net Ignore, so the list is no column.
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    public class OneToManyAttribute : IgnoreAttribute
    {
        public CascadeOperation CascadeOperations { get; set; }
    }
}
