// Stand-in for Microsoft.AppCenter, .Crashes and .Analytics: once started, the errors the app tracks are
// kept with their properties instead of being sent.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string AppSecret { get; private set; }
        public static bool Configured => AppSecret != null;

        public static void Start(string appSecret, params Type[] services) => AppSecret = appSecret;
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorAttachmentLog { }

    public class ErrorReport
    {
        public Exception Exception { get; set; }
        public IDictionary<string, string> Properties { get; set; }
    }

    public static class Crashes
    {
        public static ConcurrentQueue<ErrorReport> TrackedErrors { get; } = new ConcurrentQueue<ErrorReport>();

        /// <summary>Ignored until App Center is started, as the SDK does.</summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            if (AppCenter.Configured)
                TrackedErrors.Enqueue(new ErrorReport { Exception = exception, Properties = properties });
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics { }
}
