// Stand-in for Android.OS (Mono.Android).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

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
            /// <summary>
            /// The level comes from the emulated phone's setting rather than from a device build.
            /// </summary>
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

    /// <summary>
    /// The main thread's message queue: what is posted to it runs in order, one at a time, as the
    /// UI code's await continuations do on the phone.
    /// </summary>
    public sealed class Looper
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        public static Looper MainLooper { get; } = new Looper();

        public Thread Thread { get; }

        public SynchronizationContext SynchronizationContext { get; }

        Looper()
        {
            SynchronizationContext = new LooperSynchronizationContext(this);
            // Unlike Android's main thread, this is a background thread started when the Looper
            // type is first used, so it does not keep the process alive.
            Thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(SynchronizationContext);
                foreach (var action in _queue.GetConsumingEnumerable()) action();
            }) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        internal void Post(Action action) => _queue.Add(action);

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper _looper;

            public LooperSynchronizationContext(Looper looper) { _looper = looper; }

            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == _looper.Thread) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    _looper.Post(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
