/*
 * Initialize reads every stored order from the local database once, keeping only scheduled ones
 * when the Programado parameter is true. FiltrarOrdenes then rebuilds the bound list from that
 * copy whenever SearchText changes. Choosing an order stores it in OISelected and opens the
 * exporter popup. When the popup returns, OnNavigatedTo takes the exporter it passed back and
 * builds the form's parameters from FormSelected and OISelected, both still set from before. For
 * some form types, action sheets add a presentation and a product first.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ValnoTro.Data.Entities;
using ValnoTro.Data.Services;
using ValnoTro.Infrastructure.Services;
using ValnoTro.Infrastructure.ViewModels;
using ValnoTro.Popups;
using ValnoTro.Service;
using ValnoTro.Utils;
using Xamarin.Forms;

namespace ValnoTro.ViewModels
{
    /// <summary>
    /// Searches the inspection orders the home page stored, by code or client; only the scheduled
    /// ones when the form was opened as PROGRAMADOS. The chosen order goes on to the exporter
    /// search, and from there to the form.
    /// </summary>
    public class BuscarOrdenInspeccionPageViewModel : ViewModelBase
    {
        public readonly DBDataAccess<OrdenInspeccion> DBOrdenesInspeccion;

        public ICommand CloseCommand { get; set; }
        public ICommand SelectOICommand { get; set; }

        [Reactive] public ObservableCollection<OrdenInspeccion> OrdenesInspecciones { get; set; }
        [Reactive] public string LoadMessage { get; set; }

        public Formulario FormSelected { get; set; }
        public bool Programado { get; set; }
        public OrdenInspeccion OISelected { get; set; }

        /// <summary>
        /// This is the list after the Programado filter. FiltrarOrdenes only reads it, so clearing
        /// the search brings back every order.
        /// </summary>
        List<OrdenInspeccion> Ordenes = new List<OrdenInspeccion>();

        string searchText;
        public string SearchText
        {
            get => searchText;
            set
            {
                this.RaiseAndSetIfChanged(ref searchText, value);
                // Refilters on every set, even when the text is unchanged. Until Initialize has
                // loaded Ordenes, the list is empty and shows the no-orders message.
                FiltrarOrdenes();
            }
        }

        public BuscarOrdenInspeccionPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ApiService apiService, LoaderService loaderService, UserService userService) :
            base(navigationService, pageDialogService, apiService, loaderService, userService)
        {
            DBOrdenesInspeccion = new DBDataAccess<OrdenInspeccion>();

            CloseCommand = new Command(async () => { await NavigationService.GoBackAsync(); });

            SelectOICommand = new Command<OrdenInspeccion>(async (OrdenInspeccion Orden) =>
            {
                // Kept for OnNavigatedTo, which runs again when the exporter popup closes and
                // needs this order for the form's parameters.
                OISelected = Orden;
                await NavigationService.NavigateAsync(nameof(BuscadorExportadoraPagePopup));
            });
        }

        /// <summary>
        /// Prism does not wait for this async method, so the page can appear before the read
        /// completes. IsBusy is true until Ordenes is filled.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            FormSelected = parameters.GetValue<Formulario>("FormSelected");
            Programado = parameters.GetValue<bool>("Programado");

            IsBusy = true;
            var Lista = await DBOrdenesInspeccion.GetAll();
            // With Programado false, every stored order is kept. With true, only orders whose
            // Programado column is 1 remain.
            Ordenes = Programado ? Lista.Where(x => x.Programado).ToList() : Lista;
            IsBusy = false;
            FiltrarOrdenes();
        }

        /// <summary>
        /// The exporter search comes back with the chosen exporter; the form then opens in place of
        /// this search, for the chosen order. Forms 17, 19 and 20 first ask the presentation, and
        /// forms 17, 20 and 21 the product, which the form prefills; a cancelled choice stays here.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            var Exportadora = parameters.GetValue<string>("ExportadoraProcesada");
            // Null on first arrival, or when the returning page passes no exporter. In that case
            // nothing happens and the search stays open.
            if (Exportadora != null)
            {
                var Parametros = new NavigationParameters
                {
                    { "FormSelected", FormSelected },
                    { "OISelected", OISelected },
                    { "ExportadoraProcesada", Exportadora },
                    { "NuevoFormulario", true }
                };
                var Tipo = FormSelected.TipoFormularioID;
                // Example: a form whose type is ID_FORMULARIO_CONTENEDORES_BANANO passes both
                // checks. It asks for the presentation and then the product, adding
                // TipoPresentacion and ProductoContenedorBanano.
                if (Tipo == Utility.ID_FORMULARIO_CONTENEDORES_BANANO || Tipo == Utility.ID_FORMULARIO_CONTENEDORES_PLATANO || Tipo == Utility.ID_FORMULARIO_EMBARQUE_BANANO)
                {
                    var Presentacion = await Elegir("Tipo de Presentación", "MANOS", "CLUSTERS", "DEDOS");
                    if (Presentacion == null)
                        return;
                    Parametros.Add("TipoPresentacion", Presentacion);
                }
                if (Tipo == Utility.ID_FORMULARIO_CONTENEDORES_BANANO || Tipo == Utility.ID_FORMULARIO_EMBARQUE_BANANO || Tipo == Utility.ID_FORMULARIO_GANCHOS)
                {
                    var Producto = await Elegir("Producto", "BANANO", "PLATANO");
                    if (Producto == null)
                        return;
                    // The product goes under a different key for each of the three form types.
                    Parametros.Add(Tipo == Utility.ID_FORMULARIO_CONTENEDORES_BANANO ? "ProductoContenedorBanano" : Tipo == Utility.ID_FORMULARIO_EMBARQUE_BANANO ? "ProductoEmbarque" : "ProductoGanchos", Producto);
                }
                await NavigationService.NavigateAsync("../FormularioPage", Parametros);
            }
        }

        /// <summary>The option chosen in the action sheet, or null when it was cancelled.</summary>
        async Task<string> Elegir(string Titulo, params string[] Opciones)
        {
            // The cancel text is also the cancel button's label, and a null destroy button shows
            // none. Dismissing the sheet may give null or "Cancelar", and Elegir treats both as
            // cancelled.
            var Action = await PageDialogService.DisplayActionSheetAsync(Titulo, "Cancelar", null, Opciones);
            return string.IsNullOrEmpty(Action) || Action.Equals("Cancelar") ? null : Action;
        }

        void FiltrarOrdenes()
        {
            // The search ignores case and surrounding spaces. Example: " ab " matches code
            // "XAB-1". Empty text matches every order, since Contains("") is true. Null codes or
            // clients count as empty.
            var Texto = (SearchText ?? "").Trim().ToUpper();
            OrdenesInspecciones = new ObservableCollection<OrdenInspeccion>(Ordenes.Where(x =>
                (x.Codigo ?? "").ToUpper().Contains(Texto) || (x.Cliente ?? "").ToUpper().Contains(Texto)));
            // A new collection is assigned each time, and that assignment to the [Reactive]
            // property is what makes the list redraw.
            LoadMessage = OrdenesInspecciones.Count == 0 ? "No existen ordenes de inspeccion." : "";
        }
    }
}
