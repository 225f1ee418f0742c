// Stand-in for Xamarin.Essentials' phone-side members: secure storage, version tracking, permissions
// (granted unless the user denies them) and the file picker (files the user picks in the gallery).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Emulador;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Android.App.Application AppContext { get; private set; }

        public static void Init(Android.App.Application application) => AppContext = application;

        /// <summary>
        /// Does nothing in this stub. In Xamarin.Essentials the activity forwards Android's answer
        /// here so that a pending permission request can finish.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }

    public static class SecureStorage
    {
        public static Task<string> GetAsync(string key) => Task.FromResult(Telefono.AlmacenSeguro.TryGetValue(key, out var value) ? value : null);

        public static Task SetAsync(string key, string value)
        {
            Telefono.AlmacenSeguro[key] = value ?? throw new ArgumentNullException(nameof(value));
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => Telefono.AlmacenSeguro.TryRemove(key, out _);

        public static void RemoveAll() => Telefono.AlmacenSeguro.Clear();
    }

    /// <summary>The installed version is the one the app's assembly carries.</summary>
    public static class VersionTracking
    {
        /// <summary>
        /// Xamarin.Essentials reads the version name and code from the installed package. This stub
        /// takes both from the assembly version instead.
        /// </summary>
        static AssemblyName App => (Platform.AppContext?.GetType() ?? typeof(VersionTracking)).Assembly.GetName();

        public static string CurrentVersion => $"{App.Version.Major}.{App.Version.Minor}.{App.Version.Build}";

        public static string CurrentBuild => App.Version.Revision.ToString();
    }

    public static class AppInfo
    {
        /// <summary>
        /// Opens nothing in this stub, whereas Xamarin.Essentials opens the app's system settings
        /// page.
        /// </summary>
        public static void ShowSettingsUI() { }
    }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            internal PermissionStatus Status => Telefono.PermisosDenegados.Contains(GetType().Name) ? PermissionStatus.Denied : PermissionStatus.Granted;
        }

        public class Camera : BasePermission { }
        public class Media : BasePermission { }
        public class Photos : BasePermission { }
        public class StorageRead : BasePermission { }
        public class StorageWrite : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            Task.FromResult(new TPermission().Status);

        /// <summary>
        /// No prompt is shown: like CheckStatusAsync, this only reports the stored status, where
        /// Xamarin.Essentials asks the user.
        /// </summary>
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            Task.FromResult(new TPermission().Status);
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string _platform;

        DevicePlatform(string platform) { _platform = platform; }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => _platform == other._platform;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => _platform?.GetHashCode() ?? 0;
        public override string ToString() => _platform;
    }

    public class FilePickerFileType
    {
        readonly IDictionary<DevicePlatform, IEnumerable<string>> _fileTypes;

        public FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes) { _fileTypes = fileTypes; }

        public static FilePickerFileType Images { get; } = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>> { { DevicePlatform.Android, new[] { "image/png", "image/jpeg" } } });

        public IEnumerable<string> Value => _fileTypes.TryGetValue(DevicePlatform.Android, out var types) ? types : Enumerable.Empty<string>();
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }
        public FilePickerFileType FileTypes { get; set; }
    }

    public class FileBase
    {
        public FileBase(string fullPath) { FullPath = fullPath; }

        public string FullPath { get; }
        public string FileName => Path.GetFileName(FullPath);

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath) { }
    }

    public static class FilePicker
    {
        /// <summary>The files the user picks in the gallery; null when the pick is cancelled.</summary>
        public static Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null) =>
            Task.FromResult(Telefono.Galeria.TryDequeue(out var files) ? files.Select(f => new FileResult(f)) : null);
    }
}
