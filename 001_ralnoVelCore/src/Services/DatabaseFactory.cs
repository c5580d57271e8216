/*
 * Creates a new SQLite connection to the given database file path on each Create call.
 */
using Xamarin.Forms.Internals;
using SQLite;

namespace ralnoVel.Core.Services {
	[Xamarin.Forms.Internals.Preserve (AllMembers = true, Conditional = true)]
	public class DatabaseFactory : Interfaces.IDatabaseFactory {
        public DatabaseFactory() {
		}
		public SQLiteConnection Create(string path) {
			return new SQLiteConnection(path, true);
		}
	}
}
