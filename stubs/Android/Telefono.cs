// Stand-in for the phone itself: what the user answers and hands over (dialog answers, camera and gallery
// files, permissions), what the phone shows (dialogs, toasts, notifications) and the activities it runs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Android.App;

namespace Emulador
{
    public class Dialogo
    {
        public string Titulo { get; set; }
        public string Mensaje { get; set; }
        public List<string> Botones { get; set; }
        public string Respuesta { get; set; }
    }

    public static class Telefono
    {
        /// <summary>
        /// Answers for the dialogs that offer a choice, taken in order; with none queued the
        /// dialog is cancelled. An answer that is not one of the dialog's buttons also cancels it.
        /// </summary>
        public static ConcurrentQueue<string> Respuestas { get; } = new ConcurrentQueue<string>();
        public static List<Dialogo> Dialogos { get; } = new List<Dialogo>();
        public static List<string> Toasts { get; } = new List<string>();
        public static ConcurrentDictionary<int, Notification> Notificaciones { get; } = new ConcurrentDictionary<int, Notification>();

        /// <summary>Files the camera hands back, one per photo taken; none queued: the user cancels.</summary>
        public static ConcurrentQueue<string> Camara { get; } = new ConcurrentQueue<string>();
        /// <summary>Files picked in the gallery, one list per pick; none queued: the user cancels.</summary>
        public static ConcurrentQueue<List<string>> Galeria { get; } = new ConcurrentQueue<List<string>>();
        /// <summary>Permission names (e.g. "Camera") the user denies; every other one is granted.</summary>
        public static HashSet<string> PermisosDenegados { get; } = new HashSet<string>();
        public static ConcurrentDictionary<string, string> AlmacenSeguro { get; } = new ConcurrentDictionary<string, string>();
        /// <summary>The media store: content id → file path.</summary>
        public static ConcurrentDictionary<string, string> Medios { get; } = new ConcurrentDictionary<string, string>();
        public static Android.OS.BuildVersionCodes VersionAndroid { get; set; } = Android.OS.BuildVersionCodes.Tiramisu;

        public static List<Activity> Actividades { get; } = new List<Activity>();
        public static Activity ActividadActual { get { lock (Actividades) return Actividades.LastOrDefault(); } }

        public static string Responder(string titulo, string mensaje, IEnumerable<string> botones)
        {
            var dialogo = new Dialogo { Titulo = titulo, Mensaje = mensaje, Botones = botones.ToList() };
            var opciones = dialogo.Botones.Where(b => !string.IsNullOrEmpty(b)).ToList();
            if (opciones.Count > 1 && Respuestas.TryDequeue(out var respuesta) && opciones.Contains(respuesta))
                dialogo.Respuesta = respuesta;
            lock (Dialogos) Dialogos.Add(dialogo);
            return dialogo.Respuesta;
        }

        /// <summary>
        /// Registers an image file in the media store and returns its content URI; as a document,
        /// the URI names it by document id as the documents provider does.
        /// </summary>
        public static Android.Net.Uri RegistrarImagen(string ruta, bool comoDocumento = false)
        {
            var id = (Medios.Count + 1).ToString();
            Medios[id] = ruta;
            return Android.Net.Uri.Parse(comoDocumento
                ? $"content://com.android.providers.media.documents/document/image%3A{id}"
                : $"{Android.Provider.MediaStore.Images.Media.ExternalContentUri}/{id}");
        }

        /// <summary>What an activity started for a result hands back, delivered as Android does.</summary>
        public static void EntregarResultado(Activity actividad, int codigo, Result resultado, Android.Content.Intent datos) =>
            actividad.DeliverResult(codigo, resultado, datos);

        /// <summary>The system kills the app's services to free memory and restarts the sticky ones.</summary>
        public static void MatarServicios() => Service.Matar();

        /// <summary>
        /// The phone as it is switched on: no activity, dialog, notification, answer, file or
        /// stored value of an earlier run, every permission granted.
        /// </summary>
        public static void Reiniciar()
        {
            lock (Actividades) Actividades.Clear();
            Respuestas.Clear(); Camara.Clear(); Galeria.Clear();
            lock (Dialogos) Dialogos.Clear();
            lock (Toasts) Toasts.Clear();
            Notificaciones.Clear(); PermisosDenegados.Clear(); AlmacenSeguro.Clear(); Medios.Clear();
            VersionAndroid = Android.OS.BuildVersionCodes.Tiramisu;
            Service.Detener();
            typeof(Xamarin.Forms.MessagingCenter).GetMethod("ClearSubscribers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
        }
    }
}
