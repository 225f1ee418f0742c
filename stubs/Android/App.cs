// Stand-in for Android.App (Mono.Android): the application, activities with their lifecycle, services,
// alert dialogs and notifications, as the phone runs them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Emulador;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public ForegroundService ForegroundServiceType { get; set; }
    }

    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }
    public enum StartCommandFlags { Redelivery = 1, Retry = 2 }
    public enum StartCommandResult { StickyCompatibility = 0, Sticky = 1, NotSticky = 2, RedeliverIntent = 3 }
    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }

    public class Application : ContextWrapper
    {
        public static Context Context { get; private set; }

        public Application() { Context = this; }

        /// <summary>
        /// Both arguments are ignored in this stub. On Android, this constructor wraps the existing
        /// Java object that the handle refers to.
        /// </summary>
        public Application(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

        public virtual void OnCreate() { }
    }

    public class Activity : ContextWrapper
    {
        static readonly Queue<Intent> _pending = new Queue<Intent>();
        static bool _launching;

        public Android.Views.Window Window { get; } = new Android.Views.Window();
        public Intent Intent { get; private set; }
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        public virtual void OnBackPressed() => Finish();

        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            // Runs pause, stop and destroy at once, before Finish returns. Android only requests
            // the finish and calls these later on the main thread.
            OnPause(); OnStop(); OnDestroy();
            lock (Telefono.Actividades) Telefono.Actividades.Remove(this);
        }

        internal void DeliverResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        /// <summary>
        /// Creates, starts and resumes the activity once the current lifecycle step has returned;
        /// the one below pauses and stops, and is finished when it is NoHistory.
        /// </summary>
        internal static void Launch(Intent intent)
        {
            // Activities run on the main thread, where UI code resumes after an await.
            System.Threading.SynchronizationContext.SetSynchronizationContext(Looper.MainLooper.SynchronizationContext);
            lock (_pending)
            {
                _pending.Enqueue(intent);
                if (_launching) return;
                _launching = true;
            }
            try
            {
                while (true)
                {
                    Intent next;
                    lock (_pending)
                    {
                        if (_pending.Count == 0) { _launching = false; return; }
                        next = _pending.Dequeue();
                    }
                    var previous = Telefono.ActividadActual;
                    // Here the whole lifecycle runs inside the StartActivity call. Android's
                    // StartActivity returns at once and creates the activity later.
                    var activity = (Activity)Activator.CreateInstance(next.Component.Type);
                    activity.Intent = next;
                    lock (Telefono.Actividades) Telefono.Actividades.Add(activity);
                    previous?.OnPause();
                    activity.OnCreate(null);
                    activity.OnStart();
                    activity.OnResume();
                    previous?.OnStop();
                    if (previous != null && previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                        previous.Finish();
                }
            }
            catch
            {
                lock (_pending) { _pending.Clear(); _launching = false; }
                throw;
            }
        }
    }

    public abstract class Service : ContextWrapper
    {
        static readonly ConcurrentDictionary<Type, Service> _running = new ConcurrentDictionary<Type, Service>();
        int _lastStartId;
        int? _foregroundId;
        StartCommandResult _lastResult;

        public abstract IBinder OnBind(Intent intent);
        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }

        [return: GeneratedEnum]
        public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.NotSticky;

        public void StartForeground(int id, Notification notification)
        {
            _foregroundId = id;
            Telefono.Notificaciones[id] = notification;
        }

        public void StopForeground(bool removeNotification)
        {
            if (removeNotification && _foregroundId.HasValue)
                Telefono.Notificaciones.TryRemove(_foregroundId.Value, out _);
            _foregroundId = null;
        }

        /// <summary>Stops the service only when startId is its latest start request.</summary>
        public bool StopSelfResult(int startId)
        {
            if (startId != _lastStartId) return false;
            if (_running.TryRemove(GetType(), out _)) OnDestroy();
            return true;
        }

        public static bool EstaCorriendo(Type type) => _running.ContainsKey(type);

        internal static ComponentName Start(Intent intent)
        {
            Start(intent.Component.Type, intent);
            return intent.Component;
        }

        static void Start(Type type, Intent intent)
        {
            var created = false;
            var service = _running.GetOrAdd(type, t => { created = true; return (Service)Activator.CreateInstance(t); });
            if (created) service.OnCreate();
            var startId = System.Threading.Interlocked.Increment(ref service._lastStartId);
            service._lastResult = service.OnStartCommand(intent, 0, startId);
        }

        /// <summary>
        /// The system kills the running services with no OnDestroy, as it does to free memory, their
        /// foreground notices going with them, and creates again each whose last start returned
        /// Sticky, starting it with a null intent.
        /// </summary>
        internal static void Matar()
        {
            foreach (var type in _running.Keys.ToList())
            {
                if (!_running.TryRemove(type, out var service)) continue;
                service.StopForeground(true);
                if (service._lastResult == StartCommandResult.Sticky || service._lastResult == StartCommandResult.StickyCompatibility)
                    Start(type, null);
            }
        }

        internal static void Detener()
        {
            foreach (var type in _running.Keys.ToList())
                if (_running.TryRemove(type, out var service)) service.OnDestroy();
        }
    }

    public class Dialog : Java.Lang.Object
    {
        public virtual void Show() { }
    }

    /// <summary>Answered from the phone's queue of answers, like the Forms alerts.</summary>
    public class AlertDialog : Dialog
    {
        readonly Builder _builder;

        AlertDialog(Builder builder) { _builder = builder; }

        /// <summary>
        /// Blocks and picks the button at once from the queued answers. Android's Show returns
        /// straight away and runs the click handler later, when the user taps.
        /// </summary>
        public override void Show()
        {
            var answer = Telefono.Responder(_builder.Title, _builder.Message, new[] { _builder.PositiveText, _builder.NegativeText });
            if (answer != null && answer == _builder.PositiveText)
                _builder.Positive?.Invoke(this, new DialogClickEventArgs(-1));
            else if (answer != null && answer == _builder.NegativeText)
                _builder.Negative?.Invoke(this, new DialogClickEventArgs(-2));
        }

        public class Builder : Java.Lang.Object
        {
            internal string Title, Message, PositiveText, NegativeText;
            internal EventHandler<DialogClickEventArgs> Positive, Negative;

            public Builder(Context context) { }

            public Builder SetTitle(string title) { Title = title; return this; }
            public Builder SetMessage(string message) { Message = message; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { PositiveText = text; Positive = handler; return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { NegativeText = text; Negative = handler; return this; }
            public AlertDialog Create() => new AlertDialog(this);
        }
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; private set; }
        public string ContentTitle { get; private set; }
        public string ContentText { get; private set; }
        public bool Ongoing { get; private set; }
        public int ProgressMax { get; private set; }
        public int Progress { get; private set; }
        public bool Indeterminate { get; private set; }

        public class Builder : Java.Lang.Object
        {
            readonly Notification _notification = new Notification();

            public Builder(Context context) { }

            /// <summary>The constructor with a channel exists from Android O on.</summary>
            public Builder(Context context, string channelId)
            {
                if (Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.O) throw new Java.Lang.NoSuchMethodError("android/app/Notification$Builder.<init>(Landroid/content/Context;Ljava/lang/String;)V");
                _notification.ChannelId = channelId;
            }

            public Builder SetContentTitle(string title) { _notification.ContentTitle = title; return this; }
            public Builder SetContentText(string text) { _notification.ContentText = text; return this; }
            public Builder SetOngoing(bool ongoing) { _notification.Ongoing = ongoing; return this; }
            public Builder SetProgress(int max, int progress, bool indeterminate)
            {
                _notification.ProgressMax = max; _notification.Progress = progress; _notification.Indeterminate = indeterminate;
                return this;
            }
            public Notification Build() => _notification;
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        /// <summary>The class exists from Android O on.</summary>
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            if (Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.O) throw new Java.Lang.NoClassDefFoundError("android/app/NotificationChannel");
            Id = id; Name = name; Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
    }

    /// <summary>Posts to the phone's notification tray, where a notice replaces the one with its id.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        static readonly ConcurrentDictionary<string, NotificationChannel> _channels = new ConcurrentDictionary<string, NotificationChannel>();

        /// <summary>
        /// A second channel with a known id is ignored in this stub. Android instead updates that
        /// channel's name and description.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) => _channels.TryAdd(channel.Id, channel);

        public void Notify(int id, Notification notification) => Telefono.Notificaciones[id] = notification;

        public void Cancel(int id) => Telefono.Notificaciones.TryRemove(id, out _);
    }
}
