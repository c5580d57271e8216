// Stand-in for Mono.Android's Android.Content.Res.Resources: gives the app's assets and the stand-in
// screen's metrics, finds a resource id by its name (and a name by its id) in the app's generated
// Resource class instead of Android's resource table, and gives the text of the framework strings
// the app uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        static readonly Dictionary<int, string> FrameworkStrings = new Dictionary<int, string>
        {
            [Android.Resource.String.Ok] = "OK",
        };

        public AssetManager Assets { get; } = new AssetManager();

        public Android.Util.DisplayMetrics DisplayMetrics
        {
            get
            {
                var metrics = new Android.Util.DisplayMetrics();
                Android.Views.Display.Default.GetMetrics(metrics);
                return metrics;
            }
        }

        public string GetString(int resId)
        {
            return FrameworkStrings[resId];
        }

        /// <summary>
        /// The id of the resource of that name and type (e.g. "drawable" looks in Resource.Drawable),
        /// or 0 when there is none.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var field = ResourceFields(defType).FirstOrDefault(f => f.Name == name);
            return field == null ? 0 : (int)field.GetValue(null);
        }

        /// <summary>The name of the resource with the id (e.g. "icon"); throws when there is none.</summary>
        public string GetResourceEntryName(int resid)
        {
            return ResourceFields(null).FirstOrDefault(f => (int)f.GetValue(null) == resid)?.Name
                ?? throw new KeyNotFoundException("Resource ID #0x" + resid.ToString("x"));
        }

        /// <summary>The ids of the Resource classes' nested type of that name (e.g. "drawable"), or of all of them when null.</summary>
        static IEnumerable<FieldInfo> ResourceFields(string type)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetTypes().Where(t => t.Name == "Resource"))
                .SelectMany(t => t.GetNestedTypes())
                .Where(t => type == null || string.Equals(t.Name, type, StringComparison.OrdinalIgnoreCase))
                .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static))
                .Where(f => f.FieldType == typeof(int));
        }
    }
}
