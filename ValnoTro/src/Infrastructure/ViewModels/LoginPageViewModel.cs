/*
 * Drives the login page: two reactive properties hold the credentials, and one command checks
 * them, shows a loader, signs in, fetches and saves inspector names, hides the loader, then
 * navigates relatively to MainPage. Any exception along that path hides the loader and shows the
 * exception message in an alert, so the user stays on the login page.
 */
using System;
using System.Windows.Input;
using ValnoTro.Extensions;
using ValnoTro.Service;
using ValnoTro.Infrastructure.Services;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI.Fody.Helpers;
using System.Diagnostics;
using System.Reflection;
using Plugin.Media.Abstractions;
using Plugin.Media;
using ValnoTro.Services;
using ValnoTro.ViewModels;
using ValnoTro.Views;
using ValnoTro.Infrastructure.ViewModels;
using Xamarin.Forms;

namespace ValnoTro.Infrastructure.ViewModels
{
    public class LoginPageViewModel : ViewModelBase
    {
        [Reactive]
        public string Username { get; set; }

        [Reactive]
        public string Password { get; set; }

        public ICommand LoginCommand { get; set; }
        
        public LoginPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ApiService apiService, LoaderService loader, UserService userService) 
            : base(navigationService, pageDialogService, apiService, loader, null)
        {
            LoginCommand = new Command(async () => {
                try
                {
                    // Null or empty fields stop before any service call; whitespace-only input
                    // passes this check and is trimmed below.
                    if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password))
                    {
                        await pageDialogService.DisplayAlertAsync("Iniciando sesion.", "Complete todos los campos, para iniciar sesion.", "OK");
                        return;
                    }

                    // The loader is given the navigation service before Show is called.
                    loader.setNavigationService(this.NavigationService);
                    await loader.Show("Iniciando sesion..");

                    await userService.HandleLogin(Username.Trim(), Password.Trim());
                    // Names are fetched only after HandleLogin completes without throwing, and are
                    // then saved.
                    var apiresult = await apiService.GetNombresInspector();
                    await userService.SaveNombres(apiresult);

                    // The loader is hidden before navigating; on failure, the catch block hides it
                    // instead.
                    await loader.Hide();

                    var nav = await navigationService.NavigateAsync($"../{nameof(MainPage)}");
                    // A failed navigation result only triggers a debugger break and is not shown
                    // to the user.
                    if (!nav.Success)
                    {
                        Debugger.Break();
                    }
                }
                catch (Exception e)
                {
                    var methodname = MethodBase.GetCurrentMethod().Name;
                    var classname = MethodBase.GetCurrentMethod().DeclaringType.Name;
                    var ex = new FenratoException(e, methodname + " - " + classname);
                    await loader.Hide();
                    await pageDialogService.DisplayAlertAsync("Error - Iniciando sesion.", "Ocurrio un error, al iniciar sesion: " + e.Message, "OK");
                }
            });
        }
    }
}
