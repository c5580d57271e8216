// Stand-in for Mono.Android's Android.Renderscripts: the app imports the namespace but uses
// nothing from it; this one class gives the namespace a member.
namespace Android.Renderscripts
{
    public class RenderScript : Java.Lang.Object
    {
    }
}
