/*
 * Tests for the home page. On first appearance with empty local tables it downloads forms,
 * questions and catalogs from the server data in `Almacen.Datos`. With filled tables it downloads
 * nothing. It shows the user and the forms, and it downloads inspection orders. Manual sync offers
 * three outcomes: catalogs only, catalogs with inspections deleted after a confirmation, or
 * cancel. The tests that need a saved inspection insert one with `GuardarInspeccion` and clear the
 * recorded dialogs before acting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Emulador;
using Rg.Plugins.Popup.Services;
using ValnoTro.Data.Entities;
using ValnoTro.Data.Services;
using ValnoTro.Infrastructure.Views;
using ValnoTro.ViewModels;
using ValnoTro.Views;
using Xamarin.Forms;
using Xunit;

namespace ValnoTro.Tests
{
    public class InicioPaginaTests : PruebaApp
    {
        [Fact]
        public void AlAparecerConTablasVaciasSincronizaLosCatalogos()
        {
            var paginas = IniciarMirandoPaginas();
            Ingresar();

            // A first login with empty tables runs the catalog sync, shows a loader that has
            // closed by the end, and leaves one local row per server row.
            Assert.Equal("Catálogos sincronizados correctamente.", Dialogo("Sincronización Catálogos").Mensaje);
            lock (paginas) Assert.Contains(paginas, p => p is LoaderPopup);
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            Assert.Equal(Almacen.Datos.Formularios.Count, new DBDataAccess<Formulario>().Count().Result);
            Assert.Equal(Almacen.Datos.Preguntas.Count, new DBDataAccess<PreguntaFormulario>().Count().Result);
            Assert.Equal(Almacen.Datos.Catalogos.Count, new DBDataAccess<CatalogoGeneral>().Count().Result);
            var formularios = new DBDataAccess<Formulario>().GetAll().Result;
            // Each form type gets its own icon file name.
            Assert.Equal("ic_container_full.png", formularios.Single(f => f.TipoFormularioID == 17).Imagen);
            Assert.Equal("truck_icon.png", formularios.Single(f => f.TipoFormularioID == 20).Imagen);
            Assert.Equal("icon_evdaria.png", formularios.Single(f => f.TipoFormularioID == 25).Imagen);
            // The sync time is written to secure storage.
            Assert.NotNull(Telefono.AlmacenSeguro["fecha_sincronizacion"]);
        }

        [Fact]
        public void LaPaginaMuestraAlUsuarioYLosFormulariosDelViewModel()
        {
            IniciarSesion();
            var pagina = Esperar(() => Pantalla as MainPage);

            // The greeting label has two spans: the fixed "Hola, " and the user name, which is
            // bound later and so is waited for.
            var hola = Descendientes(pagina).OfType<Label>().Single(l => l.FormattedText?.Spans[0].Text == "Hola, ");
            Assert.Equal("inspector", Esperar(() => hola.FormattedText.Spans[1].Text));
            var formularios = Descendientes(pagina).OfType<CollectionView>().Single();
            // Seven forms are listed.
            Esperar(() => (formularios.ItemsSource as ICollection<Formulario>)?.Count == 7);
        }

        [Fact]
        public void ConLasTablasLlenasNoDescargaNada()
        {
            IniciarSesion();
            lock (Telefono.Dialogos) Telefono.Dialogos.Clear();
            // This catalog row exists only on the phone. If it is still there after a restart, the
            // catalogs were not downloaded again.
            new DBDataAccess<CatalogoGeneral>().Add(new CatalogoGeneral { TipoPregunta = "LOCAL", OpcionDescripcion = "SOLO EN EL TELEFONO" }).Wait();

            Iniciar();
            var vm = PaginaConVM<MainPageViewModel>();
            Esperar(() => vm.Forms?.Count > 0);

            Assert.False(SeMostro("Sincronización Catálogos"));
            Assert.Single(new DBDataAccess<CatalogoGeneral>().GetCatalogosByTipoPregunta("LOCAL").Result);
        }

        [Fact]
        public void LosFormulariosSeListanPorTipo()
        {
            var vm = IniciarSesion();
            vm.GetAvalaibleFormsCommand.Execute(null);

            var tipos = Almacen.Datos.Formularios.Select(f => f.TipoFormularioID).OrderBy(t => t);
            // The forms are listed in ascending order of form type.
            Assert.Equal(tipos, vm.Forms.Select(f => f.TipoFormularioID));
        }

        [Fact]
        public void AlAparecerDescargaLasOrdenesDeInspeccion()
        {
            IniciarSesion();

            // The lambda returns null until the orders table has rows, so the wait ends with the
            // downloaded list.
            var ordenes = Esperar(() => { var o = new DBDataAccess<OrdenInspeccion>().GetAll().Result; return o.Count > 0 ? o : null; });
            Assert.Equal(Almacen.Datos.Ordenes.Select(o => o.Codigo).OrderBy(c => c), ordenes.Select(o => o.Codigo).OrderBy(c => c));
            Assert.Equal(Almacen.Datos.Ordenes.Count(o => o.Programado), ordenes.Count(o => o.Programado));
        }

        [Fact]
        public void SincronizacionManualRecargaSoloLosCatalogos()
        {
            var vm = IniciarSesion();
            GuardarInspeccion();
            lock (Telefono.Dialogos) Telefono.Dialogos.Clear();

            // The first option reloads catalogs but keeps the saved inspection and reloads the
            // question count.
            Telefono.Respuestas.Enqueue("Únicamente, actualizar catálogos");
            vm.UpdateCatalogsManualCommand.Execute(null);

            Dialogo("Sincronización Catálogos");
            Assert.Single(new DBDataAccess<Inspeccion>().GetAll().Result);
            Assert.Equal(Almacen.Datos.Preguntas.Count, new DBDataAccess<PreguntaFormulario>().Count().Result);
        }

        [Fact]
        public void SincronizacionManualConfirmadaEliminaLasInspeccionesConRespuestasYFotos()
        {
            var vm = IniciarSesion();
            GuardarInspeccion();
            lock (Telefono.Dialogos) Telefono.Dialogos.Clear();

            Telefono.Respuestas.Enqueue("Actualizar catálogos y eliminar inspecciones");
            // The second option needs a confirming "SI" before the inspections, their answers and
            // their photos are deleted.
            Telefono.Respuestas.Enqueue("SI");
            vm.UpdateCatalogsManualCommand.Execute(null);

            Dialogo("Sincronización Catálogos");
            Assert.Equal("Desea actualizar catalogos y eliminar inspecciones?", Dialogo("Confirmación").Mensaje);
            Assert.Empty(new DBDataAccess<Inspeccion>().GetAll().Result);
            Assert.Empty(new DBDataAccess<Foto>().GetAll().Result);
            Assert.Empty(new DBDataAccess<PreguntaRespuesta>().GetAll().Result);
        }

        [Fact]
        public void SincronizacionManualCanceladaNoCambiaNada()
        {
            var vm = IniciarSesion();
            GuardarInspeccion();
            lock (Telefono.Dialogos) Telefono.Dialogos.Clear();

            // No choice is queued, so the action sheet closes with a null answer and nothing runs.
            vm.UpdateCatalogsManualCommand.Execute(null);

            Assert.Null(Dialogo("Actualizar Catálogos").Respuesta);
            Assert.False(SeMostro("Sincronización Catálogos"));
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            Assert.Single(new DBDataAccess<Inspeccion>().GetAll().Result);
        }

        [Fact]
        public void UnServidorQueFallaMuestraElError()
        {
            var vm = IniciarSesion();
            // Clearing the server tokens makes the catalog request fail with the authorization
            // message; the local tables keep their earlier counts.
            Almacen.Tokens.Clear();

            Telefono.Respuestas.Enqueue("Únicamente, actualizar catálogos");
            vm.UpdateCatalogsManualCommand.Execute(null);

            Assert.Contains("Authorization has been denied for this request.", Dialogo("Catálogos").Mensaje);
            Esperar(() => PopupNavigation.Instance.PopupStack.Count == 0);
            Assert.Equal(Almacen.Datos.Formularios.Count, new DBDataAccess<Formulario>().Count().Result);
            Assert.Equal(Almacen.Datos.Preguntas.Count, new DBDataAccess<PreguntaFormulario>().Count().Result);
            Assert.Equal(Almacen.Datos.Catalogos.Count, new DBDataAccess<CatalogoGeneral>().Count().Result);
        }

        /// <summary>
        /// Inserts an inspection of type 17 with one answer and one photo, and waits for the insert
        /// to finish. The yellow colour state is the one other tests expect for OFFLINE
        /// inspections.
        /// </summary>
        static void GuardarInspeccion() =>
            new DBDataAccess<Inspeccion>().Add(new Inspeccion
            {
                IdFormulario = 17, TipoFormulario = "CONTENEDORES BANANO", Fecha = DateTime.Now, ColorState = "#ffff61",
                PreguntaRespuestas = new List<PreguntaRespuesta> { new PreguntaRespuesta { IdPregunta = 1, Respuesta = "X" } },
                FotosInspeccion = new List<Foto> { new Foto { NombreImagen = "/tmp/foto.jpg" } }
            }).Wait();
    }
}
