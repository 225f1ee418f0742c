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

    /// <summary>Thrown when code names a class this Android version lacks.</summary>
    public class NoClassDefFoundError : Exception
    {
        public NoClassDefFoundError(string message) : base(message) { }
    }

    /// <summary>Thrown when code calls a method or constructor this Android version lacks.</summary>
    public class NoSuchMethodError : Exception
    {
        public NoSuchMethodError(string message) : base(message) { }
    }

    public sealed class Class
    {
        public Type Type { get; }

        public Class(Type type) { Type = type; }
    }
}
