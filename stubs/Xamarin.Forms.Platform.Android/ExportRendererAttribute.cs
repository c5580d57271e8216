// Stand-in for Xamarin.Forms.Platform.Android's ExportRendererAttribute: names the renderer
// (handler) Forms.Init registers for an element type.
using System;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}
