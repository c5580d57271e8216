// Stand-in for Mono.Android's Android.Views.IMenuItem: an item of the action bar, such as the Up
// (home) button, with its id.
namespace Android.Views
{
    public interface IMenuItem
    {
        int ItemId { get; }
    }
}
