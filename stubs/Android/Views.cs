// Stand-in for Android.Views and Android.Widget (Mono.Android): the activity window and toasts.
using System;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags { ForceNotFullscreen = 0x800, Fullscreen = 0x400, KeepScreenOn = 0x80 }

    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string _text;

        Toast(string text) { _text = text; }

        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration) => new Toast(text);

        /// <summary>
        /// This stub only records the text and ignores the duration, while Android shows the toast
        /// on screen.
        /// </summary>
        public void Show()
        {
            lock (Emulador.Telefono.Toasts) Emulador.Telefono.Toasts.Add(_text);
        }
    }
}
