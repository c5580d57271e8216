using SQLite;

namespace ralnoVel.Core.Model
{
    /// <summary>
    /// The single settings row (Id 0): whether the database still needs seeding and whether the
    /// intro has been shown.
    /// </summary>
    [Xamarin.Forms.Internals.Preserve(AllMembers = true, Conditional = true)]
    public class CoreSettings
    {
        [PrimaryKey]
        public int Id { get; set; }

        public bool IsFirstStart { get; set; }

        public bool ShownIntro { get; set; }
    }
}
