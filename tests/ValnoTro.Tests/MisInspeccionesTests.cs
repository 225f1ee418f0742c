/*
 * Tests for the "my inspections" list. `Guardar` fills and sends a form and then returns to the
 * home view model. `Abrir` opens the list from there. `Sincronizadas` waits until a given number
 * of inspections are marked ENVIADA. The tests check the list order and send state, reloading
 * after an upload, the filters, deleting, reopening and re-saving, the groups rebuilt for
 * collection-centre forms, and resending a single photo.
 */
using System.Linq;
using Emulador;
using Rg.Plugins.Popup.Services;
using ValnoTro.Data.Entities;
using ValnoTro.Data.Services;
using ValnoTro.ViewModels;
using ValnoTro.Views;
using Xunit;

namespace ValnoTro.Tests
{
    public class MisInspeccionesTests : PruebaApp
    {
        /// <summary>
        /// Fills and saves a form as the user does, then comes back to the home page.
        /// </summary>
        MainPageViewModel Guardar(string opcion, long tipo = 24, MainPageViewModel inicio = null, int fotos = 0)
        {
            var formulario = AbrirFormulario(tipo, inicio: inicio);
            // With no home view model passed in, the one bound to the navigation root page is
            // used.
            inicio = inicio ?? (MainPageViewModel)((Xamarin.Forms.NavigationPage)Xamarin.Forms.Application.Current.MainPage).RootPage.BindingContext;
            Contestar(formulario, "Nro. Contenedor", "CSQU3054383");
            Contestar(formulario, "Placa Camion", "ABC1234");
            // Only type 24 gets the box type and arrival time answers.
            if (tipo == 24)
            {
                Contestar(formulario, "Tipo de Caja", "22XU");
                Contestar(formulario, "Hora de Llegada", "08:30:00");
            }
            if (fotos > 0)
                AgregarFotosDeGaleria(formulario, Enumerable.Range(1, fotos).Select(i => $"foto{i}.jpg").ToArray());
            var antes = new DBDataAccess<Inspeccion>().Count().Result;
            Enviar(formulario, opcion);
            // The save counts as done once the home page is back and the inspection table has one
            // more row.
            Esperar(() => Pantalla is MainPage && new DBDataAccess<Inspeccion>().Count().Result == antes + 1);
            return inicio;
        }

        MisInspeccionesPageViewModel Abrir(MainPageViewModel inicio)
        {
            inicio.MisInspeccionesCommand.Execute(null);
            var mis = PaginaConVM<MisInspeccionesPageViewModel>();
            Esperar(() => mis.MisInspecciones != null && mis.TiposFormularios != null);
            // The page reloads the list on its own as it appears; the user taps once it has.
            System.Threading.Thread.Sleep(300);
            return mis;
        }

        /// <summary>
        /// Counts the inspections whose state is ENVIADA.
        /// </summary>
        static void Sincronizadas(int cuantas) =>
            Esperar(() => new DBDataAccess<Inspeccion>().GetAll().Result.Count(i => i.Estado == "ENVIADA") == cuantas);

        [Fact]
        public void LaListaMuestraLasMasNuevasPrimeroConSuEstadoDeEnvio()
        {
            var inicio = Guardar("ENVIAR - PRELIMINAR");
            Sincronizadas(1);
            Guardar("GUARDAR OFFLINE", 22, inicio);
            var mis = Abrir(inicio);

            Assert.IsType<MisInspeccionesPage>(Pantalla);
            // The newest inspection comes first: the offline type 22 one, titled VACIOS, then the
            // type 24 one that was sent.
            Assert.Equal(new[] { "VACIOS", "CHECKPOINT LLENO" }, mis.MisInspecciones.Select(i => i.TipoFormulario));
            // OFFLINE pairs with yellow and is not synced; ENVIADA pairs with green and is synced.
            Assert.Equal(("OFFLINE", "#ffff61", true), (mis.MisInspecciones[0].Estado, mis.MisInspecciones[0].ColorState, mis.MisInspecciones[0].isNotSync));
            Assert.Equal(("ENVIADA", "#bcf5bc", false), (mis.MisInspecciones[1].Estado, mis.MisInspecciones[1].ColorState, mis.MisInspecciones[1].isNotSync));
        }

        [Fact]
        public void LaListaAbiertaSeRecargaConLosMensajesDeSubida()
        {
            var inicio = Guardar("GUARDAR OFFLINE");
            var mis = Abrir(inicio);
            Assert.Equal("OFFLINE", mis.MisInspecciones.Single().Estado);

            mis.VerDetalleInspeccionCommand.Execute(mis.MisInspecciones.Single());
            var formulario = PaginaConVM<FormularioPageViewModel>();
            Esperar(() => formulario.GroupedForm != null && PopupNavigation.Instance.PopupStack.Count == 0);
            // Sending from a reopened inspection returns to the list, which then shows it as
            // ENVIADA without being reopened.
            Enviar(formulario, "ENVIAR - PRELIMINAR");

            Esperar(() => Pantalla is MisInspeccionesPage);
            Esperar(() => mis.MisInspecciones?.SingleOrDefault()?.Estado == "ENVIADA");
            Assert.Equal("#bcf5bc", mis.MisInspecciones.Single().ColorState);
        }

        [Fact]
        public void LosFiltrosDejanSoloElTipoYElEstadoElegidosYSeLimpian()
        {
            var inicio = Guardar("ENVIAR - PRELIMINAR");
            Sincronizadas(1);
            Guardar("GUARDAR OFFLINE", 22, inicio);
            var mis = Abrir(inicio);

            // The type filter keeps only type 22.
            mis.TipoFormularioSelected = mis.TiposFormularios.Items.Single(i => i.Id == 22);
            mis.LoadInspeccionesCommand.Execute(null);
            Esperar(() => mis.MisInspecciones.Count == 1);
            Assert.Equal(22, mis.MisInspecciones.Single().IdFormulario);

            mis.TipoFormularioSelected = null;
            // Clearing the type and choosing send state 2 keeps only the synced inspection; state
            // 1 keeps only the unsynced one.
            mis.TipoEstadoEnvioSelected = mis.TiposEstadosEnvio.Items.Single(i => i.Id == 2);
            mis.LoadInspeccionesCommand.Execute(null);
            Esperar(() => mis.MisInspecciones.Count == 1);
            Assert.True(mis.MisInspecciones.Single().InspeccionSincronizada);

            mis.TipoEstadoEnvioSelected = mis.TiposEstadosEnvio.Items.Single(i => i.Id == 1);
            mis.LoadInspeccionesCommand.Execute(null);
            Esperar(() => mis.MisInspecciones.Count == 1 && !mis.MisInspecciones.Single().InspeccionSincronizada);

            // Clearing the filters lists both inspections again and resets the send-state
            // selection.
            mis.CleanFiltersCommand.Execute(null);
            Esperar(() => mis.MisInspecciones.Count == 2);
            Assert.Null(mis.TipoEstadoEnvioSelected);
        }

        [Fact]
        public void EliminarConfirmadoBorraLaInspeccionConRespuestasYFotos()
        {
            var mis = Abrir(Guardar("GUARDAR OFFLINE", fotos: 1));
            // "SI" confirms the deletion, which removes the inspection, its answers and its photo.
            Telefono.Respuestas.Enqueue("SI");
            mis.EliminarInspeccionCommand.Execute(mis.MisInspecciones.Single());

            Assert.Equal("Desea eliminar la inspeccion?", Dialogo("Confirmación").Mensaje);
            Esperar(() => mis.MisInspecciones.Count == 0);
            Assert.Empty(new DBDataAccess<Inspeccion>().GetAll().Result);
            Assert.Empty(new DBDataAccess<PreguntaRespuesta>().GetAll().Result);
            Assert.Empty(new DBDataAccess<Foto>().GetAll().Result);
        }

        [Fact]
        public void EliminarCanceladoNoBorraNada()
        {
            var mis = Abrir(Guardar("GUARDAR OFFLINE"));
            // No answer is queued, so the confirmation is dismissed and nothing is deleted.
            mis.EliminarInspeccionCommand.Execute(mis.MisInspecciones.Single());

            Dialogo("Confirmación");
            Assert.Single(mis.MisInspecciones);
            Assert.Single(new DBDataAccess<Inspeccion>().GetAll().Result);
        }

        [Fact]
        public void AbrirDeNuevoMuestraLoGuardadoYGuardarLaReemplaza()
        {
            var mis = Abrir(Guardar("GUARDAR OFFLINE", fotos: 1));
            var anterior = mis.MisInspecciones.Single();
            mis.VerDetalleInspeccionCommand.Execute(anterior);

            var formulario = PaginaConVM<FormularioPageViewModel>();
            Esperar(() => formulario.GroupedForm != null && PopupNavigation.Instance.PopupStack.Count == 0);
            // The reopened form is not new and keeps the saved remote reference, answers, green
            // borders and photo.
            Assert.False(formulario.NuevoFormulario);
            Assert.Equal("CHECKPOINT LLENO", formulario.Title);
            Assert.Equal(anterior.ReferencialRemoto, formulario.ReferencialRemoto);
            Assert.Equal("CSQU3054383", formulario.RawPreguntas.Single(p => p.Pregunta == "Nro. Contenedor").Respuesta);
            Assert.Equal("Green", formulario.RawPreguntas.Single(p => p.Pregunta == "Placa Camion").BorderColorState);
            Assert.Single(formulario.Photos);

            Contestar(formulario, "Placa Camion", "XYZ9876");
            Enviar(formulario, "GUARDAR OFFLINE");
            Esperar(() => Pantalla is MisInspeccionesPage);
            var guardadas = new DBDataAccess<Inspeccion>().GetAll().Result;
            // Saving again replaces the inspection: there is still one row, under a new id, with
            // the new plate, the same photo count and the same remote reference.
            var nueva = new DBDataAccess<Inspeccion>().GetInspeccion(Assert.Single(guardadas)).Result;
            Assert.NotEqual(anterior.Id, nueva.Id);
            Assert.Equal("XYZ9876", nueva.PreguntaRespuestas.Single(r => r.IdPregunta == 8601).Respuesta);
            Assert.Single(nueva.FotosInspeccion);
            Assert.Equal(anterior.ReferencialRemoto, nueva.ReferencialRemoto);
        }

        [Theory]
        [InlineData("ACOPIO", "1", "DATOS ACOPIO,PRODUCTOR 1")]
        [InlineData("ACOPIO", null, "DATOS ACOPIO")]
        [InlineData(null, null, "")]
        public void AbrirDeNuevoUnAcopioDejaSusProductores(string clase, string productores, string gruposAcopio)
        {
            // Adds a type 24 collection-centre class question with no starting answer, a producer
            // count, and one group for each of two producers (group orders 6 to 8).
            AgregarPregunta(24, 240001, "CLASE DE CONTENEDOR", "DATOS ACOPIO", 6, "texto", respuesta: null);
            AgregarPregunta(24, 240002, "Numero de Productores", "DATOS ACOPIO", 6);
            AgregarPregunta(24, 240003, "Finca del Productor 1", "PRODUCTOR 1", 7, "texto");
            AgregarPregunta(24, 240004, "Finca del Productor 2", "PRODUCTOR 2", 8, "texto");
            var formulario = AbrirFormulario();
            if (clase != null) Contestar(formulario, "CLASE DE CONTENEDOR", clase);
            if (productores != null) Contestar(formulario, "Numero de Productores", productores);
            Enviar(formulario, "GUARDAR OFFLINE");
            var inicio = PaginaConVM<MainPageViewModel>();
            var mis = Abrir(inicio);
            mis.VerDetalleInspeccionCommand.Execute(mis.MisInspecciones.Single());

            var abierto = PaginaConVM<FormularioPageViewModel>();
            // Splitting with `RemoveEmptyEntries` turns "" into no extra groups. An ACOPIO class
            // adds DATOS ACOPIO, and a count of 1 also adds PRODUCTOR 1 but not PRODUCTOR 2.
            var esperados = new[] { "DATOS GENERALES", "CONTROL DE PESO", "DEFECTOS", "FOTOS", "OBSERVACIONES" }.Concat(gruposAcopio.Split(',', System.StringSplitOptions.RemoveEmptyEntries));
            Esperar(() => abierto.GroupedForm?.Select(g => g.Key.Name).SequenceEqual(esperados) == true && PopupNavigation.Instance.PopupStack.Count == 0);
            // Reopening in each case must show no dialog that starts with "Ocurrio un error".
            lock (Telefono.Dialogos) Assert.DoesNotContain(Telefono.Dialogos, d => d.Mensaje?.StartsWith("Ocurrio un error") == true);
        }

        [Fact]
        public void VerLasFotosDeUnaInspeccionYEnviarUnaDeNuevo()
        {
            var inicio = Guardar("ENVIAR - PRELIMINAR", fotos: 2);
            // Waits until every photo is synced and the upload service has stopped, so that the
            // resend below is the only upload.
            Esperar(() => new DBDataAccess<Foto>().GetAll().Result.All(f => f.FotoSincronizada));
            Esperar(() => !Android.App.Service.EstaCorriendo(typeof(ValnoTro.Droid.UploadDataService)));
            var mis = Abrir(inicio);
            mis.VerFotosSincronizadasCommand.Execute(mis.MisInspecciones.Single());

            var fotos = PaginaConVM<FotosInspeccionPageViewModel>();
            Assert.IsType<FotosInspeccionPage>(Pantalla);
            Assert.True(fotos.ShowBotonEnvioIndividual);
            Assert.Equal(2, fotos.Fotos.Count);
            Assert.All(fotos.Fotos, f => Assert.True(f.InspeccionSincronizada));

            // The server image store is emptied so that the single entry checked afterwards comes
            // from the resend.
            Almacen.Imagenes.Clear();
            var foto = fotos.Fotos[1];
            fotos.EnviarIndividualFotoCommand.Execute(foto);
            // The photo is marked busy as soon as the resend starts.
            Assert.True(foto.IsBusyUploading);

            Esperar(() => Almacen.Imagenes.ContainsKey(foto.NombreImagen));
            // After the upload the list holds a new object at that position, synced and no longer
            // busy.
            Esperar(() => fotos.Fotos[1] != foto && !fotos.Fotos[1].IsBusyUploading);
            Assert.True(fotos.Fotos[1].FotoSincronizada);
            Assert.Single(Almacen.Imagenes);
            Esperar(() => !new DBDataAccess<Foto>().GetFoto(foto).IsBusyUploading);
            // The stored row is no longer busy, and the image file is no longer held open.
            Assert.True(ArchivoLibre(foto.NombreImagen));
        }
    }
}
