using SQLite;

namespace ralnoVel.Core.Model
{
    /// <summary>
    /// One row per owned store product.
    /// </summary>
    [Xamarin.Forms.Internals.Preserve(AllMembers = true, Conditional = true)]
    public class Purchase
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string ProductId { get; set; }
    }
}
