// Stand-in for SQLiteNetExtensions' CascadeOperation: which operations on a parent also reach the
// rows of its relationship. The app names only All, so every relationship here cascades.
namespace SQLiteNetExtensions.Attributes
{
    public enum CascadeOperation
    {
        All
    }
}
