// Stand-in for Mono.Android's Java.Util.Date: a moment in milliseconds since 1970 (UTC).
namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        public Date(long date)
        {
            Time = date;
        }

        public long Time { get; }
    }
}
