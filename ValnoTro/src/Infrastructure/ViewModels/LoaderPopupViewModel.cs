/*
 * When Prism opens the popup, this copies the "Title" navigation parameter into the inherited
 * reactive Title, which the popup displays. It passes every service unchanged to ViewModelBase.
 */
using Prism.Navigation;
using Prism.Services;
using ValnoTro.Infrastructure.Services;
using ValnoTro.Service;

namespace ValnoTro.Infrastructure.ViewModels
{
    /// <summary>
    /// The loader popup shows the message LoaderService.Show passes as "Title".
    /// </summary>
    public class LoaderPopupViewModel : ViewModelBase
    {
        public LoaderPopupViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ApiService apiService, LoaderService loader, UserService userService)
            : base(navigationService, pageDialogService, apiService, loader, userService)
        {
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // Setting the [Reactive] Title raises its change notice, so the popup's bound label
            // updates.
            Title = parameters.GetValue<string>("Title");
        }
    }
}
