/*
 * SQLite row holding the current user's id under a caller-chosen key.
 */
using SQLite;

namespace ScaleTrainer.Database
{
    public class CurrentUser
    {
        [PrimaryKey]
        public int Id { get; set; }

        public int CurrentUserId { get; set; }
    }
}
