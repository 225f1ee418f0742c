using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Prism.Navigation;
using ValnoTro.Service;
using Xamarin.Essentials;

namespace ValnoTro.Infrastructure.Services
{
    /// <summary>
    /// The inspector's session, kept in secure storage: the token and when it expires, the user
    /// name, the inspector's names and the date of the last catalogue sync.
    /// </summary>
    public class UserService
    {
        // ApiService reads the token under this same key.
        const string TOKEN = "oauth_token";
        const string TOKEN_EXPIRA = "oauth_token_expira";
        const string USUARIO = "usuario";
        const string NOMBRES = "nombres_inspector";
        const string FECHA_SYNC = "fecha_sincronizacion";

        readonly INavigationService NavigationService;
        readonly ApiService ApiService;

        public UserService(INavigationService navigationService, ApiService apiService)
        {
            NavigationService = navigationService;
            ApiService = apiService;
        }

        /// <summary>
        /// A token is valid while it is stored and has not expired.
        /// </summary>
        public async Task<bool> HasValidToken()
        {
            var token = await SecureStorage.GetAsync(TOKEN);
            var expira = await SecureStorage.GetAsync(TOKEN_EXPIRA);
            return !string.IsNullOrEmpty(token)
                && DateTime.TryParse(expira, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var fecha)
                && fecha > DateTime.UtcNow;
        }

        /// <summary>
        /// Asks the server's Token endpoint for a token with the user's password; a refusal throws
        /// with the server's message.
        /// </summary>
        public async Task HandleLogin(string user, string password)
        {
            using (var client = new HttpClient())
            {
                var response = await client.PostAsync(ApiService.Token, new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "grant_type", "password" },
                    { "username", user },
                    { "password", password }
                }));
                var content = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                    throw new Exception(ApiServiceBase.ObtenerMensajeError(content) ?? response.ReasonPhrase);

                var token = JObject.Parse(content);
                await SecureStorage.SetAsync(TOKEN, (string)token["access_token"]);
                await SecureStorage.SetAsync(TOKEN_EXPIRA, DateTime.UtcNow.AddSeconds((double)token["expires_in"]).ToString("o", CultureInfo.InvariantCulture));
                await SecureStorage.SetAsync(USUARIO, user);
            }
        }

        public Task SaveNombres(string nombres) => SecureStorage.SetAsync(NOMBRES, nombres);

        public Task<string> GetNombres() => SecureStorage.GetAsync(NOMBRES);

        public static Task<string> GetUserName() => SecureStorage.GetAsync(USUARIO);

        public Task SaveFechaSync() => SecureStorage.SetAsync(FECHA_SYNC, DateTime.Now.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture));

        public Task<string> GetFechaAsync() => SecureStorage.GetAsync(FECHA_SYNC);

        /// <summary>
        /// Forgets the whole session and starts again from the login page.
        /// </summary>
        public async Task CerrarSession()
        {
            SecureStorage.RemoveAll();
            await NavigationService.NavigateAsync("/Nav/LoginPage");
        }
    }
}
