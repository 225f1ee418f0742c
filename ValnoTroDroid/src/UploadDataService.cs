/*
 * Runs inspection and photo uploads in an Android foreground service so they continue outside the
 * activity. Shared code calls the IUploadDataService methods on the dependency-service instance.
 * Each one writes its entity as JSON into an intent with an action and starts the service through
 * MainActivity.ActivityCurrent, which must already be set. The system delivers that intent to
 * OnStartCommand on the service instance it runs, which shows the ongoing notification,
 * deserializes the entity and runs HttpTransferHelper on a thread-pool task. A STOP_SERVICE intent
 * removes the notification and ends the service.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Java.Lang;
using Newtonsoft.Json;
using ValnoTro.Data.Entities;
using ValnoTro.Droid;
using ValnoTro.Service;
using Xamarin.Forms;

[assembly: Dependency(typeof(ValnoTro.Droid.UploadDataService))]
namespace ValnoTro.Droid
{
    [Service(ForegroundServiceType = ForegroundService.TypeDataSync)]
    public class UploadDataService : Android.App.Service, IUploadDataService
    {
        /// <summary>
        /// A fixed id makes every upload reuse one notification. StartForeground does not accept
        /// zero.
        /// </summary>
        public const int SERVICE_RUNNING_NOTIFICATION_ID = 10000;
        public const string START_ENVIO_INSPECCION_SERVICE = "START_ENVIO_INSPECCION_SERVICE";
        public const string START_ENVIO_FOTO_INDIVIDUAL_SERVICE = "START_ENVIO_FOTO_INDIVIDUAL_SERVICE";
        public const string STOP_SERVICE = "STOP_SERVICE";

        /// <summary>
        /// This is a start-only service, so binding returns no interface.
        /// </summary>
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        [return: GeneratedEnum]
        public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
        {
            // A sticky restart after the system killed the service delivers a null intent: the
            // upload it ran is gone with it, so the service stops.
            if (intent == null)
            {
                StopSelfResult(startId);
            }
            else if (intent.Action.Equals(START_ENVIO_INSPECCION_SERVICE))
            {
                // Going to the foreground comes first, because a service started with
                // StartForegroundService must call StartForeground soon after it starts.
                RegisterNotificationService();

                var InspeccionSerialized = intent.GetStringExtra("Inspeccion");
                var Inspeccion = JsonConvert.DeserializeObject<Inspeccion>(InspeccionSerialized);
                // The upload runs off the main thread so OnStartCommand returns at once. A failure
                // is caught inside the task and neither stops the service nor reaches the caller.
                Task.Run(async () => 
                {
                    try
                    {
                        HttpTransferHelper Transfer = new HttpTransferHelper();
                        await Transfer.SincronizarInspecciones(Inspeccion);


                    }
                    catch (System.Exception e)
                    {
                        Debugger.Break();
                    }
                });

            }
            else if (intent.Action.Equals(START_ENVIO_FOTO_INDIVIDUAL_SERVICE))
            {
                var fotoSerialized = intent.GetStringExtra("FotoAEnviar");
                var FotoAEnviar = JsonConvert.DeserializeObject<Foto>(fotoSerialized);
                RegisterNotificationService();
                Task.Run(async () =>
                {
                    try
                    {
                        HttpTransferHelper Transfer = new HttpTransferHelper();
                        await Transfer.SincronizarFotoIndividual(FotoAEnviar);


                    }
                    catch (System.Exception e)
                    {
                        Debugger.Break();
                    }
                });
            }
            else if (intent.Action.Equals(STOP_SERVICE))
            {
                // Removes the notification as the service leaves the foreground.
                StopForeground(true);
                StopSelfResult(startId);
            }           
            // Sticky asks the system to restart the service after killing it, which leads to the
            // null-intent case handled above.
            return StartCommandResult.Sticky;
        }

        void IUploadDataService.SincronizarInspeccion(Inspeccion Inspeccion)
        {
            var startServiceIntent = new Intent(MainActivity.ActivityCurrent, typeof(UploadDataService));
            // Ignoring reference loops lets an Inspeccion whose objects refer back to each other
            // serialize without throwing.
            startServiceIntent.PutExtra("Inspeccion", JsonConvert.SerializeObject(Inspeccion, Formatting.Indented, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }));
            startServiceIntent.SetAction(START_ENVIO_INSPECCION_SERVICE);
            // From Android O on, a background app must use StartForegroundService, which obliges
            // the service to call StartForeground. Older versions use a plain start.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                MainActivity.ActivityCurrent.StartForegroundService(startServiceIntent);
            }
            else
            {
                MainActivity.ActivityCurrent.StartService(startServiceIntent);
            }
        }

        void IUploadDataService.SincronizarFotoIndividual(Foto FotoAEnviar)
        {
            var startServiceIntent = new Intent(MainActivity.ActivityCurrent, typeof(UploadDataService));
            startServiceIntent.PutExtra("FotoAEnviar", JsonConvert.SerializeObject(FotoAEnviar));
            startServiceIntent.SetAction(START_ENVIO_FOTO_INDIVIDUAL_SERVICE);
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                MainActivity.ActivityCurrent.StartForegroundService(startServiceIntent);
            }
            else
            {
                MainActivity.ActivityCurrent.StartService(startServiceIntent);
            }
        }

        void IUploadDataService.Stop()
        {
            // this.Class names the same Java service class, so the STOP_SERVICE action reaches the
            // running instance's OnStartCommand.
            var startServiceIntent = new Intent(MainActivity.ActivityCurrent, this.Class);
            startServiceIntent.SetAction(STOP_SERVICE);
            MainActivity.ActivityCurrent.StartService(startServiceIntent);
        }

        /// <summary>
        /// Creates the notification channel and promotes the service to the foreground with an
        /// ongoing, indeterminate progress notification. Creating a channel with an existing id
        /// again does not add a duplicate.
        /// </summary>
        void RegisterNotificationService()
        {
            var name = "EVDARIA Inspectores";
            Notification.Builder builder;
            // Channels exist from Android O on, and below it the builder takes no channel.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                var channel = new NotificationChannel("EVDARIA", name, NotificationImportance.Max);
                NotificationManager manager = (NotificationManager)MainActivity.ActivityCurrent.GetSystemService(Context.NotificationService);
                manager.CreateNotificationChannel(channel);
                builder = new Notification.Builder(this, "EVDARIA");
            }
            else
            {
                builder = new Notification.Builder(this);
            }

            // With indeterminate set, the 100 and 50 progress values are not shown. SetOngoing
            // keeps the user from swiping the notification away.
            var notification = builder
                    .SetContentTitle("Enviando Inspeccion..")
                    .SetOngoing(true)
                    .SetProgress(100, 50, true)
                    .Build();

            StartForeground(SERVICE_RUNNING_NOTIFICATION_ID, notification);
        }
    }
}
