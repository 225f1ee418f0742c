/*
 * Backs a page that lists locally stored inspections and lets the user filter them by form type
 * and send state, delete one, open it in the form page or view its photos. Initialize fills the
 * list and the three filter pickers. The list is reloaded on appearing, on a true "Refresh"
 * navigation parameter, after a delete, after filters are cleared, and whenever an upload-success
 * message arrives. Each reload reads every stored inspection, applies the current picker
 * selections and replaces MisInspecciones with a new collection, so picker Ids and the query's
 * comparisons must agree.
 */
using Prism.AppModel;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using ValnoTro.Infrastructure.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static ValnoTro.CustomAppModels.CustomModels;
using ValnoTro.Data.Entities;
using ValnoTro.Data.Services;
using ValnoTro.Infrastructure.ViewModels;
using ValnoTro.Infrastructure.Views;
using static ValnoTro.Models.Models;
using ValnoTro.Service;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ReactiveUI.Fody.Helpers;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Windows.Input;
using Syncfusion.SfAutoComplete.XForms;





#nullable enable
namespace ValnoTro.ViewModels
{
    public class MisInspeccionesPageViewModel : ViewModelBase, IPageLifecycleAware
    {
        #region coleccions
        /// <summary>
        /// Replaced with a new collection on every load rather than edited in place; the reactive
        /// setter is what tells bound views the list changed.
        /// </summary>
        [ReactiveAttribute] public ObservableCollection<Inspeccion> MisInspecciones { get; set; }

        [ReactiveAttribute] public PickerData? TiposFormularios { get; set; }
        /// <summary>
        /// Null means no form-type filter; otherwise its Id is matched against each inspection's
        /// IdFormulario.
        /// </summary>
        [ReactiveAttribute] public ItemPicker TipoFormularioSelected { get; set; }

        [ReactiveAttribute] public PickerData? Productores { get; set; }
        /// <summary>
        /// Set through the picker but not read by the load query, so choosing a producer does not
        /// change the list.
        /// </summary>
        [ReactiveAttribute] public ItemPicker ProductoresSelected { get; set; }

        [ReactiveAttribute] public PickerData? TiposEstadosEnvio { get; set; }
        /// <summary>
        /// Null means no send-state filter; Id 2 keeps synchronized inspections and any other Id
        /// keeps unsynchronized ones.
        /// </summary>
        [ReactiveAttribute] public ItemPicker TipoEstadoEnvioSelected { get; set; }

        #endregion
        #region commands
        public ICommand LoadInspeccionesCommand { get; set; }
        public ICommand EliminarInspeccionCommand { get; set; }
        public ICommand VerDetalleInspeccionCommand { get; set; }
        public ICommand LoadFilterPickersCommand { get; set; }
        public ICommand VerFotosSincronizadasCommand { get; set; }
        public ICommand CleanFiltersCommand { get; set; }

        #endregion

        #region servicios


        public readonly DBDataAccess<Inspeccion> DBServiceInspecciones; 

        public readonly DBDataAccess<Formulario> DBAccessFormularios; 
        public readonly DBDataAccess<Foto> DBServiceFotos; 

        #endregion

        public MisInspeccionesPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ApiService apiService, LoaderService loaderService, UserService userService) :
            base(navigationService, pageDialogService, apiService, loaderService, userService)
        {
            // Each view model creates its own data-access objects instead of receiving them
            // through the constructor.
            DBServiceInspecciones = new DBDataAccess<Inspeccion>();
            DBAccessFormularios = new DBDataAccess<Formulario>();
            DBServiceFotos = new DBDataAccess<Foto>();

            LoadInspeccionesCommand = new Command(async () => { await LoadInspeccionesAsync(); });

            LoadFilterPickersCommand = new Command(async () =>
            {
                // The form list is awaited first; the two synchronous pickers follow and do not
                // depend on it.
                await PopulateFormsAsync();
                PopulateEstadoEnvios();
                PopulateProductores();
            });

            CleanFiltersCommand = new Command(() =>
            {
                // These are the only two selections the load query reads, so clearing them and
                // reloading shows every stored inspection.
                TipoFormularioSelected = null;
                TipoEstadoEnvioSelected = null;
                LoadInspeccionesCommand.Execute(null);
            });

            EliminarInspeccionCommand = new Command<Inspeccion>(async (Inspeccion InspeccionEliminar) =>
            {
                // DisplayAlertAsync returns true only for the accept button "SI"; choosing "NO"
                // leaves the database and the list untouched.
                if (await PageDialogService.DisplayAlertAsync("Confirmación", "Desea eliminar la inspeccion?", "SI", "NO"))
                {
                    await DBServiceInspecciones.EliminarInspeccion(InspeccionEliminar);
                    // Reloading after the awaited delete removes the inspection from
                    // MisInspecciones.
                    LoadInspeccionesCommand.Execute(null);
                }
            });

            // The form needs the inspection with its answers and photos, and saving it replaces it.
            // Its saved product goes under the keys the form reads the product from.
            VerDetalleInspeccionCommand = new Command<Inspeccion>(async (Inspeccion InspeccionVer) =>
            {
                // The list item is used only to look up the stored record; the loaded copy is what
                // the form receives.
                var InspeccionCargada = await DBServiceInspecciones.GetInspeccion(InspeccionVer);
                await NavigationService.NavigateAsync("FormularioPage", new NavigationParameters
                {
                    { "InspeccionCargada", InspeccionCargada },
                    { "NuevoFormulario", false },
                    { "ProductoContenedorBanano", InspeccionCargada.Producto },
                    { "ProductoEmbarque", InspeccionCargada.Producto },
                    { "ProductoGanchos", InspeccionCargada.Producto }
                });
            });

            VerFotosSincronizadasCommand = new Command<Inspeccion>(async (Inspeccion InspeccionVer) =>
            {
                // Photos are looked up by the inspection's Id at navigation time and passed along
                // with ShowBotonEnvioIndividual set to true.
                await NavigationService.NavigateAsync("FotosInspeccionPage", new NavigationParameters
                {
                    { "Fotos", DBServiceFotos.GetFotosByInspeccion(InspeccionVer.Id) },
                    { "ShowBotonEnvioIndividual", true }
                });
            });

            // The message payloads are ignored; any successful photo or inspection upload just
            // triggers a full reload.
            MessagingCenter.Subscribe<ApiService, InspeccionFotoActualizado>(this, "SuccessUploadPhoto", (Sender, Item) => LoadInspeccionesCommand.Execute(null));
            MessagingCenter.Subscribe<HttpTransferHelper, Inspeccion>(this, "SuccessUploadInspeccion", (Sender, Item) => LoadInspeccionesCommand.Execute(null));
        }
        #region metodos

        private async Task PopulateFormsAsync()
        {
            try
            {
                // A null result leaves TiposFormularios as it was, while an empty list produces an
                // empty picker.
                var Forms = await DBAccessFormularios.GetAll();
                if (Forms != null)
                {
                    var Items = new List<ItemPicker>();
                    Forms.ForEach(x =>
                    {
                        var NewItem = new ItemPicker();
                        // The picker Id is the form type ID, which the load query compares to each
                        // inspection's IdFormulario.
                        NewItem.Id = x.TipoFormularioID;
                        NewItem.TextoCorto = x.NombreFormulario;
                        NewItem.TextoLargo = x.NombreFormulario;
                        Items.Add(NewItem);
                    });
                    TiposFormularios = new PickerData(Items);

                }
            }
            catch (Exception ex)
            {
                // Any failure reading forms ends here, so this picker keeps its previous value and
                // the caller still fills the other two pickers.
                await PageDialogService.DisplayAlertAsync("Formularios", "Ocurrio un error, al cargar tipos de formularios", "OK");
            }

        }
        private void PopulateEstadoEnvios()
        {
            var ListaTemp = new List<ItemPicker>();
            // Ids 1 and 2 line up with LoadInspeccionesAsync, which treats Id 2 as synchronized
            // and anything else as pending.
            ItemPicker TipoPendientes = new ItemPicker(1, "PENDIENTES DE ENVIO", "PENDIENTES DE ENVIO");
            ItemPicker TipoSincronizadas = new ItemPicker(2, "SINCRONIZADAS EN EL SISTEMA", "SINCRONIZADAS EN EL SISTEMA");
            ListaTemp.Add(TipoPendientes);
            ListaTemp.Add(TipoSincronizadas);
            TiposEstadosEnvio = new PickerData(ListaTemp);

        }
        private void PopulateProductores()
        {
            var ListaTmp = new List<ItemPicker>();
            // Builds fifteen numbered entries: for i = 0 the item gets Id 1 and TextoCorto "1", up
            // to Id 15 and "15"; TextoLargo is not set.
            for (int i = 0; i < 15; i++)
            {
                ListaTmp.Add(new ItemPicker());
                ListaTmp[i].Id = i + 1;
                ListaTmp[i].TextoCorto = (i + 1).ToString();
            }
            Productores = new PickerData(ListaTmp);

        }


        #endregion


        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // Neither command is awaited, so Initialize returns before the list or the pickers
            // have finished loading.
            LoadInspeccionesCommand.Execute(null);
            LoadFilterPickersCommand.Execute(null);
        }

        #region metodos de life cycle page



        public void OnAppearing()
        {
            // Task.Run queues the reload on a thread-pool thread, so OnAppearing returns without
            // waiting for it.
            Task.Run(() => //// solo refrescar el listview de inspecciones 
            {
                LoadInspeccionesCommand.Execute(null);
               
            });
        }

        public void OnDisappearing()
        {
        }


        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // A missing "Refresh" key reads as false, so only a navigation that passes it as true
            // triggers a reload here.
            if (parameters.GetValue<bool>("Refresh"))
            {
                LoadInspeccionesCommand.Execute(null);
            }
        }

        public override void Destroy()
        {
            // These calls must use the same sender types and message names as the constructor's
            // Subscribe calls, or this view model stays subscribed.
            MessagingCenter.Unsubscribe<ApiService, InspeccionFotoActualizado>(this, "SuccessUploadPhoto");
            MessagingCenter.Unsubscribe<HttpTransferHelper, Inspeccion>(this, "SuccessUploadInspeccion");
        }

        #endregion

        #region Rx.Net points

        public async Task LoadInspeccionesAsync()
        {
            try
            {
                // Sorted newest first by Fecha, and the query is deferred: it runs again when the
                // ObservableCollection copies it, so ordering happens at that point. The chosen form
                // type and send state (1 pending, 2 synchronized) filter the list.
                var InspeccionesSE = (await DBServiceInspecciones.GetAll())
                    .Where(x => TipoFormularioSelected == null || x.IdFormulario == TipoFormularioSelected.Id)
                    .Where(x => TipoEstadoEnvioSelected == null || x.InspeccionSincronizada == (TipoEstadoEnvioSelected.Id == 2))
                    .OrderByDescending(x => x.Fecha); 
                // Every inspection whose ColorState is not "#ffff61" gets isNotSync set to false;
                // those with that color keep whatever value they already had.
                InspeccionesSE.ForEach(async c =>           //// para que la inspeccion si esta en estado de sincronizada no tenga el boton de enviar
                {
                    if (c.ColorState != "#ffff61") 
                    {
                        c.isNotSync = false;
                    }
                });
                // The new collection is assigned in one step, so the bound list is swapped rather
                // than emptied and refilled.
                MisInspecciones = new ObservableCollection<Inspeccion>(InspeccionesSE);
            }
            catch (Exception ex)
            {
                // On failure MisInspecciones keeps its previous list and the user only sees this
                // alert.
                await PageDialogService.DisplayAlertAsync("Inspecciones", "Ocurrio un error, al cargar las inspecciones", "OK");
            }
        }
        #endregion
    }
}
