// Stand-in for Prism.Plugin.Popups: navigation that puts popup pages on Rg.Plugins.Popup's popup stack.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Prism.Plugin.Popups
{
    public static class PopupRegistrationExtensions
    {
        public static IContainerRegistry RegisterPopupNavigationService(this IContainerRegistry registry) =>
            registry.Register(typeof(INavigationService), typeof(PopupPageNavigationService));
    }

    public class PopupPageNavigationService : PageNavigationService
    {
        public PopupPageNavigationService(IContainerProvider container) : base(container) { }

        static IReadOnlyList<PopupPage> PopupStack => PopupNavigation.Instance.PopupStack;

        protected override Page GetCurrentPage() => PopupStack.LastOrDefault() ?? base.GetCurrentPage();

        protected override Task PushAsync(Page page) =>
            page is PopupPage popupPage ? PopupNavigation.Instance.PushAsync(popupPage) : base.PushAsync(page);

        protected override async Task ClearPopupsAsync()
        {
            while (PopupStack.Count > 0)
                await PopupNavigation.Instance.PopAsync();
        }

        protected override IEnumerable<Page> GetAllPages() => PopupStack.Reverse().Concat(base.GetAllPages()).ToList();

        /// <summary>
        /// Going back closes the top popup when one is shown, whichever page asks.
        /// </summary>
        public override async Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
        {
            var popupPage = PopupStack.LastOrDefault();
            if (popupPage == null)
                return await base.GoBackAsync(parameters);
            parameters = parameters ?? new NavigationParameters();
            await PopupNavigation.Instance.RemovePageAsync(popupPage);
            PageUtilities.OnNavigatedFrom(popupPage, parameters);
            PageUtilities.OnNavigatedTo(GetCurrentPage(), parameters);
            PageUtilities.DestroyPage(popupPage);
            return new NavigationResult { Success = true };
        }
    }
}
