// Stand-in for Mono.Android's Java.Util.Date: a moment in milliseconds since 1970 (UTC); nothing
// reads it back, so it is not kept.
namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        public Date(long date)
        {
        }
    }
}
