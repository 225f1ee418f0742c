/*
 * Drives the home screen: it lists the locally stored forms, keeps the form, question and general
 * catalogs filled from the API, refreshes inspection orders and routes a chosen form to
 * "BuscadorOI". Catalog sync has two paths through SyncCatalogos: the automatic one runs only when
 * any of the three local tables is empty, and the manual one asks the user and may first delete
 * every stored inspection. Both paths end in SyncCatalogosPreguntasRequestAsync, which downloads
 * all three catalogs together, then clears and refills the tables and rebuilds Forms. OnAppearing
 * fires the sync, the form read, the user-name read and the order refresh without awaiting them,
 * so they share Forms and the database concurrently.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using ValnoTro.Data.Entities;
using ValnoTro.Data.Services;
using ValnoTro.Infrastructure.Services;
using ValnoTro.Infrastructure.ViewModels;
using ValnoTro.Service;
using Prism.Services;
using System.Windows.Input;
using Xamarin.Forms;
using Prism.Navigation;
using Application = Xamarin.Forms.Application;
using ReactiveUI.Fody.Helpers;
using System.Threading.Tasks;
using Prism.AppModel;
using ValnoTro.Utils;

namespace ValnoTro.ViewModels
{
    public class MainPageViewModel : ViewModelBase, IPageLifecycleAware
    {
        public ICommand GetAvalaibleFormsCommand { get; set; }
        public ICommand UpdateCatalogsManualCommand { get; set; }
        public ICommand UpdateCatalogsCommand { get; set; }
        public ICommand MisInspeccionesCommand { get; set; }
        public ICommand GetUserNameCommand { get; set; }
        public ICommand GoToFormCommand { get; set; }
        public ICommand LogoutCommand { get; set; }
        public ICommand GetOrdenesInspeccionCommand { get; set; }

        [Reactive] public string UserName { get; set; }
        [Reactive] public string UltimaFechaSync { get; set; }

        [Reactive] public ObservableCollection<Formulario> Forms { get; set; }

        public readonly DBDataAccess<Formulario> DBDataAccessFormulario = new DBDataAccess<Formulario>();
        public readonly DBDataAccess<PreguntaFormulario> DBAccessPreguntaFormulario = new DBDataAccess<PreguntaFormulario>();
        public readonly DBDataAccess<Inspeccion> DBDataAccessInspeccion = new DBDataAccess<Inspeccion>();
        public readonly DBDataAccess<OrdenInspeccion> DBOrdenesInspeccion = new DBDataAccess<OrdenInspeccion>();
        public readonly DBDataAccess<CatalogoGeneral> DBCatalogoGeneral = new DBDataAccess<CatalogoGeneral>();

        public MainPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ApiService apiService, LoaderService loaderService, UserService userService) :
            base(navigationService, pageDialogService, apiService, loaderService, userService)
        {
            // The automatic path passes false, so it only syncs when a catalog table is empty; the
            // manual button passes true and goes through the action-sheet prompts.
            UpdateCatalogsCommand = new Command(async () => { await SyncCatalogos(false, ApiService, navigationService); });
            UpdateCatalogsManualCommand = new Command(async () => { await SyncCatalogos(true, apiService, navigationService); });

            MisInspeccionesCommand = new Command(async () =>
            {
                var navigationResult = await navigationService.NavigateAsync("MisInspeccionesPage");
                // A failed navigation shows the user nothing; only Debugger.Break is called.
                if (!navigationResult.Success)
                {
                    Debugger.Break();
                }
            });

            GetAvalaibleFormsCommand = new Command(async () =>
            {
                try
                {
                    loaderService.setNavigationService(navigationService);
                    List<Formulario> Formularios = await DBDataAccessFormulario.GetAll();

                    // Sorted ascending by TipoFormularioID, e.g. forms with IDs 3, 1, 2 appear as
                    // 1, 2, 3.
                    Forms = new ObservableCollection<Formulario>(Formularios.ToList().OrderBy(c => c.TipoFormularioID));
                }
                catch (Exception ex)
                {
                    await pageDialogService.DisplayAlertAsync("Error - Sincronizado", "Ocurrio un error: " + ex.Message, "OK");
                }
            });

            GoToFormCommand = new Command<Formulario>(async (Formulario FormSelected) =>
            {
                var Action = await pageDialogService.DisplayActionSheetAsync(FormSelected.NombreFormulario, "Cancelar", null, "TODOS", "PROGRAMADOS");
                if (Action != null && !Action.Equals("") && !Action.Equals("Cancelar"))
                {
                    List<PreguntaFormulario> PreguntasNavigate = await DBDataAccessFormulario.GetByIDFormulario(FormSelected.TipoFormularioID);
                    // Zero questions for the form type means the catalogs have not been synced, so
                    // an alert is shown instead of navigating.
                    if (PreguntasNavigate.Count != 0)
                    {
                        NavigationParameters NavigationParameters = new NavigationParameters();
                        NavigationParameters.Add("FormSelected", FormSelected);
                        NavigationParameters.Add("Programado", Action == "PROGRAMADOS");
                        var navigationResult = await navigationService.NavigateAsync("BuscadorOI", NavigationParameters);
                        if (!navigationResult.Success)
                        {
                            Debugger.Break();
                        }
                    }
                    else
                    {
                        await pageDialogService.DisplayAlertAsync(FormSelected.NombreFormulario, FormSelected.NombreFormulario + ", no contiene preguntas. Sincronice catalogos. ", "OK");
                    }
                }
            });

            GetUserNameCommand = new Command(async () =>
            {
                UserName = await UserService.GetUserName();
                // Re-run after a successful sync so the displayed last-sync date picks up the
                // value just saved.
                UltimaFechaSync = await UserService.GetFechaAsync();
            });

            LogoutCommand = new Command(async () => { await userService.CerrarSession(); });

            GetOrdenesInspeccionCommand = new Command(async () =>
            {
                try
                {
                    // If the download throws, the catch returns before DeleteAll, so the stored
                    // orders stay; the error is not shown to the user.
                    List<OrdenInspeccion> OrdenesInspeccion = await ApiService.GetOrdenesInspeccion(VersionNumber);
                    // Delete precedes insert, so a failure in AddAll leaves the orders table empty
                    // until the next refresh.
                    await DBOrdenesInspeccion.DeleteAll();
                    await DBOrdenesInspeccion.AddAll(OrdenesInspeccion);
                }
                catch (Exception ex)
                {
                    return;
                }
            });
        }

        public override void Initialize(INavigationParameters parameters)
        {
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Example of the automatic path: counts of 5 forms, 0 questions and 12 general catalogs
        /// trigger a full sync because one table is empty; 5, 40, 12 do nothing.
        /// </summary>
        public async Task SyncCatalogos(bool ActualizadoManualBotonAction, ApiService api, INavigationService NavigationService)
        {
            if (ActualizadoManualBotonAction)
            {
                string Actualizar = await PageDialogService.DisplayActionSheetAsync("Actualizar Catálogos", "Cancelar", null, "Únicamente, actualizar catálogos", "Actualizar catálogos y eliminar inspecciones");
                // A null or empty result (sheet dismissed) or "Cancelar" ends the manual path
                // without syncing.
                if (!string.IsNullOrEmpty(Actualizar) && !Actualizar.Equals("Cancelar"))
                {
                    if (Actualizar.Equals("Actualizar catálogos y eliminar inspecciones"))
                    {
                        if (await PageDialogService.DisplayAlertAsync("Confirmación", "Desea actualizar catalogos y eliminar inspecciones?", "SI", "NO"))
                        {
                            // Inspections are deleted before the download starts, so they are gone
                            // even if the sync then fails; a false result from DeleteAll does not
                            // stop the sync.
                            if (!await DBDataAccessInspeccion.DeleteAll())
                            {
                                Debugger.Break();
                            }

                            await SyncCatalogosPreguntasRequestAsync(api, NavigationService);
                        }
                    }
                    else
                    {
                        await SyncCatalogosPreguntasRequestAsync(api, NavigationService);
                    }
                }
            }
            else
            {
                int CountListFormulario = await DBDataAccessFormulario.Count();
                int CountListPreguntasFormulario = await DBAccessPreguntaFormulario.Count();
                int CountListCatalogoGeneral = await DBCatalogoGeneral.Count();
                if (CountListFormulario == 0 || CountListPreguntasFormulario == 0 || CountListCatalogoGeneral == 0)
                {
                    await SyncCatalogosPreguntasRequestAsync(api, NavigationService);
                }
            }
        }

        public async Task SyncCatalogosPreguntasRequestAsync(ApiService api, INavigationService NavigationService)
        {
            try
            {
                // Hidden in the finally block, so the loader closes on success and on any
                // exception.
                await Loader.Show("Obteniendo Catálogos. Este proceso puede tomar unos minutos...");

                var Tasks = new List<Task>();
                var formulariosTask = api.GetFormularios(VersionNumber);
                var preguntasFormulariosTask = api.GetPreguntaFormularios(VersionNumber);
                var catalogoGeneralTask = api.GetCatalogosGenerales(VersionNumber);

                Tasks.Add(formulariosTask);
                Tasks.Add(preguntasFormulariosTask);
                Tasks.Add(catalogoGeneralTask);

                // The three downloads run at the same time. If any one faults, WhenAll rethrows,
                // nothing is deleted or inserted and the catch shows the message.
                await Task.WhenAll(Tasks);

                // Local catalogs are cleared only once all three downloads have arrived, so a
                // failed request leaves the stored ones in place.
                await DBAccessPreguntaFormulario.DeleteAll();
                await DBDataAccessFormulario.DeleteAll();
                await DBCatalogoGeneral.DeleteAll();

                // Reading Result does not block here, because WhenAll above has already completed
                // all three tasks.
                var formularios = formulariosTask.Result;
                var preguntasFormularios = preguntasFormulariosTask.Result;
                var catalogoGeneral = catalogoGeneralTask.Result;

                // The three inserts run in parallel on thread-pool threads; the tables were
                // already emptied, so if one insert throws, the others may still have filled their
                // tables and the catch reports the error.
                await Task.WhenAll(new List<Task>
                {
                    Task.Run(async () => { 
                        // Reassigned because SetImagesForm returns a new sorted list; Forms below
                        // is built from it.
                        formularios = SetImagesForm(formularios);
                        await DBDataAccessFormulario.AddAll(formularios); 
                    }),
                    Task.Run(async () => { await DBAccessPreguntaFormulario.AddAll(preguntasFormularios); }),
                    Task.Run(async () => { await DBCatalogoGeneral.AddAll(catalogoGeneral); }),
                });

                // Replaces whatever GetAvalaibleFormsCommand loaded, so the list reflects the
                // freshly synced forms.
                Forms = new ObservableCollection<Formulario>(formularios.ToList().OrderBy(c => c.TipoFormularioID));

                // The sync date is saved only when every step above succeeded.
                await UserService.SaveFechaSync();

                await PageDialogService.DisplayAlertAsync("Sincronización Catálogos", "Catálogos sincronizados correctamente.", "OK");
                GetUserNameCommand.Execute(null);
            }
            catch (Exception ex)
            {
                await PageDialogService.DisplayAlertAsync("Catálogos", "Ocurrio un error. : " + ex.Message, "OK");
            }
            finally
            {
                await Loader.Hide();
            }
        }

        /// <summary>
        /// On each appearance, UpdateCatalogsCommand may start a sync while
        /// GetAvalaibleFormsCommand reads forms from the database, and the inspection orders are
        /// downloaded again. These commands are not awaited, so they overlap.
        /// </summary>
        public void OnAppearing()
        {
            UpdateCatalogsCommand.Execute(null);
            GetUserNameCommand.Execute(null);
            GetAvalaibleFormsCommand.Execute(null);
            GetOrdenesInspeccionCommand.Execute(null);
        }

        public void OnDisappearing()
        {

        }

        /// <summary>
        /// Sets Imagen in place on each element of the passed list by TipoFormularioID, with
        /// unmatched IDs getting "icon_evdaria.png", then returns a separate list sorted by that
        /// ID; e.g. a form whose ID equals ID_FORMULARIO_GANCHOS gets "banana_icon.png".
        /// </summary>
        public List<Formulario> SetImagesForm(List<Formulario> Formularios)
        {
            Formularios.ForEach(c =>
            {
                if(c.TipoFormularioID == Utility.ID_FORMULARIO_CONTENEDORES_BANANO || c.TipoFormularioID == Utility.ID_FORMULARIO_CONTENEDORES_PLATANO)
                {
                    c.Imagen = "ic_container_full.png";
                }else if (c.TipoFormularioID == Utility.ID_FORMULARIO_EMBARQUE_BANANO)
                {
                    c.Imagen = "truck_icon.png";
                }else if (c.TipoFormularioID == Utility.ID_FORMULARIO_GANCHOS)
                {
                    c.Imagen = "banana_icon.png";
                }else if (c.TipoFormularioID == Utility.ID_FORMULARIO_VACIOS || c.TipoFormularioID == Utility.ID_FORMULARIO_CHECKPOINT_FULL)
                {
                    c.Imagen = "container_icon.png";
                }
                else
                {
                    c.Imagen = "icon_evdaria.png";
                }
            });

            return Formularios.OrderBy(c => c.TipoFormularioID).ToList();
        }
    }
}
