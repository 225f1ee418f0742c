using System.Linq;
using Emulador;
using Rg.Plugins.Popup.Services;
using ValnoTro.Popups;
using ValnoTro.ViewModels;
using ValnoTro.Views;
using Xamarin.Forms;
using Xunit;

namespace ValnoTro.Tests
{
    public class OrdenTests : PruebaApp
    {
        [Fact]
        public void TodosListaCadaOrdenDelFormularioElegido()
        {
            var buscador = BuscarOrden(IniciarSesion(), 24);

            Assert.Equal(new[] { "Cancelar", null, "TODOS", "PROGRAMADOS" }, Dialogo("CHECKPOINT LLENO").Botones);
            Assert.IsType<BuscadorOrdenInspeccionPage>(Pantalla);
            Assert.Equal(24, buscador.FormSelected.TipoFormularioID);
            Assert.False(buscador.Programado);
            Assert.Equal(Almacen.Datos.Ordenes.Count, buscador.OrdenesInspecciones.Count);
        }

        [Fact]
        public void ProgramadosListaSoloLasOrdenesProgramadas()
        {
            var buscador = BuscarOrden(IniciarSesion(), 24, "PROGRAMADOS");

            Assert.True(buscador.Programado);
            // Codes are sorted on both sides so the comparison ignores the order in which the app
            // lists them.
            Assert.Equal(Almacen.Datos.Ordenes.Where(o => o.Programado).Select(o => o.Codigo).OrderBy(c => c),
                buscador.OrdenesInspecciones.Select(o => o.Codigo).OrderBy(c => c));
        }

        [Fact]
        public void UnFormularioSinPreguntasAvisaYNoAbreLaBusqueda()
        {
            var inicio = IniciarSesion();
            Telefono.Respuestas.Enqueue("TODOS");
            inicio.GoToFormCommand.Execute(inicio.Forms.Single(f => f.TipoFormularioID == 25));

            Assert.Contains("no contiene preguntas", Dialogo("CHECKPOINT CAMPO", alerta: true).Mensaje);
            Assert.IsType<MainPage>(Pantalla);
        }

        [Fact]
        public void LaBusquedaFiltraPorCodigoYPorClienteYAvisaCuandoNoHayOrdenes()
        {
            var buscador = BuscarOrden(IniciarSesion(), 24);

            buscador.SearchText = "0503";
            Assert.Equal("OI-2026-0503", Assert.Single(buscador.OrdenesInspecciones).Codigo);
            // A lowercase fragment finds the uppercase client name, so the filter is expected to
            // ignore case.
            buscador.SearchText = "frutera";
            Assert.Equal("FRUTERA DEL LITORAL CIA. LTDA.", Assert.Single(buscador.OrdenesInspecciones).Cliente);
            buscador.SearchText = "no existe";
            Assert.Empty(buscador.OrdenesInspecciones);
            Assert.Equal("No existen ordenes de inspeccion.", buscador.LoadMessage);
        }

        [Fact]
        public void CerrarVuelveAlInicio()
        {
            var buscador = BuscarOrden(IniciarSesion(), 24);
            buscador.CloseCommand.Execute(null);

            Esperar(() => Pantalla is MainPage);
        }

        [Fact]
        public void CancelarLaExportadoraVuelveALaBusqueda()
        {
            var buscador = BuscarOrden(IniciarSesion(), 24);
            buscador.SelectOICommand.Execute(buscador.OrdenesInspecciones.First());
            var exportadoras = PaginaConVM<BuscadorExportadoraPagePopupViewModel>();
            exportadoras.CancelarCommand.Execute(null);

            Esperar(() => PopupNavigation.Instance.PopupStack.Count == 0);
            Assert.IsType<BuscadorOrdenInspeccionPage>(Pantalla);
        }

        [Fact]
        public void ElegirOrdenYExportadoraAbreElFormularioConSusDatos()
        {
            var formulario = AbrirFormulario(24, "OI-2026-0502", "AGRICOLA DEL PACIFICO S.A.");

            Assert.IsType<FormularioPage>(Pantalla);
            Assert.Equal("CHECKPOINT LLENO", formulario.Title);
            Assert.Equal("OI-2026-0502", formulario.OICodigo);
            // The client comes from order 0502, while the exporter is the one picked in the popup.
            Assert.Equal("FRUTERA DEL LITORAL CIA. LTDA.", formulario.OICliente);
            Assert.Equal("AGRICOLA DEL PACIFICO S.A.", formulario.ExportadoraSolicitante);
            Assert.True(formulario.NuevoFormulario);
            var pila = Application.Current.MainPage.Navigation.NavigationStack;
            // Only MainPage and the form remain, so the search page is expected to leave the stack
            // once the form opens.
            Assert.Equal(new[] { typeof(MainPage), typeof(FormularioPage) }, pila.Select(p => p.GetType()));
        }
    }
}
