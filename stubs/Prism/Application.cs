// Stand-in for Prism.Forms' PrismApplicationBase and Prism.DryIoc.Forms' PrismApplication.
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    /// <summary>
    /// Builds the container, registers Prism's services, the platform's and the app's types, then
    /// calls OnInitialized, all from the constructor.
    /// </summary>
    public abstract class PrismApplicationBase : Application
    {
        readonly IPlatformInitializer _platformInitializer;
        IContainerExtension _containerExtension;

        public IContainerProvider Container => _containerExtension;

        protected INavigationService NavigationService { get; set; }

        protected PrismApplicationBase(IPlatformInitializer platformInitializer)
        {
            _platformInitializer = platformInitializer;
            _containerExtension = CreateContainerExtension();
            ViewModelLocationProvider.SetDefaultViewModelFactory((view, type) =>
                _containerExtension.Resolve(type, (typeof(INavigationService), CreateNavigationService(view as Page))));
            RegisterRequiredTypes(_containerExtension);
            _platformInitializer?.RegisterTypes(_containerExtension);
            RegisterTypes(_containerExtension);
            NavigationService = CreateNavigationService(null);
            OnInitialized();
        }

        INavigationService CreateNavigationService(Page page)
        {
            var navigationService = _containerExtension.Resolve<INavigationService>();
            if (navigationService is IPageAware pageAware)
                pageAware.Page = page;
            return navigationService;
        }

        protected abstract IContainerExtension CreateContainerExtension();

        /// <summary>
        /// Registers only the container, navigation and page dialog services. Prism also registers
        /// others, such as its event aggregator and dialog service, and resolving those interfaces
        /// here throws.
        /// </summary>
        protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance<IContainerProvider>(_containerExtension);
            containerRegistry.Register<INavigationService, PageNavigationService>();
            containerRegistry.RegisterSingleton<IPageDialogService, PageDialogService>();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}

namespace Prism.DryIoc
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication(IPlatformInitializer platformInitializer) : base(platformInitializer) { }

        protected override IContainerExtension CreateContainerExtension() => new DryIocContainerExtension();
    }
}
