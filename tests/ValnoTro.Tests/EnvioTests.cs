/*
 * Sends filled-in inspection forms as OFFLINE, PRELIMINAR or FINAL and checks the outcome in three
 * places: the local database read through DBDataAccess, the fake server in Almacen, and the
 * notifications and dialogs that Telefono records. Uploads run in UploadDataService after the form
 * has returned, so the tests poll with Esperar, and many of them wait until the service has
 * stopped so that no upload carries over into the next test. Server questions and forms are
 * changed through PreguntaDelServidor and AgregarPregunta before AbrirFormulario is called.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Emulador;
using Newtonsoft.Json.Linq;
using ValnoTro.Data.Entities;
using ValnoTro.Data.Services;
using ValnoTro.Droid;
using ValnoTro.Service;
using ValnoTro.ViewModels;
using ValnoTro.Views;
using Xamarin.Forms;
using Xunit;

namespace ValnoTro.Tests
{
    public class EnvioTests : PruebaApp
    {
        /// <summary>
        /// Gives null until something is saved, which keeps Esperar polling. Unsynced inspections
        /// are listed ahead of all others, so a fresh save is found even while its upload is under
        /// way.
        /// </summary>
        static Inspeccion Guardada() =>
            Esperar(() => new DBDataAccess<Inspeccion>().GetInspeccionSinSincronizar().Result.Concat(new DBDataAccess<Inspeccion>().GetAll().Result).FirstOrDefault());

        /// <summary>The inspection once it and its photos are on the server, so no upload outlives the test.</summary>
        static Inspeccion Enviada() =>
            Esperar(() => new DBDataAccess<Inspeccion>().GetAll().Result.FirstOrDefault(i => i.Estado == "ENVIADA" && new DBDataAccess<Foto>().GetAll().Result.All(f => f.FotoSincronizada)));

        /// <summary>
        /// Reads a fresh copy by Id on each call, so each poll sees the current state in the
        /// database.
        /// </summary>
        static Inspeccion Recargada(long id) => new DBDataAccess<Inspeccion>().GetInspeccion(new Inspeccion { Id = id }).Result;

        [Fact]
        public void GuardarOfflineGuardaRespuestasYFotosSinSubirNada()
        {
            var formulario = AbrirFormulario();
            LlenarDatosGenerales(formulario);
            AgregarFotosDeGaleria(formulario, "uno.jpg");
            Enviar(formulario, "GUARDAR OFFLINE");

            // The expected text ends in a space and is matched exactly.
            Assert.Equal("Inspeccion, ha sido guardada en la memoria del telefono. ", Dialogo("CHECKPOINT LLENO", alerta: true).Mensaje);
            Esperar(() => Pantalla is MainPage);
            var inspeccion = Recargada(Guardada().Id);
            // An offline save keeps stage 0 and "-", has its own color and stays unsynced.
            Assert.Equal(("OFFLINE", 0L, "-", "#ffff61", false), (inspeccion.Estado, inspeccion.IdEtapa, inspeccion.Etapa, inspeccion.ColorState, inspeccion.InspeccionSincronizada));
            Assert.Equal(("CSQU3054383", "OI-2026-0502", 1), (inspeccion.DescripcionInspeccion, inspeccion.OI, inspeccion.NumeroTotalFotos));
            // Every question of the form is stored, whether it was answered or not.
            Assert.Equal(formulario.RawPreguntas.Count, inspeccion.PreguntaRespuestas.Count);
            Assert.Equal("22XU", inspeccion.PreguntaRespuestas.Single(r => r.IdPregunta == 90601).Respuesta);
            Assert.Single(inspeccion.FotosInspeccion);
            // Nothing may reach the server.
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
            // Without the general data nothing is saved, the form stays open and the container
            // number question is flagged red.
            Assert.Equal("Red", formulario.RawPreguntas.Single(p => p.Pregunta == "Nro. Contenedor").BorderColorState);
        }

        [Fact]
        public void PreliminarSinFotosSubeElFormularioYAvisaAlTerminar()
        {
            var formulario = AbrirFormulario();
            LlenarDatosGenerales(formulario);
            Enviar(formulario, "ENVIAR - PRELIMINAR");

            // Waits for the local save, then polls until that record turns ENVIADA.
            var id = Guardada().Id;
            Esperar(() => Recargada(id).Estado == "ENVIADA");
            var inspeccion = Recargada(id);
            // PRELIMINAR is stage 3 with its own color; the FINAL tests below expect stage 4.
            Assert.Equal((3L, "PRELIMINAR", "#bcf5bc", true), (inspeccion.IdEtapa, inspeccion.Etapa, inspeccion.ColorState, inspeccion.InspeccionSincronizada));
            // The server keeps the JSON under the inspection's ReferencialRemoto. It must carry
            // FormularioID 24, OrdenID 502 and the container number as the first answer to
            // question 8585.
            var enviada = JObject.Parse(Almacen.Inspecciones[inspeccion.ReferencialRemoto]);
            Assert.Equal(24, (long)enviada["FormularioID"]);
            Assert.Equal(502, (long)enviada["OrdenID"]);
            Assert.Equal("CSQU3054383", (string)enviada["preguntas"].Single(p => (long)p["preguntaID"] == 8585)["respuestas"][0]);
            // Notification 102 is the end notice; the lambda yields null until TryGetValue finds
            // it.
            var aviso = Esperar(() => Telefono.Notificaciones.TryGetValue(102, out var n) ? n : null);
            Assert.Equal("Inspección Sincronizada - Version: PRELIMINAR - Vigía Campo", aviso.ContentTitle);
            Assert.Equal("La inspección de CHECKPOINT LLENO (CSQU3054383), ha terminado de sincronizarse", aviso.ContentText);
            // Once the service has stopped, its running notification must be gone as well.
            Esperar(() => !Android.App.Service.EstaCorriendo(typeof(UploadDataService)));
            Assert.False(Telefono.Notificaciones.ContainsKey(UploadDataService.SERVICE_RUNNING_NOTIFICATION_ID));
        }

        [Fact]
        public void PreliminarEnUnAndroidSinCanalesDeNotificacionSubeElFormulario()
        {
            // NMr1 is API level 25, before notification channels arrived in API 26, so the upload
            // has to run on a phone that has no channels.
            Telefono.VersionAndroid = Android.OS.BuildVersionCodes.NMr1;
            var formulario = AbrirFormulario();
            LlenarDatosGenerales(formulario);
            Enviar(formulario, "ENVIAR - PRELIMINAR");

            var id = Guardada().Id;
            Esperar(() => Recargada(id).Estado == "ENVIADA");
            Assert.Single(Almacen.Inspecciones);
            Esperar(() => !Android.App.Service.EstaCorriendo(typeof(UploadDataService)));
        }

        [Fact]
        public void ElServicioQueElSistemaMataYReiniciaSinIntentSeDetiene()
        {
            var formulario = AbrirFormulario();
            LlenarDatosGenerales(formulario);
            // The upload waits once the form is sent, while the system kills the service.
            var subiendo = new SemaphoreSlim(0);
            var seguir = new SemaphoreSlim(0);
            // Runs on the upload's side: it signals subiendo, then blocks on seguir, holding the
            // upload at SuccessUploadInspeccion until the test lets it go.
            Xamarin.Forms.MessagingCenter.Subscribe<HttpTransferHelper, Inspeccion>(this, "SuccessUploadInspeccion", (s, i) => { subiendo.Release(); seguir.Wait(); });
            Enviar(formulario, "ENVIAR - PRELIMINAR");

            // Allows up to 20 seconds for the upload to reach that point; a false return fails the
            // test.
            Assert.True(subiendo.Wait(20000));
            try
            {
                // The service must not be running right after the kill, even though the upload
                // thread is still blocked.
                Telefono.MatarServicios();
                Assert.False(Android.App.Service.EstaCorriendo(typeof(UploadDataService)));
            }
            finally
            {
                // Released in finally so the blocked upload thread resumes even when an assert
                // above fails.
                seguir.Release();
            }
        }

        [Fact]
        public void FinalConUnPesoFueraDeRangoMuestraElMensajeDelServidorYNoGuarda()
        {
            var formulario = AbrirFormulario();
            LlenarDatosGenerales(formulario);
            Pesar(formulario, "25.00");
            Enviar(formulario, "ENVIAR - FINAL");

            // 25.00 lies above the top of the 18.2 - 20.8 range, so the server's message is shown
            // in the error dialog.
            Assert.Contains("El peso 25.00 no esta dentro del rango permitido (18.2 - 20.8)", Dialogo("Error inesperado").Mensaje);
            // The rejected send leaves no local record and nothing on the server, and IsBusy is
            // cleared.
            Assert.Empty(new DBDataAccess<Inspeccion>().GetAll().Result);
            Assert.Empty(Almacen.Inspecciones);
            Assert.False(formulario.IsBusy);
        }

        [Fact]
        public void FinalConUnPesoSinRespuestaLoValidaEnCero()
        {
            // The server's question comes with no answer and not required, and only the other
            // three weights get 19.00 below; the empty weight is then checked as 0, which is out
            // of range.
            PreguntaDelServidor("Peso Bruto Orden de Corte").RespuestaDesc = null;
            PreguntaDelServidor("Peso Bruto Orden de Corte").Requerido = false;
            var formulario = AbrirFormulario();
            LlenarDatosGenerales(formulario);
            foreach (var pregunta in new[] { "Peso Neto", "Peso Bruto", "Peso Neto Orden de Corte" })
                Contestar(formulario, pregunta, "19.00");
            Enviar(formulario, "ENVIAR - FINAL");

            Assert.Contains("El peso 0 no esta dentro del rango permitido", Dialogo("Error inesperado").Mensaje);
        }

        [Fact]
        public void FinalConUnaFotoRequeridaLaPideHastaQueEste()
        {
            const string preguntaFotos = "Agregar fotos desde la Galeria Contenedor";
            PreguntaDelServidor(preguntaFotos).Requerido = true;
            var formulario = AbrirFormulario();
            AgregarFotosDeGaleria(formulario, "uno.jpg");
            Enviar(formulario, "ENVIAR - FINAL");
            // A photo alone does not pass: the general data is still empty, so the required-fields
            // dialog comes first. Its text keeps a space before the period.
            Assert.Equal("Complete todos los campos obligatorios, para proceder al guardado .", Dialogo("Error - CHECKPOINT LLENO").Mensaje);

            LlenarDatosGenerales(formulario);
            Pesar(formulario, "19.00");
            // Deletes the only photo on the photos page and goes back; the wait holds until the
            // form is in front again with no photos.
            formulario.GoToPhotosPageCommand.Execute(null);
            var fotos = PaginaConVM<FotosInspeccionPageViewModel>();
            fotos.EliminarFotoInspeccionCommand.Execute(fotos.Fotos.Single());
            fotos.BackInspeccionCommand.Execute(null);
            Esperar(() => Pantalla is FormularioPage && formulario.Photos.Count == 0);
            Enviar(formulario, "ENVIAR - FINAL");
            // This title was already shown once, so the wait counts to two. The list is read under
            // its lock because dialogs are added to it while the test polls.
            Esperar(() => { lock (Telefono.Dialogos) return Telefono.Dialogos.Count(d => d.Titulo == "Error - CHECKPOINT LLENO") == 2; });
            lock (Telefono.Dialogos) Assert.Equal("Debe agregar almenos una foto en la sección FOTOS", Telefono.Dialogos.Last(d => d.Titulo == "Error - CHECKPOINT LLENO").Mensaje);
            // The photo question is also flagged red.
            Assert.Equal("Red", Pregunta(formulario, preguntaFotos).BorderColorState);

            AgregarFotosDeGaleria(formulario, "dos.jpg");
            Enviar(formulario, "ENVIAR - FINAL");
            // With a photo added again, the same send goes through as FINAL.
            Assert.Equal("FINAL", Enviada().Etapa);
        }

        [Fact]
        public void FinalConUnaSemanaIncompletaLaPideAunqueTengaRechazados()
        {
            // Two questions of form 22 in section SEMANA 0; only Rechazados is answered below,
            // with 2.
            AgregarPregunta(22, 220101, "Cortados", "SEMANA 0", 3);
            AgregarPregunta(22, 220102, "Rechazados", "SEMANA 0", 3);
            var formulario = AbrirFormulario(22);
            Contestar(formulario, "Nro. Contenedor", "CSQU3054383");
            Contestar(formulario, "Placa Camion", "ABC1234");
            Contestar(formulario, "Rechazados", "2");
            Enviar(formulario, "ENVIAR - FINAL");

            // A week with one answer still needs the rest: the empty Cortados is named in the
            // VACIOS dialog and flagged red, and nothing is saved.
            Assert.Equal("Debe llenar los campos de la SEMANA 0", Dialogo("Error - VACIOS").Mensaje);
            Assert.Equal("Red", Pregunta(formulario, "Cortados").BorderColorState);
            Assert.Empty(new DBDataAccess<Inspeccion>().GetAll().Result);
        }

        [Fact]
        public void FinalDeGanchosConUnaSemanaSinUsarSeEnvia()
        {
            // Form 21 gets two answered RESUMEN questions and a SEMANA 0 question left empty; a
            // week with no answers at all must not block the FINAL send.
            AgregarPregunta(21, 8442, "Total Defectos", "RESUMEN", 4, respuesta: "3");
            AgregarPregunta(21, 8448, "Cajas Procesadas", "RESUMEN", 4, respuesta: "10");
            AgregarPregunta(21, 210001, "Procesados", "SEMANA 0", 5);
            var formulario = AbrirFormulario(21, elecciones: new[] { "BANANO" });
            Contestar(formulario, "Productor", "FINCA LA ESPERANZA");
            Enviar(formulario, "ENVIAR - FINAL");

            Assert.Equal("FINAL", Enviada().Etapa);
        }

        [Fact]
        public void FinalDeEmbarquePlatanoConLoQueNoAplicaVacioSeEnvia()
        {
            // Unidades Inspeccionadas comes with an empty answer and is not required.
            PreguntaDelServidor("Unidades Inspeccionadas", 20).RespuestaDesc = "";
            PreguntaDelServidor("Unidades Inspeccionadas", 20).Requerido = false;
            // Fills the RESUMEN section of form 20 with answers, then adds one empty question each
            // to DATOS DE CALIDAD and DISTRIBUCIÓN CAJAS EN MANOS. With MANOS and PLATANO chosen,
            // these empty fields must not stop the FINAL send.
            foreach (var (id, texto, respuesta) in new[] { (8389L, "Total Defectos", "4"), (8361L, "Cajas Auditadas", "20"), (8330L, "Cajas Procesadas Despachadas", "100"),
                (8348L, "Peso Neto Fruta", "19.50"), (8349L, "Peso Bruto Caja", "20.50"), (8350L, "Peso Bruto Promedio", "20.50"), (8352L, "PH Promedio", "5.50"),
                (8391L, "Calibracion", "40.00"), (8648L, "Dedos Totales de Cajas Auditadas", "30"), (8390L, "Calidad %", "5.00"), (8696L, "Calidad % (Manual)", "5.00") })
                AgregarPregunta(20, id, texto, "RESUMEN", 3, respuesta: respuesta);
            AgregarPregunta(20, 200001, "Dedos Cortos", "DATOS DE CALIDAD", 4);
            AgregarPregunta(20, 200002, "Cajas de 4 Manos", "DISTRIBUCIÓN CAJAS EN MANOS", 5);
            var formulario = AbrirFormulario(20, elecciones: new[] { "MANOS", "PLATANO" });
            Contestar(formulario, "Nro. Contenedor", "CSQU3054383");
            Enviar(formulario, "ENVIAR - FINAL");

            Assert.Equal("FINAL", Enviada().Etapa);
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
            // The photo list comes from the copy loaded above, while each photo is read again from
            // the database until all of them are marked synced.
            Esperar(() => inspeccion.FotosInspeccion.All(f => new DBDataAccess<Foto>().GetFoto(f).FotoSincronizada));
            Assert.Equal(2, Almacen.Imagenes.Count);
            foreach (var foto in inspeccion.FotosInspeccion)
            {
                var bytes = Almacen.Imagenes[foto.NombreImagen];
                // Each upload must start with FF D8, the JPEG start-of-image marker, and decode at
                // 688 by 516, so what is sent is a re-encoded image and not the picked file.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, bytes.Take(2));
                using (var imagen = SkiaSharp.SKBitmap.Decode(bytes))
                    Assert.Equal((688, 516), (imagen.Width, imagen.Height));
                // The server also records each photo's type as galeria.
                Assert.Equal("galeria", Almacen.TiposImagen[foto.NombreImagen]);
            }
            var final = Esperar(() => Telefono.Notificaciones.TryGetValue(102, out var n) ? n : null);
            Assert.Equal("Inspección Sincronizada - Version: FINAL - Vigía Campo", final.ContentTitle);
            // The progress notification 100 is expected to end at 1 of 2, with ProgressMax 2 and
            // Progress 1, rather than at 2 of 2.
            Assert.Equal("Enviando foto(s): 1/2", Telefono.Notificaciones[100].ContentText);
            Assert.Equal((2, 1), (Telefono.Notificaciones[100].ProgressMax, Telefono.Notificaciones[100].Progress));
        }

        [Fact]
        public void UnEnvioFallidoDejaElAvisoDeErrorAunqueElServicioTermine()
        {
            var formulario = AbrirFormulario();
            LlenarDatosGenerales(formulario);
            // With no tokens on the fake server the upload fails.
            Almacen.Tokens.Clear();
            Enviar(formulario, "ENVIAR - PRELIMINAR");

            // Waits for the local save before watching for the error.
            Guardada();
            // On error, notification 100 switches to the plain title Vigía Campo. Its text is
            // checked only after the service stops, so the notice must outlive the service.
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
            // Removing order 502 from the server data makes the send fail the same way, and
            // nothing is stored on the server.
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
        public void CadaFotoLlegaConSuIdAntesDeLaExtensionYSuArchivoQuedaLibre()
        {
            var formulario = AbrirFormulario();
            LlenarDatosGenerales(formulario);
            // Upper-case and .jfif names check that the id goes in front of whatever extension the
            // file has: UNO.JPG with FotoId 7 must arrive as UNO7.JPG, compared ignoring case.
            AgregarFotosDeGaleria(formulario, "UNO.JPG", "dos.jfif");
            Enviar(formulario, "ENVIAR - PRELIMINAR");

            var id = Guardada().Id;
            Esperar(() => Recargada(id).NumFotosEnviadas == 2);
            // The service is awaited first so the files are checked only after every upload has
            // ended.
            Esperar(() => !Android.App.Service.EstaCorriendo(typeof(UploadDataService)));
            foreach (var foto in Recargada(id).FotosInspeccion)
            {
                var nombre = Path.GetFileName(foto.NombreImagen);
                Assert.Equal(Path.GetFileNameWithoutExtension(nombre) + foto.FotoId + Path.GetExtension(nombre), Almacen.NombresImagen[foto.NombreImagen], ignoreCase: true);
                Assert.True(ArchivoLibre(foto.NombreImagen));
            }
        }

        [Fact]
        public void BorrarLaInspeccionMientrasSubenSusFotosNoImpideElAvisoFinal()
        {
            var formulario = AbrirFormulario();
            // Taken before navigating away, from the root page's BindingContext, so MainPage's
            // commands can be run later.
            var inicio = (MainPageViewModel)((NavigationPage)Xamarin.Forms.Application.Current.MainPage).RootPage.BindingContext;
            LlenarDatosGenerales(formulario);
            // Four large 4000 by 3000 images are queued as the gallery's next pick, and Galeria as
            // the answer to the method dialog, so one tap adds all four.
            Telefono.Galeria.Enqueue(Enumerable.Range(1, 4).Select(i => Imagen($"foto{i}.jpg", 4000, 3000)).ToList());
            Telefono.Respuestas.Enqueue("Galeria");
            Tocar(formulario, "Agregar fotos desde la Galeria Contenedor");
            Esperar(() => formulario.Photos.Count == 4);
            Enviar(formulario, "ENVIAR - PRELIMINAR");

            Esperar(() => Pantalla is MainPage);
            inicio.MisInspeccionesCommand.Execute(null);
            var mis = PaginaConVM<MisInspeccionesPageViewModel>();
            var enviandose = Esperar(() => mis.MisInspecciones?.SingleOrDefault());
            // Waits until at least one photo is up, so the delete lands in the middle of the
            // upload.
            Esperar(() => new DBDataAccess<Foto>().GetAll().Result.Any(f => f.FotoSincronizada));
            Telefono.Respuestas.Enqueue("SI");
            mis.EliminarInspeccionCommand.Execute(enviandose);
            Esperar(() => new DBDataAccess<Inspeccion>().Count().Result == 0);
            // At the delete, fewer than four images have reached the server, so the upload is
            // still running.
            Assert.True(Almacen.Imagenes.Count < 4);

            // Waits with a longer limit of 60. The end notice must still arrive, and all four
            // images must still reach the server after the local record is gone.
            var aviso = Esperar(() => Telefono.Notificaciones.TryGetValue(102, out var n) ? n : null, 60);
            Assert.Equal("Inspección Sincronizada - Version: PRELIMINAR - Vigía Campo", aviso.ContentTitle);
            Assert.Equal("La inspección de CHECKPOINT LLENO (CSQU3054383), ha terminado de sincronizarse", aviso.ContentText);
            Assert.Equal(4, Almacen.Imagenes.Count);
        }
    }
}
