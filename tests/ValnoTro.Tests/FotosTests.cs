/*
 * Tests for adding photos through the gallery question of the default form. The answer queued in
 * `Telefono.Respuestas` picks camera or gallery in the action sheet. The camera image or gallery
 * list comes from `Telefono.Camara` or `Telefono.Galeria`. Failures (denied permission, an
 * oversized file, an unreadable path) must show a dialog and add nothing, or add only the readable
 * files. The last test takes the photos to the photos page, deletes one there, and checks that the
 * form gets the shortened list back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Emulador;
using Rg.Plugins.Popup.Services;
using ValnoTro.ViewModels;
using ValnoTro.Views;
using Xunit;

namespace ValnoTro.Tests
{
    public class FotosTests : PruebaApp
    {
        /// <summary>
        /// Each photo stores the part of this text after "Agregar fotos desde la Galeria" as its
        /// description, with the leading space kept.
        /// </summary>
        const string PreguntaFotos = "Agregar fotos desde la Galeria Contenedor";

        [Fact]
        public void UnaFotoDeLaCamaraSeAgregaALaPregunta()
        {
            var formulario = AbrirFormulario();
            // A 1200×900 image is queued as the camera result.
            Telefono.Camara.Enqueue(Imagen("camara.jpg", 1200, 900));
            Telefono.Respuestas.Enqueue("Cámara");
            Tocar(formulario, PreguntaFotos);

            Esperar(() => formulario.Photos.Count == 1);
            var foto = formulario.Photos.Single();
            Assert.Equal("galeria", foto.NombreGrupo);
            Assert.Equal(" Contenedor", foto.PreguntaDescripcion);
            Assert.Equal(formulario.ReferencialRemoto, foto.ReferencialRemoto);
            // The photo is stamped with the form's remote reference and with group order 4,
            // matching FOTOS as the fourth group.
            Assert.Equal((4, 1), (foto.OrdenGrupo, foto.OrdenPregunta));
            Assert.True(File.Exists(foto.NombreImagen));
            using (var tomada = SkiaSharp.SKBitmap.Decode(foto.NombreImagen))
                Assert.Equal((600, 450), (tomada.Width, tomada.Height));
            // The method chooser shows a cancel button, no destruction button, then the two
            // sources.
            Assert.Equal(new[] { "Cancelar", null, "Cámara", "Galeria" }, Dialogo("Seleccione un método").Botones);
        }

        [Fact]
        public void DosFotosDeLaGaleriaSeAgreganALaPregunta()
        {
            var formulario = AbrirFormulario();
            var elegidas = new List<string> { Imagen("uno.jpg"), Imagen("dos.jpg") };
            Telefono.Galeria.Enqueue(elegidas);
            Telefono.Respuestas.Enqueue("Galeria");
            Tocar(formulario, PreguntaFotos);

            Esperar(() => formulario.Photos.Count == 2);
            // Both lists are sorted first, because the order in which the photos are added is not
            // checked.
            Assert.Equal(elegidas.OrderBy(r => r), formulario.Photos.Select(f => f.NombreImagen).OrderBy(r => r));
            Assert.All(formulario.Photos, f => Assert.Equal(" Contenedor", f.PreguntaDescripcion));
        }

        [Fact]
        public void UnPermisoDenegadoAvisaYNoAgregaFotos()
        {
            var formulario = AbrirFormulario();
            // With the camera permission denied, no choice is queued and the error dialog appears
            // straight away.
            Telefono.PermisosDenegados.Add("Camera");
            Telefono.Camara.Enqueue(Imagen("camara.jpg"));
            Tocar(formulario, PreguntaFotos);

            Assert.Equal("No se han dado permisos. No se pueden tomar fotos.", Dialogo("Error").Mensaje);
            Assert.Empty(formulario.Photos);
        }

        [Fact]
        public void UnaImagenDeMasDeSeisMegasSeRechaza()
        {
            var formulario = AbrirFormulario();
            var grande = Path.Combine(Carpeta, "grande.jpg");
            // A file of 7 × 1048576 zero bytes is over the 6 MB limit.
            File.WriteAllBytes(grande, new byte[7 * 1048576]);
            Telefono.Galeria.Enqueue(new List<string> { grande });
            Telefono.Respuestas.Enqueue("Galeria");
            Tocar(formulario, PreguntaFotos);

            Assert.Contains("El peso de la imagen debe ser menor a 6mb", Dialogo("Imagen").Mensaje);
            Assert.Empty(formulario.Photos);
        }

        [Fact]
        public void UnaImagenQueNoSePuedeLeerAvisaElError()
        {
            var formulario = AbrirFormulario();
            // The second path is never written. The first file is still added, and the error names
            // the missing file.
            Telefono.Galeria.Enqueue(new List<string> { Imagen("uno.jpg"), Path.Combine(Carpeta, "borrada.jpg") });
            Telefono.Respuestas.Enqueue("Galeria");
            Tocar(formulario, PreguntaFotos);

            Assert.Contains("borrada.jpg", Dialogo("Error - Abrir Galeria").Mensaje);
            Assert.Single(formulario.Photos);
        }

        [Fact]
        public void LaPaginaDeFotosBorraUnaYElFormularioRecibeLaLista()
        {
            var formulario = AbrirFormulario();
            Telefono.Galeria.Enqueue(new List<string> { Imagen("uno.jpg"), Imagen("dos.jpg") });
            Telefono.Respuestas.Enqueue("Galeria");
            Tocar(formulario, PreguntaFotos);
            Esperar(() => formulario.Photos.Count == 2);

            // The photos page works on its own list; the form's `Photos` only changes after going
            // back.
            formulario.GoToPhotosPageCommand.Execute(null);
            var fotos = PaginaConVM<FotosInspeccionPageViewModel>();
            Assert.IsType<FotosInspeccionPage>(Pantalla);
            Assert.Equal(2, fotos.Fotos.Count);
            var borrada = fotos.Fotos[0];
            fotos.EliminarFotoInspeccionCommand.Execute(borrada);
            Assert.Single(fotos.Fotos);
            fotos.BackInspeccionCommand.Execute(null);

            Esperar(() => Pantalla is FormularioPage);
            Esperar(() => formulario.Photos.Count == 1);
            Assert.DoesNotContain(formulario.Photos, f => f.NombreImagen == borrada.NombreImagen);
        }
    }
}
