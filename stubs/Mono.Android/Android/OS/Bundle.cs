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

        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;

        public long GetLong(string key) => values.TryGetValue(key, out var v) && v is long l ? l : 0;

        public ICollection<string> KeySet() => values.Keys;

        public override string ToString() => "Bundle[{" + string.Join(", ", values.Select(p => p.Key + "=" + p.Value)) + "}]";
    }
}
