// Stand-in for ReactiveUI.Fody.Helpers: the [Reactive] attribute. The weaver in stubs/ReactiveUI.Fody
// gives each marked auto-property its change notification.
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute { }
}
