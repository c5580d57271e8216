// Stand-in for Mono.Android's Android.OS.Bundle: a plain key/value map; there is no Parcel here.
// ToString lists the contents as Android prints a Bundle, so what is logged can be read.
using System.Collections.Generic;
using System.Linq;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void PutString(string key, string value) => values[key] = value;

        public void PutLong(string key, long value) => values[key] = value;

        public override string ToString() => "Bundle[{" + string.Join(", ", values.Select(p => p.Key + "=" + p.Value)) + "}]";
    }
}
