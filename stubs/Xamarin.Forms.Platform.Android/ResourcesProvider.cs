// Stand-in for Xamarin.Forms.Platform.Android's system resources: the Device.Styles text styles,
// sized as Android's text appearances.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    class ResourcesProvider : ISystemResourcesProvider
    {
        ResourceDictionary dictionary;

        public IResourceDictionary GetSystemResources()
        {
            if (dictionary != null)
                return dictionary;
            dictionary = new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = TextStyle(NamedSize.Title),
                [Device.Styles.SubtitleStyleKey] = TextStyle(NamedSize.Subtitle),
                [Device.Styles.BodyStyleKey] = TextStyle(NamedSize.Body),
                [Device.Styles.CaptionStyleKey] = TextStyle(NamedSize.Caption),
                [Device.Styles.ListItemTextStyleKey] = TextStyle(NamedSize.Medium),
                [Device.Styles.ListItemDetailTextStyleKey] = TextStyle(NamedSize.Small),
            };
            return dictionary;
        }

        static Style TextStyle(NamedSize size)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) });
            return style;
        }
    }
}
