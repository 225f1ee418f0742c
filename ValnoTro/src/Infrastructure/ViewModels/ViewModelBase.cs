/*
 * Holds the services each view model gets through its constructor as settable properties, with the
 * installed version, a title and a busy flag. Prism calls the lifecycle methods during navigation.
 * Each is empty here, so a derived view model overrides only the steps it needs. Change notices go
 * through ReactiveUI, both for the [Reactive] properties and for OnPropertyChanged.
 */
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ValnoTro.Infrastructure.Services;
using ValnoTro.Service;
using Xamarin.Essentials;

namespace ValnoTro.Infrastructure.ViewModels
{
    /// <summary>
    /// Base of every view model: the services they share and the navigation lifecycle that Prism
    /// calls on them.
    /// </summary>
    public class ViewModelBase : ReactiveObject, IInitialize, INavigationAware, IDestructible
    {
        public INavigationService NavigationService { get; set; }
        public IPageDialogService PageDialogService { get; set; }
        public ApiService ApiService { get; set; }
        public LoaderService Loader { get; set; }
        public UserService UserService { get; set; }

        /// <summary>
        /// Installed app version; the server receives it with every catalogue request.
        /// </summary>
        public string VersionNumber { get; set; } = VersionTracking.CurrentVersion;
        public string Version { get; set; } = VersionTracking.CurrentVersion;

        /// <summary>
        /// The [Reactive] weaving makes these setters raise property-changed, so bound views update
        /// when a view model assigns them.
        /// </summary>
        [Reactive] public string Title { get; set; }
        [Reactive] public bool IsBusy { get; set; }

        public ViewModelBase(INavigationService navigationService, IPageDialogService pageDialogService, ApiService apiService, LoaderService loader, UserService userService)
        {
            NavigationService = navigationService;
            PageDialogService = pageDialogService;
            ApiService = apiService;
            Loader = loader;
            UserService = userService;
        }

        /// <summary>
        /// Prism calls Initialize once, before the first OnNavigatedTo. Parameters needed by that
        /// later call can therefore be read here.
        /// </summary>
        public virtual void Initialize(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public virtual void Destroy()
        {
        }

        /// <summary>
        /// Lets subclasses with hand-written properties raise the same ReactiveUI change notice
        /// that the [Reactive] properties raise.
        /// </summary>
        protected void OnPropertyChanged(string propertyName) => this.RaisePropertyChanged(propertyName);
    }
}
