// Stand-in for Mono.Android's Java.Lang.Class: names a .NET type where Android would name a Java
// class.
using System;

namespace Java.Lang
{
    public sealed class Class : Object
    {
        Class(Type type)
        {
            Type = type;
        }

        /// <summary>The .NET type this class stands for.</summary>
        public Type Type { get; }

        public string Name => Type.FullName;

        public static Class FromType(Type type) => new Class(type);
    }
}
