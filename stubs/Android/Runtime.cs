// Stand-in for Android.Runtime (Mono.Android).
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    public static class ResourceIdManager
    {
        /// <summary>
        /// Empty in this stub; Mono.Android's version updates the app's generated resource ids.
        /// </summary>
        public static void UpdateIdValues() { }
    }
}
