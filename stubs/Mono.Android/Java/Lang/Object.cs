// Stand-in for Mono.Android's Java.Lang.Object: the base of every Android object; there is no Java
// peer here, so it holds nothing.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IJavaObject, IDisposable
    {
        public Object()
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
