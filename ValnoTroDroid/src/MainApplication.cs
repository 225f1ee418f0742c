/*
 * Application object that initializes Xamarin.Essentials once when the process starts, before any
 * activity runs.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace ValnoTro.Droid
{
    [Application(Theme = "@style/MainTheme")]
    public class MainApplication : Application
    {
        /// <summary>
        /// The Xamarin runtime uses this constructor to create the managed wrapper for an existing
        /// Java instance.
        /// </summary>
        public MainApplication(IntPtr javaReference, JniHandleOwnership transfer)
          :base(javaReference, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            Xamarin.Essentials.Platform.Init(this);
        }
    }
}
