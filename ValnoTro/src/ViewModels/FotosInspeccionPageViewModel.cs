/*
 * Shows a list of photos handed in through navigation, sorted by group order and then question
 * order, and lets the user drop photos from it or send a single photo again. Sending marks the
 * photo busy and hands it to the platform upload service. A "FinishIndividualFoto" message from
 * HttpTransferHelper then replaces the matching entry by FotoId. The constructor subscribes to
 * that message and Destroy unsubscribes. Going back returns the current list to the caller.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI.Fody.Helpers;
using ValnoTro.Data.Entities;
using ValnoTro.Data.Services;
using ValnoTro.Infrastructure.Services;
using ValnoTro.Infrastructure.ViewModels;
using ValnoTro.Service;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace ValnoTro.ViewModels
{
    public class FotosInspeccionPageViewModel : ViewModelBase
    {
        public readonly DBDataAccess<Foto> DBServiceFotos;
        [Reactive] public ObservableCollection<Foto> Fotos { get; set; }
        [Reactive] public bool ShowBotonEnvioIndividual { get; set; }

        public ICommand EliminarFotoInspeccionCommand { get; set; }
        public ICommand BackInspeccionCommand { get; set; }
        public ICommand EnviarIndividualFotoCommand { get; set; }

        public Foto FotoSelectedToSend { get; set; }

        public FotosInspeccionPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ApiService apiService, LoaderService loaderService, UserService userService) :
            base(navigationService, pageDialogService, apiService, loaderService, userService)
        {
            DBServiceFotos = new DBDataAccess<Foto>();

            // Removal only changes the in-memory collection; the caller learns of it solely
            // through the list passed back by BackInspeccionCommand.
            EliminarFotoInspeccionCommand = new Command<Foto>((Foto FotoEliminar) => { Fotos.Remove(FotoEliminar); });

            // The upload service sends the photo again; FinishIndividualFoto brings back its result.
            EnviarIndividualFotoCommand = new Command<Foto>((Foto FotoAEnviar) =>
            {
                // Holds only the most recent photo sent, so starting a second send before the
                // first finishes overwrites it.
                FotoSelectedToSend = FotoAEnviar;
                // Nothing here clears this flag; the finish handler swaps in the returned Foto, so
                // the busy state shown afterwards is whatever that instance carries.
                FotoAEnviar.IsBusyUploading = true;
                DependencyService.Get<IUploadDataService>().SincronizarFotoIndividual(FotoAEnviar);
            });
            MessagingCenter.Subscribe<HttpTransferHelper, Foto>(this, "FinishIndividualFoto", (Sender, FotoEnviada) =>
            {
                // Matches by FotoId rather than by reference, since the message delivers its own
                // Foto instance; if the photo was removed meanwhile, FindIndex gives -1 and the
                // list is left alone.
                var Indice = Fotos.ToList().FindIndex(x => x.FotoId == FotoEnviada.FotoId);
                if (Indice >= 0)
                    Fotos[Indice] = FotoEnviada;
            });

            // The form takes the edited list back as "Fotos".
            BackInspeccionCommand = new Command(async () =>
            {
                await NavigationService.GoBackAsync(new NavigationParameters { { "Fotos", Fotos.ToList() } });
            });
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The caller must pass "Fotos", because OrderBy below runs on this value; a missing
            // "ShowBotonEnvioIndividual" reads as false and hides the send button.
            var Photos = parameters.GetValue<List<Foto>>("Fotos");
            ShowBotonEnvioIndividual = parameters.GetValue<bool>("ShowBotonEnvioIndividual");

            // Example: photos with (OrdenGrupo, OrdenPregunta) of (2,1), (1,3), (1,1) are shown as
            // (1,1), (1,3), (2,1).
            Fotos = new ObservableCollection<Foto>(Photos.OrderBy(x => x.OrdenGrupo).ThenBy(x => x.OrdenPregunta).ToList());
        }

        public override void Destroy()
        {
            // Without this the MessagingCenter subscription made in the constructor would keep
            // invoking the handler for this view model.
            MessagingCenter.Unsubscribe<HttpTransferHelper, Foto>(this, "FinishIndividualFoto");
        }
    }
}
