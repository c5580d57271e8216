// Stand-in for Mono.Android's Android.Runtime.IJavaObject: marks objects that would have a Java peer.
namespace Android.Runtime
{
    public interface IJavaObject
    {
    }
}
