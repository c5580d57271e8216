// Stand-in for Mono.Android's Android.OS.IParcelable: marks objects an Intent may carry; nothing is
// written to a Parcel here, the object itself is carried.
using Android.Runtime;

namespace Android.OS
{
    public interface IParcelable : IJavaObject
    {
    }
}
