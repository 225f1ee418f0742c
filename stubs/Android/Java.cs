// Stand-in for Java.Lang (Mono.Android): the base of the Java-backed Android objects.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Class Class => new Class(GetType());

        public void Dispose() => Dispose(true);

        protected virtual void Dispose(bool disposing) { }
    }

    public sealed class Class
    {
        public Type Type { get; }

        public Class(Type type) { Type = type; }
    }
}
