/*
 * Starts the Prism app, registers its pages and services with the container, and keeps the local
 * database and device notifications in step with background uploads. On first start a token check
 * picks whether the stack begins at MainPage or LoginPage, each wrapped in the page registered as
 * Nav. OnStart subscribes four MessagingCenter handlers, and in this file they are the only
 * writers through the three DBDataAccess fields. They update stored inspections and photos as
 * upload messages arrive and show local notifications: id 100 for errors and per-photo progress,
 * id 102 for finished syncs. OnResume repeats the lifecycle step but not the subscriptions.
 */
using Prism;
using Prism.Ioc;
using ValnoTro.ViewModels;
using ValnoTro.Views;
using ValnoTro.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Essentials;
using System;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;
using ValnoTro.Data.Services;
using Syncfusion.Licensing;
using System.Diagnostics;
using ValnoTro.Data.Entities;
using Prism.Navigation;
using Prism.DryIoc;
using ValnoTro.Infrastructure.Services;
using ValnoTro.Infrastructure.ViewModels;
using ValnoTro.Infrastructure.Views;
using ValnoTro.Popups;
using Prism.Plugin.Popups;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using ValnoTro.Data;
using ValnoTro.Service;
using ValnoTro.Infrastructure.Extensions;
using Plugin.LocalNotification;
using Plugin.LocalNotification.AndroidOption;
using static ValnoTro.Models.Models;
using static ValnoTro.Data.Entities.Enums;
using System.Linq;

namespace ValnoTro
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : PrismApplication
    {
        /// <summary>
        /// One data-access object per entity, created with the App instance and shared by the
        /// message handlers in OnStart.
        /// </summary>
        public readonly DBDataAccess<Inspeccion> DBServiceInspecciones = new DBDataAccess<Inspeccion>();
        public readonly DBDataAccess<Formulario> DBAccessFormularios = new DBDataAccess<Formulario>();
        public readonly DBDataAccess<Foto> DBServiceFotos = new DBDataAccess<Foto>();

        /// <summary>
        /// True only while the root is a NavigationPage whose current page is FormularioPage; any
        /// other root, including none before OnInitialized navigates, gives false.
        /// </summary>
        public bool PromptToConfirmExit
        {
            get
            {
                var result = false;
                if (MainPage is NavigationPage navigationPage)
                {
                    if (navigationPage.CurrentPage is FormularioPage)
                        result = true;
                    else
                        result = false;
                }
                return result;
            }
        }

        public App(IPlatformInitializer initializer) : base(initializer) { }

        protected override async void OnInitialized()
        {
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
            InitializeComponent();

            // Built directly with NavigationService and a null second argument, so this instance
            // does not come from the UserService registration in RegisterTypes.
            var userService = new UserService(NavigationService, null);
            var isValid = await userService.HasValidToken();

            INavigationResult result;

            // The leading slash makes each URI absolute and replaces the whole stack; Nav is the
            // NavigationPage name registered below, so MainPage or LoginPage becomes its root, the
            // shape PromptToConfirmExit tests for.
            if (isValid)
                result = await NavigationService.NavigateAsync("/Nav/MainPage");
            else
                result = await NavigationService.NavigateAsync("/Nav/LoginPage");

            // A failed navigation is not retried; the only reaction is a Debugger.Break call.
            if (!result.Success)
                Debugger.Break();
        }

        /// <summary>
        /// Every page is registered under the name its callers navigate by; popup pages go on the
        /// popup stack. LoaderService is shared, so hiding removes the loader any view model showed.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Needed so the popup pages registered at the end are pushed on the popup stack rather
            // than the navigation stack.
            containerRegistry.RegisterPopupNavigationService();
            containerRegistry.RegisterSingleton<LoaderService>();
            // Transient registrations: each Resolve, as in HandleLifeCycle, yields a new
            // UserService or ApiService.
            containerRegistry.Register<UserService>();
            containerRegistry.Register<ApiService>();

            // Registered under Nav, the first segment of both startup URIs.
            containerRegistry.RegisterForNavigation<NavigationPage>("Nav");
            containerRegistry.RegisterForNavigation<LoginPage, LoginPageViewModel>();
            containerRegistry.RegisterForNavigation<MainPage, MainPageViewModel>();
            containerRegistry.RegisterForNavigation<MisInspeccionesPage, MisInspeccionesPageViewModel>();
            containerRegistry.RegisterForNavigation<FormularioPage, FormularioPageViewModel>();
            containerRegistry.RegisterForNavigation<FotosInspeccionPage, FotosInspeccionPageViewModel>();
            // These two are reached by the names BuscadorOI and RespuestaModal; the other pages
            // are reached by their type name.
            containerRegistry.RegisterForNavigation<BuscadorOrdenInspeccionPage, BuscarOrdenInspeccionPageViewModel>("BuscadorOI");
            containerRegistry.RegisterForNavigation<RespuestaPopup, RespuestaPopupViewModel>("RespuestaModal");
            containerRegistry.RegisterForNavigation<BuscadorExportadoraPagePopup, BuscadorExportadoraPagePopupViewModel>();
            containerRegistry.RegisterForNavigation<LoaderPopup, LoaderPopupViewModel>();
        }

        protected override async void OnStart()
        {
            // Awaited first, so the handlers below are subscribed only after it completes.
            await HandleLifeCycle();
            // Subscriptions are keyed by sender type, argument type and message name, with App as
            // subscriber; they are made only in OnStart, so a resume adds no duplicates. The
            // string argument is ignored, and id 100 replaces any upload progress notification.
            MessagingCenter.Subscribe<HttpTransferHelper, string>(this, "ErrorUploadInspeccion", async (View, item) =>
            {
                var notification = new NotificationRequest
                {
                    NotificationId = 100,
                    Title = "Vigía Campo",
                    Description = $"Ocurrio un error al enviar la inspeccion. Verifique que cuenta con conexion a internet.",
                    CategoryType = NotificationCategoryType.Error
                };
                await NotificationCenter.Current.Show(notification);
            });



            // Looks up the stored copy of the photo in the message; when found, clears its busy
            // flag and takes the sync flag and color from the message, and when not found nothing
            // is written.
            MessagingCenter.Subscribe<HttpTransferHelper, Data.Entities.Foto>(this, "FinishIndividualFoto", async (View, Foto) =>
            {
                Foto fotoFound = DBServiceFotos.GetFoto(Foto);
                if (fotoFound != null)
                {
                    fotoFound.IsBusyUploading = false;
                    fotoFound.FotoSincronizada = Foto.FotoSincronizada;
                    fotoFound.ColorState = Foto.ColorState;
                    await DBServiceFotos.Update(fotoFound);
                }
            });
            MessagingCenter.Subscribe<HttpTransferHelper, Data.Entities.Inspeccion>(this, "SuccessUploadInspeccion", async (View, Item) =>
            {
                // A stored inspection is marked sent along with each of its photos; if none is
                // stored, the message item only supplies the text and nothing is saved.
                var inspeccionFound = await DBServiceInspecciones.GetInspeccion(Item);
                if (inspeccionFound != null)
                {
                    inspeccionFound.InspeccionSincronizada = true;
                    inspeccionFound.ColorState = "#bcf5bc";
                    inspeccionFound.Estado = "ENVIADA";
                    inspeccionFound.FotosInspeccion.ForEach(x => x.InspeccionSincronizada = true);
                    await DBServiceInspecciones.Update(inspeccionFound);
                }
                else
                    inspeccionFound = Item;
                var description = "";
                var title = "";
                // For example TipoFormulario A with description B gives "La inspección de A (B),
                // ha terminado de sincronizarse"; an empty description drops the parentheses.
                if (string.IsNullOrEmpty(inspeccionFound.DescripcionInspeccion))
                    description = $"La inspección de {inspeccionFound.TipoFormulario}, ha terminado de sincronizarse";
                else
                    description = $"La inspección de {inspeccionFound.TipoFormulario} ({inspeccionFound.DescripcionInspeccion}), ha terminado de sincronizarse";
                var fotos = DBServiceFotos.GetFotosByInspeccion(Item.Id);

                // Only the Final and Progreso stages get a title; any other stage leaves it empty.
                if (inspeccionFound.IdEtapa == (long)EtapaInspeccion.Final)
                    title = "Inspección Sincronizada - Version: FINAL - Vigía Campo";
                else if (inspeccionFound.IdEtapa == (long)EtapaInspeccion.Progreso)
                    title = "Inspección Sincronizada - Version: PRELIMINAR - Vigía Campo";
                var notification = new NotificationRequest
                {
                    NotificationId = 102,
                    Title = title,
                    Description = description,
                    CategoryType = NotificationCategoryType.Event,
                    Android =
                    {
                        IsProgressBarIndeterminate = false,
                        AutoCancel = false,
                        VisibilityType = AndroidVisibilityType.Public,
                        Priority = NotificationPriority.High
                    },
                };
                // Shown only when the message item carries no photos, null or empty; with photos,
                // SuccessUploadPhoto shows the completion notice once the sent count reaches the
                // total.
                if (Item.FotosInspeccion == null)
                {
                    await NotificationCenter.Current.Show(notification);
                }
                else if (Item.FotosInspeccion.Count() == 0)
                {
                    await NotificationCenter.Current.Show(notification);
                }
            });
            // Sent by ApiService after each photo upload; a null payload is ignored.
            MessagingCenter.Subscribe<ApiService, Models.Models.InspeccionFotoActualizado>(this, "SuccessUploadPhoto", async (View, Item) =>
            {
                if (Item != null)
                {
                    var InspeccionSearched = await DBServiceInspecciones.GetInspeccion(Item.Inspeccion);
                    var FotoSearched = DBServiceFotos.GetFoto(Item.Foto);
                    if(InspeccionSearched != null)
                    {
                        // The sent count is copied from the message rather than counted from
                        // synced photos, so the stored value follows what the sender reports.
                        InspeccionSearched.NumFotosEnviadas = Item.Inspeccion.NumFotosEnviadas;
                        await DBServiceInspecciones.Update(InspeccionSearched);
                    }
                    else
                        InspeccionSearched = Item.Inspeccion;

                    if (FotoSearched != null)
                    {
                        FotoSearched.FotoSincronizada = true;
                        FotoSearched.ColorState = "#bcf5bc";
                        await DBServiceFotos.Update(FotoSearched);
                    }
                    NotificationRequest? notification = null;
                    // Equal counts mean the last photo has been counted, giving id 102 with the
                    // same title and text rules as SuccessUploadInspeccion; any other count gives
                    // a progress notification under id 100.
                    if (Item.Inspeccion.NumeroTotalFotos == Item.Inspeccion.NumFotosEnviadas)
                    {
                        string description = "";
                        string title = "";
                        if (string.IsNullOrEmpty(InspeccionSearched.DescripcionInspeccion))
                            description = $"La inspección de {InspeccionSearched.TipoFormulario}, ha terminado de sincronizarse";
                        else
                            description = $"La inspección de {InspeccionSearched.TipoFormulario} ({InspeccionSearched.DescripcionInspeccion}), ha terminado de sincronizarse";

                        if (InspeccionSearched.IdEtapa == (long)EtapaInspeccion.Final)
                            title = "Inspección Sincronizada - Version: FINAL - Vigía Campo";
                        else if (InspeccionSearched.IdEtapa == (long)EtapaInspeccion.Progreso)
                            title = "Inspección Sincronizada - Version: PRELIMINAR - Vigía Campo";
                        notification = new NotificationRequest
                        {
                            NotificationId = 102,
                            Title = title,
                            Description = description,
                            CategoryType = NotificationCategoryType.Event,
                            Android =
                            {
                                IsProgressBarIndeterminate = false,
                                AutoCancel = false,
                                VisibilityType = AndroidVisibilityType.Public,
                                Priority = NotificationPriority.High
                            }
                        };
                    }
                    else
                    {
                        // For 3 of 5 photos sent this gives "Enviando foto(s): 3/5", and the
                        // Android bar below is set to 3 of a maximum of 5.
                        var descriptionAux = Item.Inspeccion.NumFotosEnviadas != Item.Inspeccion.NumeroTotalFotos ? $"Enviando foto(s): {Item.Inspeccion.NumFotosEnviadas}/{Item.Inspeccion.NumeroTotalFotos}" : $"Fotos han sido enviadas: {Item.Inspeccion.NumFotosEnviadas}/{Item.Inspeccion.NumeroTotalFotos}";
                        notification = new NotificationRequest
                        {
                            NotificationId = 100,
                            Title = $"Enviando.. - Vigía Campo",
                            Description = descriptionAux,
                            CategoryType = NotificationCategoryType.Event,
                            Android =
                            {
                                IsProgressBarIndeterminate = false,
                                AutoCancel = false,
                                ProgressBarMax = Item.Inspeccion.NumeroTotalFotos,
                                ProgressBarProgress = Item.Inspeccion.NumFotosEnviadas,
                                VisibilityType = AndroidVisibilityType.Public,
                                Priority = NotificationPriority.High
                            }
                        };
                    }
                    // Both branches assign the request, so it is never null when shown.
                    await NotificationCenter.Current.Show(notification);
                }
            });
        }
        protected override void OnSleep()
        {
        }

        /// <summary>
        /// Repeats only the lifecycle step; the handlers from OnStart stay subscribed.
        /// </summary>
        protected override async void OnResume()
        {
            await HandleLifeCycle();
        }

        /// <summary>
        /// Resolves a new transient UserService from the container; the method holds no await, so
        /// its task completes synchronously.
        /// </summary>
        async Task HandleLifeCycle()
        {
            var userService = Container.Resolve<UserService>();
        }
    }
}
