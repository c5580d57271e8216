/*
 * Opens a SQLite connection to the database file at the given path.
 */
using SQLite;

namespace ralnoVel.Core.Interfaces
{
    public interface IDatabaseFactory
    {
        SQLiteConnection Create(string path);
    }
}
