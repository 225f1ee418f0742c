using System.Threading.Tasks;
using Prism.Navigation;

namespace ValnoTro.Infrastructure.Services
{
    /// <summary>
    /// Shows and hides the loader popup through the navigation service it was created with, or the
    /// one last handed to it. Hiding when nothing is shown does nothing, so callers may hide in
    /// every catch and finally.
    /// </summary>
    public class LoaderService
    {
        INavigationService NavigationService;
        bool Visible;

        public LoaderService(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        public void setNavigationService(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        public async Task Show(string title)
        {
            if (Visible) return;
            Visible = true;
            await NavigationService.NavigateAsync("LoaderPopup", new NavigationParameters { { "Title", title } });
        }

        public async Task Hide()
        {
            if (!Visible) return;
            Visible = false;
            await NavigationService.GoBackAsync();
        }
    }
}
