using SQLite;

namespace ralnoVel.Core.Model
{
    /// <summary>
    /// The single ad-consent row: the choice made, when (UTC ticks) and the prompt text it was
    /// made on.
    /// </summary>
    [Xamarin.Forms.Internals.Preserve(AllMembers = true, Conditional = true)]
    public class PrivacySettings
    {
        [PrimaryKey]
        public int Id { get; set; }

        public AdStyle AdStyle { get; set; }

        public long AcceptDateTime { get; set; }

        public string AcceptedText { get; set; }
    }
}
