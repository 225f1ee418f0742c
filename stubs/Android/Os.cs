// Stand-in for Android.OS (Mono.Android).
using System.Collections.Generic;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Lollipop = 21, LollipopMr1 = 22, M = 23, N = 24, NMr1 = 25, O = 26, OMr1 = 27, P = 28, Q = 29, R = 30, S = 31, SV2 = 32, Tiramisu = 33, UpsideDownCake = 34
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => Emulador.Telefono.VersionAndroid;
        }
    }

    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public void PutString(string key, string value) => _values[key] = value;

        public string GetString(string key) => _values.TryGetValue(key, out var value) ? value : null;
    }

    public interface IBinder { }
}
