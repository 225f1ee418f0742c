/*
 * Drives the app's Android MainActivity through the emulated phone in Telefono: it hands gallery
 * picker results to the activity and presses back, then checks the form's photos, the toasts, the
 * dialogs shown and where navigation ends. Actividad is read from the phone's current activity on
 * each use, so it follows whichever activity is in front.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Emulador;
using ValnoTro.Droid;
using ValnoTro.ViewModels;
using ValnoTro.Views;
using Xunit;

namespace ValnoTro.Tests
{
    public class AndroidTests : PruebaApp
    {
        static MainActivity Actividad => (MainActivity)Telefono.ActividadActual;

        [Fact]
        public void ElResultadoDeLaGaleriaAgregaLasFotosQueSePuedenResolver()
        {
            var formulario = AbrirFormulario();
            Tocar(formulario, "Agregar fotos desde la Galeria Contenedor");
            Dialogo("Seleccione un método");
            var uno = Imagen("uno.jpg");
            var dos = Imagen("dos.jpg");
            // Three picks: one image registered as a plain media Uri, one registered as a
            // document, and a media Uri that was never registered. Only the first two should
            // become photos, and the third should give a single "Unable to get path" toast.
            var elegidas = new ClipData(new[] { Telefono.RegistrarImagen(uno), Telefono.RegistrarImagen(dos, comoDocumento: true), Android.Net.Uri.Parse("content://media/external/images/media/999") });

            Telefono.EntregarResultado(Actividad, MainActivity.OPENGALLERYCODE, Result.Ok, new Intent { ClipData = elegidas });

            Assert.Equal(new[] { uno, dos }, formulario.Photos.Select(f => f.NombreImagen));
            // Every added photo must carry PreguntaDescripcion " Contenedor", leading space
            // included, and the group galeria.
            Assert.All(formulario.Photos, f => Assert.Equal((" Contenedor", "galeria"), (f.PreguntaDescripcion, f.NombreGrupo)));
            Assert.Equal(new[] { "Unable to get path" }, Telefono.Toasts);
        }

        [Fact]
        public void UnaSeleccionCanceladaNoEnviaNada()
        {
            var formulario = AbrirFormulario();
            Tocar(formulario, "Agregar fotos desde la Galeria Contenedor");
            Dialogo("Seleccione un método");
            var enviados = new List<List<string>>();
            // Subscribed before the result is delivered, so any list of paths sent for a cancelled
            // pick would be caught.
            Xamarin.Forms.MessagingCenter.Subscribe<App, List<string>>(this, "ImagesSelectedAndroid", (s, rutas) => enviados.Add(rutas));

            Telefono.EntregarResultado(Actividad, MainActivity.OPENGALLERYCODE, Result.Canceled, new Intent { Data = Telefono.RegistrarImagen(Imagen("uno.jpg")) });

            Assert.Empty(enviados);
            Assert.Empty(formulario.Photos);
            Assert.Empty(Telefono.Toasts);
        }

        [Fact]
        public void AtrasEnElFormularioConfirmadoSaleDeLaInspeccion()
        {
            AbrirFormulario();
            // The queued text answers the next confirmation dialog; with it the back press leaves
            // the form for MainPage, and only one page stays on the navigation stack.
            Telefono.Respuestas.Enqueue("SI, DESEO SALIR");
            Actividad.OnBackPressed();

            Esperar(() => Pantalla is MainPage);
            Assert.StartsWith("Esta a punto de salir de la inspección", Dialogo("Confirmación").Mensaje);
            Assert.Single(Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack);
        }

        [Fact]
        public void AtrasEnElFormularioConNoSeQuedaEnElFormulario()
        {
            AbrirFormulario();
            Telefono.Respuestas.Enqueue("NO");
            Actividad.OnBackPressed();

            Assert.Equal("NO", Dialogo("Confirmación").Respuesta);
            Assert.IsType<FormularioPage>(Pantalla);
        }

        [Fact]
        public void AtrasEnOtraPaginaVuelveSinPreguntar()
        {
            var inicio = IniciarSesion();
            inicio.MisInspeccionesCommand.Execute(null);
            PaginaConVM<MisInspeccionesPageViewModel>();
            // Away from the form, back returns to MainPage without a Confirmación dialog, and the
            // phone still holds one activity.
            Actividad.OnBackPressed();

            Esperar(() => Pantalla is MainPage);
            Assert.False(SeMostro("Confirmación"));
            Assert.Single(Telefono.Actividades);
        }
    }
}
