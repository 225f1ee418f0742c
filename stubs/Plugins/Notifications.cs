// Stand-in for Plugin.LocalNotification (8.x API): a request is posted to the phone's notification tray,
// replacing the notice that has its id.
using System.Threading.Tasks;
using Plugin.LocalNotification.AndroidOption;

namespace Plugin.LocalNotification
{
    public enum NotificationCategoryType { None, Status, Event, Error, Alarm, Message, Progress, Reminder, Service }
    public enum NotificationPriority { Default, Min, Low, High, Max }

    public class NotificationRequest
    {
        public int NotificationId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public NotificationCategoryType CategoryType { get; set; }
        public AndroidOptions Android { get; set; } = new AndroidOptions();
    }

    public interface INotificationService
    {
        Task<bool> Show(NotificationRequest notificationRequest);
    }

    public static class NotificationCenter
    {
        public const string DefaultChannelId = "Plugin.LocalNotification.GENERAL";

        public static INotificationService Current { get; set; } = new AndroidNotificationService();

        class AndroidNotificationService : INotificationService
        {
            public Task<bool> Show(NotificationRequest request)
            {
                // Like NotificationCompat, it gives the channel only where Android has channels.
                var builder = (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O
                        ? new Android.App.Notification.Builder(Android.App.Application.Context, DefaultChannelId)
                        : new Android.App.Notification.Builder(Android.App.Application.Context))
                    .SetContentTitle(request.Title)
                    .SetContentText(request.Description);
                if (request.Android.ProgressBarMax.HasValue || request.Android.IsProgressBarIndeterminate == true)
                    builder.SetProgress(request.Android.ProgressBarMax ?? 0, request.Android.ProgressBarProgress ?? 0, request.Android.IsProgressBarIndeterminate == true);
                // Only the title, text and progress bar reach the notice. AutoCancel, visibility,
                // priority and category are ignored here, though the plugin applies them.
                new Android.App.NotificationManager().Notify(request.NotificationId, builder.Build());
                return Task.FromResult(true);
            }
        }
    }
}

namespace Plugin.LocalNotification.AndroidOption
{
    public enum AndroidVisibilityType { Private, Public, Secret }

    public class AndroidOptions
    {
        public bool? IsProgressBarIndeterminate { get; set; }
        public int? ProgressBarMax { get; set; }
        public int? ProgressBarProgress { get; set; }
        public bool AutoCancel { get; set; } = true;
        public AndroidVisibilityType VisibilityType { get; set; } = AndroidVisibilityType.Private;
        public NotificationPriority Priority { get; set; } = NotificationPriority.Default;
    }
}
