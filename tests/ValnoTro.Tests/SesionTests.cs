/*
 * Tests logging in and out through the login and home view models, each on a fresh phone, data
 * folder and server from PruebaApp. Results are read from the phone's secure store, the navigation
 * and popup stacks, the server's issued tokens and the errors sent to Crashes.
 */
using System.Linq;
using Emulador;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Services;
using ValnoTro.Infrastructure.ViewModels;
using ValnoTro.Infrastructure.Views;
using ValnoTro.Views;
using Xamarin.Forms;
using Xunit;

namespace ValnoTro.Tests
{
    public class SesionTests : PruebaApp
    {
        [Fact]
        public void LoginGuardaTokenYNombresYReemplazaLoginPorMainPage()
        {
            IniciarSesion();

            Assert.False(string.IsNullOrEmpty(Telefono.AlmacenSeguro["oauth_token"]));
            Assert.Equal("JUAN CARLOS PEREZ LOPEZ", Telefono.AlmacenSeguro["nombres_inspector"]);
            var pila = Application.Current.MainPage.Navigation.NavigationStack;
            // Assert.Single proves that login replaced the login page rather than pushing MainPage
            // over it.
            Assert.IsType<MainPage>(Assert.Single(pila));
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }

        [Fact]
        public void LoginConCampoVacioAvisaSinLlamarAlServidor()
        {
            Iniciar();
            var login = PaginaConVM<LoginPageViewModel>();
            // Password stays unset, so the form is incomplete.
            login.Username = "inspector";
            login.LoginCommand.Execute(null);

            Assert.Equal("Complete todos los campos, para iniciar sesion.", Dialogo("Iniciando sesion.").Mensaje);
            // The server's token list stays empty, so no token was issued.
            Assert.Empty(Almacen.Tokens);
            Assert.IsType<LoginPage>(Pantalla);
        }

        [Fact]
        public void LoginConClaveIncorrectaMuestraElMensajeDelServidorYReportaElError()
        {
            Iniciar();
            var login = PaginaConVM<LoginPageViewModel>();
            login.Username = "inspector";
            login.Password = "otra";
            login.LoginCommand.Execute(null);

            var aviso = Dialogo("Error - Iniciando sesion.").Mensaje;
            // The message is passed as the failure text so a mismatch shows what the app said.
            Assert.True(aviso.Contains("El usuario o la contraseña son incorrectos."), aviso);
            Assert.IsType<LoginPage>(Pantalla);
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            Assert.False(Telefono.AlmacenSeguro.ContainsKey("oauth_token"));

            // The error report may arrive after the dialog, so this polls for up to 20 seconds for
            // the first tracked error.
            var error = Esperar(() => Crashes.TrackedErrors.FirstOrDefault());
            Assert.False(string.IsNullOrEmpty(error.Properties["Endpoint"]));
            // The report's version carries a suffix in parentheses, while the header in the last
            // test shows only 1.0.0.
            Assert.Equal("1.0.0 (1)", error.Properties["Version"]);
            Assert.Contains("incorrectos", error.Properties["ErrorMessage"]);
            Assert.True(error.Properties.ContainsKey("Usuario"));
        }

        [Fact]
        public void CerrarSesionBorraLaSesionYVuelveALoginConPilaNueva()
        {
            var vm = IniciarSesion();
            vm.LogoutCommand.Execute(null);

            PaginaConVM<LoginPageViewModel>();
            Assert.Single(Application.Current.MainPage.Navigation.NavigationStack);
            // Logout clears every secure-store key, including the token and the names.
            Assert.Empty(Telefono.AlmacenSeguro);
        }

        [Fact]
        public void LaCabeceraMuestraUsuarioFechaDeSincronizacionYVersion()
        {
            var vm = IniciarSesion();

            // The sync date is only set once the catalogue sync ends, so the test waits for it
            // before comparing it with the stored value.
            Esperar(() => vm.UltimaFechaSync != null);
            Assert.Equal("inspector", vm.UserName);
            Assert.Equal(Telefono.AlmacenSeguro["fecha_sincronizacion"], vm.UltimaFechaSync);
            Assert.Equal("1.0.0", vm.Version);
        }
    }
}
