using System.IO;
using System.Linq;
using Android.App;
using Emulador;
using Newtonsoft.Json.Linq;
using ValnoTro.Data.Entities;
using ValnoTro.Data.Services;
using ValnoTro.Droid;
using ValnoTro.ViewModels;
using ValnoTro.Views;
using Xamarin.Forms;
using Xunit;

namespace ValnoTro.Tests
{
    public class EnvioTests : PruebaApp
    {
        static Inspeccion Guardada() =>
            Esperar(() => new DBDataAccess<Inspeccion>().GetInspeccionSinSincronizar().Result.Concat(new DBDataAccess<Inspeccion>().GetAll().Result).FirstOrDefault());

        static Inspeccion Recargada(long id) => new DBDataAccess<Inspeccion>().GetInspeccion(new Inspeccion { Id = id }).Result;

        [Fact]
        public void GuardarOfflineGuardaRespuestasYFotosSinSubirNada()
        {
            var formulario = AbrirFormulario();
            LlenarDatosGenerales(formulario);
            AgregarFotosDeGaleria(formulario, "uno.jpg");
            Enviar(formulario, "GUARDAR OFFLINE");

            Assert.Equal("Inspeccion, ha sido guardada en la memoria del telefono. ", Dialogo("CHECKPOINT LLENO", alerta: true).Mensaje);
            Esperar(() => Pantalla is MainPage);
            var inspeccion = Recargada(Guardada().Id);
            Assert.Equal(("OFFLINE", 0L, "-", "#ffff61", false), (inspeccion.Estado, inspeccion.IdEtapa, inspeccion.Etapa, inspeccion.ColorState, inspeccion.InspeccionSincronizada));
            Assert.Equal(("CSQU3054383", "OI-2026-0502", 1), (inspeccion.DescripcionInspeccion, inspeccion.OI, inspeccion.NumeroTotalFotos));
            Assert.Equal(formulario.RawPreguntas.Count, inspeccion.PreguntaRespuestas.Count);
            Assert.Equal("22XU", inspeccion.PreguntaRespuestas.Single(r => r.IdPregunta == 90601).Respuesta);
            Assert.Single(inspeccion.FotosInspeccion);
            Assert.Empty(Almacen.Inspecciones);
        }

        [Fact]
        public void PreliminarSinDatosGeneralesAvisaYNoGuarda()
        {
            var formulario = AbrirFormulario();
            Enviar(formulario, "ENVIAR - PRELIMINAR");

            Assert.Equal("Complete todos los campos de DATOS GENERALES, para proceder al guardado PRELIMINAR.", Dialogo("Error - CHECKPOINT LLENO").Mensaje);
            Assert.Empty(new DBDataAccess<Inspeccion>().GetAll().Result);
            Assert.IsType<FormularioPage>(Pantalla);
            Assert.Equal("Red", formulario.RawPreguntas.Single(p => p.Pregunta == "Nro. Contenedor").BorderColorState);
        }

        [Fact]
        public void PreliminarSinFotosSubeElFormularioYAvisaAlTerminar()
        {
            var formulario = AbrirFormulario();
            LlenarDatosGenerales(formulario);
            Enviar(formulario, "ENVIAR - PRELIMINAR");

            var id = Guardada().Id;
            Esperar(() => Recargada(id).Estado == "ENVIADA");
            var inspeccion = Recargada(id);
            Assert.Equal((3L, "PRELIMINAR", "#bcf5bc", true), (inspeccion.IdEtapa, inspeccion.Etapa, inspeccion.ColorState, inspeccion.InspeccionSincronizada));
            var enviada = JObject.Parse(Almacen.Inspecciones[inspeccion.ReferencialRemoto]);
            Assert.Equal(24, (long)enviada["FormularioID"]);
            Assert.Equal(502, (long)enviada["OrdenID"]);
            Assert.Equal("CSQU3054383", (string)enviada["preguntas"].Single(p => (long)p["preguntaID"] == 8585)["respuestas"][0]);
            var aviso = Esperar(() => Telefono.Notificaciones.TryGetValue(102, out var n) ? n : null);
            Assert.Equal("Inspección Sincronizada - Version: PRELIMINAR - Vigía Campo", aviso.ContentTitle);
            Assert.Equal("La inspección de CHECKPOINT LLENO (CSQU3054383), ha terminado de sincronizarse", aviso.ContentText);
            Esperar(() => !Android.App.Service.EstaCorriendo(typeof(UploadDataService)));
            Assert.False(Telefono.Notificaciones.ContainsKey(UploadDataService.SERVICE_RUNNING_NOTIFICATION_ID));
        }

        [Fact]
        public void FinalConUnPesoFueraDeRangoMuestraElMensajeDelServidorYNoGuarda()
        {
            var formulario = AbrirFormulario();
            LlenarDatosGenerales(formulario);
            Pesar(formulario, "25.00");
            Enviar(formulario, "ENVIAR - FINAL");

            Assert.Contains("El peso 25.00 no esta dentro del rango permitido (18.2 - 20.8)", Dialogo("Error inesperado").Mensaje);
            Assert.Empty(new DBDataAccess<Inspeccion>().GetAll().Result);
            Assert.Empty(Almacen.Inspecciones);
            Assert.False(formulario.IsBusy);
        }

        [Fact]
        public void FinalConFotosSubeCadaFotoComprimidaYAvisaElProgreso()
        {
            var formulario = AbrirFormulario();
            LlenarDatosGenerales(formulario);
            Pesar(formulario, "19.00");
            AgregarFotosDeGaleria(formulario, "uno.jpg", "dos.jpg");
            Enviar(formulario, "ENVIAR - FINAL");

            var id = Guardada().Id;
            Esperar(() => Recargada(id).NumFotosEnviadas == 2);
            var inspeccion = Recargada(id);
            Assert.Equal((4L, "FINAL", "ENVIADA"), (inspeccion.IdEtapa, inspeccion.Etapa, inspeccion.Estado));
            Esperar(() => inspeccion.FotosInspeccion.All(f => new DBDataAccess<Foto>().GetFoto(f).FotoSincronizada));
            Assert.Equal(2, Almacen.Imagenes.Count);
            foreach (var foto in inspeccion.FotosInspeccion)
            {
                var bytes = Almacen.Imagenes[foto.NombreImagen];
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, bytes.Take(2));
                using (var imagen = SkiaSharp.SKBitmap.Decode(bytes))
                    Assert.Equal((688, 516), (imagen.Width, imagen.Height));
                Assert.Equal("galeria", Almacen.TiposImagen[foto.NombreImagen]);
            }
            var final = Esperar(() => Telefono.Notificaciones.TryGetValue(102, out var n) ? n : null);
            Assert.Equal("Inspección Sincronizada - Version: FINAL - Vigía Campo", final.ContentTitle);
            Assert.Equal("Enviando foto(s): 1/2", Telefono.Notificaciones[100].ContentText);
            Assert.Equal((2, 1), (Telefono.Notificaciones[100].ProgressMax, Telefono.Notificaciones[100].Progress));
        }

        [Fact]
        public void UnEnvioFallidoDejaElAvisoDeErrorAunqueElServicioTermine()
        {
            var formulario = AbrirFormulario();
            LlenarDatosGenerales(formulario);
            Almacen.Tokens.Clear();
            Enviar(formulario, "ENVIAR - PRELIMINAR");

            Guardada();
            Esperar(() => Telefono.Notificaciones.TryGetValue(100, out var n) && n.ContentTitle == "Vigía Campo");
            Esperar(() => !Android.App.Service.EstaCorriendo(typeof(UploadDataService)));
            Assert.Equal("Ocurrio un error al enviar la inspeccion. Verifique que cuenta con conexion a internet.", Telefono.Notificaciones[100].ContentText);
            Assert.False(Recargada(Guardada().Id).InspeccionSincronizada);
        }

        [Fact]
        public void UnaOrdenQueYaNoEstaEnElServidorDejaElAvisoDeError()
        {
            var formulario = AbrirFormulario();
            LlenarDatosGenerales(formulario);
            Almacen.Datos.Ordenes.RemoveAll(o => o.OrdenId == 502);
            Enviar(formulario, "ENVIAR - PRELIMINAR");

            var id = Guardada().Id;
            Esperar(() => Telefono.Notificaciones.TryGetValue(100, out var n) && n.ContentTitle == "Vigía Campo");
            Assert.Equal("Ocurrio un error al enviar la inspeccion. Verifique que cuenta con conexion a internet.", Telefono.Notificaciones[100].ContentText);
            Esperar(() => !Android.App.Service.EstaCorriendo(typeof(UploadDataService)));
            Assert.False(Recargada(id).InspeccionSincronizada);
            Assert.Empty(Almacen.Inspecciones);
        }

        [Fact]
        public void AlTerminarDeSubirLasFotosSusArchivosQuedanLibres()
        {
            var formulario = AbrirFormulario();
            LlenarDatosGenerales(formulario);
            AgregarFotosDeGaleria(formulario, "uno.jpg", "dos.jpg");
            Enviar(formulario, "ENVIAR - PRELIMINAR");

            var id = Guardada().Id;
            Esperar(() => Recargada(id).NumFotosEnviadas == 2);
            Esperar(() => !Android.App.Service.EstaCorriendo(typeof(UploadDataService)));
            Assert.All(Recargada(id).FotosInspeccion, f => Assert.True(ArchivoLibre(f.NombreImagen)));
        }

        [Fact]
        public void CadaFotoLlegaConSuIdAntesDeLaExtensionSeaCualSea()
        {
            var formulario = AbrirFormulario();
            LlenarDatosGenerales(formulario);
            AgregarFotosDeGaleria(formulario, "UNO.JPG", "dos.jfif");
            Enviar(formulario, "ENVIAR - PRELIMINAR");

            var id = Guardada().Id;
            Esperar(() => Almacen.NombresImagen.Count == 2);
            foreach (var foto in Recargada(id).FotosInspeccion)
            {
                var nombre = Path.GetFileName(foto.NombreImagen);
                Assert.Equal(Path.GetFileNameWithoutExtension(nombre) + foto.FotoId + Path.GetExtension(nombre), Almacen.NombresImagen[foto.NombreImagen], ignoreCase: true);
            }
        }

        [Fact]
        public void BorrarLaInspeccionMientrasSubenSusFotosNoImpideElAvisoFinal()
        {
            var formulario = AbrirFormulario();
            var inicio = (MainPageViewModel)((NavigationPage)Xamarin.Forms.Application.Current.MainPage).RootPage.BindingContext;
            LlenarDatosGenerales(formulario);
            Telefono.Galeria.Enqueue(Enumerable.Range(1, 4).Select(i => Imagen($"foto{i}.jpg", 4000, 3000)).ToList());
            Telefono.Respuestas.Enqueue("Galeria");
            Tocar(formulario, "Agregar fotos desde la Galeria Contenedor");
            Esperar(() => formulario.Photos.Count == 4);
            Enviar(formulario, "ENVIAR - PRELIMINAR");

            Esperar(() => Pantalla is MainPage);
            inicio.MisInspeccionesCommand.Execute(null);
            var mis = PaginaConVM<MisInspeccionesPageViewModel>();
            var enviandose = Esperar(() => mis.MisInspecciones?.SingleOrDefault());
            Esperar(() => new DBDataAccess<Foto>().GetAll().Result.Any(f => f.FotoSincronizada));
            Telefono.Respuestas.Enqueue("SI");
            mis.EliminarInspeccionCommand.Execute(enviandose);
            Esperar(() => new DBDataAccess<Inspeccion>().Count().Result == 0);
            Assert.True(Almacen.Imagenes.Count < 4);

            var aviso = Esperar(() => Telefono.Notificaciones.TryGetValue(102, out var n) ? n : null, 60);
            Assert.Equal("Inspección Sincronizada - Version: PRELIMINAR - Vigía Campo", aviso.ContentTitle);
            Assert.Equal("La inspección de CHECKPOINT LLENO (CSQU3054383), ha terminado de sincronizarse", aviso.ContentText);
            Assert.Equal(4, Almacen.Imagenes.Count);
        }
    }
}
