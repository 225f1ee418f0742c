/*
 * Popup view model that loads exporter catalog entries from the local database and returns the
 * chosen one's description to the previous page. Initialize runs the load command, which fills
 * Exportadoras; picking an entry stores it in AutocompleteSelection and navigates back with its
 * OpcionDescripcion under "ExportadoraProcesada", while cancel navigates back with no parameters.
 */
#pragma warning disable 1591

namespace ValnoTro.ViewModels
{
	using ReactiveUI.Fody.Helpers;
	using Rg.Plugins.Popup.Events;
	using System.Collections.ObjectModel;
	using System.Windows.Input;
	using ValnoTro.Data.Entities;
	using ValnoTro.Data.Services;
	using ValnoTro.Infrastructure.ViewModels;
	using ValnoTro.Infrastructure.Services;
	using Prism.Navigation;
	using Prism.Services;
	using ValnoTro.Service;
	using Xamarin.Forms;
	
	public class BuscadorExportadoraPagePopupViewModel : ViewModelBase
	{
		public readonly DBDataAccess<CatalogoGeneral> DBDataAccess;
		public ICommand LoadExportadorasCommand { get; set; }
		public ICommand AceptarCommand { get; set; }
		public ICommand CancelarCommand { get; set; }
		public ICommand SelectionChangeCommand { get; set; }
		[Reactive] public string TitlePopup { get; set; }
		[Reactive] public string TextSearch { get; set; }
		[Reactive] public CatalogoGeneral AutocompleteSelection { get; set; }
		[Reactive] public ObservableCollection<CatalogoGeneral> Exportadoras { get; set; }

		public BuscadorExportadoraPagePopupViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ApiService apiService, LoaderService loaderService, UserService userService) :
			base(navigationService, pageDialogService, apiService, loaderService, userService)
		{
			DBDataAccess = new DBDataAccess<CatalogoGeneral>();
			LoadExportadorasCommand = new Command(async () =>
			{
				// A new collection is assigned rather than the old one being filled, so the
				// [Reactive] setter raises a property change and bound lists refresh.
				Exportadoras = new ObservableCollection<CatalogoGeneral>(await DBDataAccess.GetCatalogosByTipoPregunta("EXPORTADORA"));
			});
			// The chosen exporter goes back to the order search, which opens the form with it.
			SelectionChangeCommand = new Command<CatalogoGeneral>(async (CatalogoGeneral Exportadora) =>
			{
				AutocompleteSelection = Exportadora;
				// A null selection still clears AutocompleteSelection but keeps the popup open.
				if (Exportadora != null)
					await NavigationService.GoBackAsync(new NavigationParameters { { "ExportadoraProcesada", Exportadora.OpcionDescripcion } });
			});
			CancelarCommand = new Command(async () => { await NavigationService.GoBackAsync(); });
		}

		public override void Initialize(INavigationParameters parameters)
		{
			base.Initialize(parameters);
			// The async lambda behind Command is not awaited, so Initialize returns before
			// Exportadoras has been filled.
			LoadExportadorasCommand.Execute(null);
		}
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }
	}
}

#pragma warning restore 1591
