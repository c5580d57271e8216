// Stand-in for Mono.Android's Android.Content.Intent: what is to be done (action, type, the
// component class) and its extras, kept as given. ToString shows it all, so a started intent can be
// read when printed.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context packageContext, System.Type type)
        {
            Component = type;
        }

        public string Action { get; }

        /// <summary>The class of the activity or receiver the intent names.</summary>
        public System.Type Component { get; }

        public string Type { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public Intent PutExtra(string name, int value) => Put(name, value);

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, string[] value) => Put(name, value);

        public Intent PutExtra(string name, IParcelable value) => Put(name, value);

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public virtual Java.Lang.Object GetParcelableExtra(string name) => extras.TryGetValue(name, out var v) ? v as Java.Lang.Object : null;

        public int GetIntExtra(string name, int defaultValue) => extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;

        /// <summary>Same action, type and component (extras do not count), as Android matches intents.</summary>
        public bool FilterEquals(Intent other) => other != null && Action == other.Action && Type == other.Type && Component == other.Component;

        /// <summary>Takes the other intent's extras in place of these (a PendingIntent updated in place).</summary>
        internal void ReplaceExtras(Intent other)
        {
            extras.Clear();
            foreach (var p in other.extras)
                extras[p.Key] = p.Value;
        }

        Intent Put(string name, object value)
        {
            extras[name] = value;
            return this;
        }

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (Type != null) parts.Add("typ=" + Type);
            if (Flags != 0) parts.Add("flg=0x" + ((int)Flags).ToString("x"));
            if (Component != null) parts.Add("cmp=" + Component.FullName);
            if (extras.Count > 0)
                parts.Add("extras={" + string.Join(", ", extras.Select(p => p.Key + "=" + (p.Value is string[] a ? "[" + string.Join(", ", a) + "]" : p.Value))) + "}");
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTask = 0x8000,
        NewTask = 0x10000000,
    }
}
