// Stand-in for Android.Content (Mono.Android): contexts, intents and the content resolver over the
// phone's media store.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Database;
using Emulador;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";

        public virtual ContentResolver ContentResolver { get; } = new ContentResolver();

        /// <summary>
        /// Runs the activity's lifecycle as Android does, after the caller's current lifecycle
        /// step has returned.
        /// </summary>
        public virtual void StartActivity(Intent intent) => Activity.Launch(intent);

        public virtual ComponentName StartService(Intent service) => Service.Start(service);

        public virtual ComponentName StartForegroundService(Intent service) => Service.Start(service);

        /// <summary>
        /// Only the notification name gives a service here and any other name gives null, whereas
        /// Android returns the matching system service for each known name.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name) =>
            name == NotificationService ? new NotificationManager() : null;
    }

    /// <summary>
    /// This class has no base context and forwards nothing, unlike Android's ContextWrapper, which
    /// hands each call to the context it wraps.
    /// </summary>
    public class ContextWrapper : Context { }

    public class ComponentName : Java.Lang.Object
    {
        public Type Type { get; }

        public ComponentName(Type type) { Type = type; }
    }

    public class Intent : Java.Lang.Object
    {
        readonly Dictionary<string, string> _extras = new Dictionary<string, string>();

        public Intent() { }
        /// <summary>
        /// The package context is ignored and only the type is kept, whereas Android also takes the
        /// package name from that context.
        /// </summary>
        public Intent(Context packageContext, Type type) { Component = new ComponentName(type); }
        public Intent(Context packageContext, Java.Lang.Class cls) : this(packageContext, cls.Type) { }

        public ComponentName Component { get; }
        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public ClipData ClipData { get; set; }

        public Intent SetAction(string action) { Action = action; return this; }

        public Intent PutExtra(string name, string value) { _extras[name] = value; return this; }

        public string GetStringExtra(string name) => _extras.TryGetValue(name, out var value) ? value : null;
    }

    public class ClipData : Java.Lang.Object
    {
        readonly List<Item> _items;

        public ClipData(IEnumerable<Android.Net.Uri> uris) { _items = uris.Select(u => new Item(u)).ToList(); }

        public int ItemCount => _items.Count;

        public Item GetItemAt(int index) => _items[index];

        public class Item : Java.Lang.Object
        {
            public Item(Android.Net.Uri uri) { Uri = uri; }

            public Android.Net.Uri Uri { get; }
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }

        public int Which { get; }
    }

    /// <summary>
    /// Answers for the phone's media store: a media URI gives its "_data" path; a document URI
    /// has no "_data" column, and the images table answers a "_id=?" query. Any other URI throws.
    /// </summary>
    public class ContentResolver : Java.Lang.Object
    {
        const string Documents = "content://com.android.providers.media.documents/document/";

        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var text = uri.ToString();
            var images = new[] { Android.Provider.MediaStore.Images.Media.ExternalContentUri.ToString(), Android.Provider.MediaStore.Images.Media.InternalContentUri.ToString() };
            if (images.Contains(text) && selection == $"{Android.Provider.MediaStore.Images.ImageColumns.Id}=?")
                return PathCursor(text == images[0] && Telefono.Medios.TryGetValue(selectionArgs[0], out var found) ? found : null);
            if (text.StartsWith(images[0] + "/") && Telefono.Medios.TryGetValue(uri.LastPathSegment, out var path))
                return PathCursor(path);
            if (text.StartsWith(Documents) && Telefono.Medios.ContainsKey(uri.LastPathSegment.Split(':').Last()))
                return new MatrixCursor(new[] { "document_id", "_display_name" }, new[] { new[] { uri.LastPathSegment, "image" } });
            // Any URI not matched above throws here, where Android's resolver returns null for a
            // provider it cannot find.
            throw new Java.IO.FileNotFoundException($"No content provider: {text}");
        }

        static ICursor PathCursor(string path) =>
            new MatrixCursor(new[] { Android.Provider.MediaStore.MediaColumns.Data }, path == null ? new string[0][] : new[] { new[] { path } });
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400, SmallestScreenSize = 0x800 }

    [Flags]
    public enum ForegroundService { TypeNone = 0, TypeDataSync = 1 }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    public enum Permission { Granted = 0, Denied = -1 }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object { }
}

namespace Java.IO
{
    public class FileNotFoundException : System.IO.IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }
}
