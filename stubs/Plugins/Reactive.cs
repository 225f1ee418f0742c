// Stand-in for ReactiveUI.Fody.Helpers: the [Reactive] attribute alone; its weaver is not available, so
// marked properties raise no change notification of their own.
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute { }
}
