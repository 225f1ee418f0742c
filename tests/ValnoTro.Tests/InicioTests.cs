using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Emulador;
using Microsoft.EntityFrameworkCore;
using ValnoTro.Data;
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
        }

        [Fact]
        public void ConTokenValidoAbreMainPage()
        {
            Telefono.AlmacenSeguro["oauth_token"] = "token";
            Telefono.AlmacenSeguro["oauth_token_expira"] = DateTime.UtcNow.AddHours(1).ToString("o", CultureInfo.InvariantCulture);
            Iniciar();
            PaginaConVM<MainPageViewModel>();
            Assert.IsType<MainPage>(Pantalla);
        }

        [Fact]
        public void TokenVencidoAbreLogin()
        {
            Telefono.AlmacenSeguro["oauth_token"] = "token";
            Telefono.AlmacenSeguro["oauth_token_expira"] = DateTime.UtcNow.AddMinutes(-1).ToString("o", CultureInfo.InvariantCulture);
            Iniciar();
            PaginaConVM<LoginPageViewModel>();
        }

        [Fact]
        public void LaMigracionCreaCadaTablaDelModelo()
        {
            using (var contexto = new DatabaseHelper<ValnoTroContext>().CreateContext())
            {
                var tablas = contexto.Database.SqlQueryRaw<string>("SELECT name FROM sqlite_master WHERE type = 'table'").ToList();
                foreach (var tabla in new[] { "CatalogosGenerales", "Formularios", "Inspecciones", "OrdenesInspeccion", "PreguntaFormularios", "Fotos", "PreguntaRespuesta" })
                    Assert.Contains(tabla, tablas);
                Assert.Empty(contexto.Database.GetPendingMigrations());
            }
        }
    }
}
