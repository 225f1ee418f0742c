/*
 * Checks which page opens at start-up, based on the OAuth token in secure storage. With no token
 * it opens the login page, with a token whose expiry is in the future it opens the main page, and
 * with an expired token it opens the login page.
 */
using System;
using System.Globalization;
using System.Linq;
using Emulador;
using ValnoTro.Droid;
using ValnoTro.Infrastructure.ViewModels;
using ValnoTro.Infrastructure.Views;
using ValnoTro.ViewModels;
using ValnoTro.Views;
using Xunit;

namespace ValnoTro.Tests
{
    public class InicioTests : PruebaApp
    {
        [Fact]
        public void SinTokenAbreLoginConSuViewModel()
        {
            Iniciar();
            Assert.IsType<LoginPageViewModel>(PaginaConVM<LoginPageViewModel>());
            Assert.IsType<LoginPage>(Pantalla);
            // Exactly one Android activity is started, and it uses the tab bar and toolbar
            // layouts.
            var actividad = Assert.IsType<MainActivity>(Assert.Single(Telefono.Actividades));
            Assert.Equal((Resource.Layout.Tabbar, Resource.Layout.Toolbar), (actividad.TabLayoutResource, actividad.ToolbarResource));
        }

        [Fact]
        public void ConTokenValidoAbreMainPage()
        {
            Telefono.AlmacenSeguro["oauth_token"] = "token";
            // The expiry is stored as an invariant round-trip ("o") string, one hour ahead in UTC.
            Telefono.AlmacenSeguro["oauth_token_expira"] = DateTime.UtcNow.AddHours(1).ToString("o", CultureInfo.InvariantCulture);
            Iniciar();
            PaginaConVM<MainPageViewModel>();
            Assert.IsType<MainPage>(Pantalla);
        }

        [Fact]
        public void TokenVencidoAbreLogin()
        {
            Telefono.AlmacenSeguro["oauth_token"] = "token";
            // An expiry one minute in the past counts as expired.
            Telefono.AlmacenSeguro["oauth_token_expira"] = DateTime.UtcNow.AddMinutes(-1).ToString("o", CultureInfo.InvariantCulture);
            Iniciar();
            PaginaConVM<LoginPageViewModel>();
        }
    }
}
