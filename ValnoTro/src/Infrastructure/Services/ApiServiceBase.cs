using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ValnoTro.Extensions;
using ValnoTro.Infrastructure.ApiModels;
using Xamarin.Essentials;

namespace ValnoTro.Infrastructure.Services
{
    /// <summary>
    /// JSON requests to the inspections server with the stored bearer token. A failed status is
    /// reported and thrown with the message the server sent.
    /// </summary>
    public class ApiServiceBase
    {
        protected HttpClient Client { get; set; } = new HttpClient();

        /// <summary>
        /// The url's placeholders are filled from args in order; null args leave it as it is.
        /// </summary>
        public async Task<T> GetAsync<T>(string url, object[] args)
        {
            var uri = args == null ? url : string.Format(url, args);
            return await SendAsync<T>(new HttpRequestMessage(HttpMethod.Get, uri));
        }

        public async Task<TResult> PostAsync<TBody, TResult>(TBody body, string url, params object[] args)
        {
            var uri = args.Length == 0 ? url : string.Format(url, args);
            // Photos point back at their inspection, so loops are skipped.
            var json = JsonConvert.SerializeObject(body, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
            return await SendAsync<TResult>(new HttpRequestMessage(HttpMethod.Post, uri) { Content = new StringContent(json, Encoding.UTF8, "application/json") });
        }

        async Task<T> SendAsync<T>(HttpRequestMessage request)
        {
            string AccessToken = await SecureStorage.GetAsync("oauth_token");
            if (!string.IsNullOrEmpty(AccessToken))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", AccessToken);

            var response = await Client.SendAsync(request);
            var content = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                var ex = new HttpRequestException(ObtenerMensajeError(content) ?? response.ReasonPhrase);
                new FenratoException(ex, request.RequestUri.ToString());
                throw ex;
            }
            return JsonConvert.DeserializeObject<T>(content);
        }

        /// <summary>
        /// The Message of the server's BadRequest body, or null when the body is not one.
        /// </summary>
        public static string ObtenerMensajeError(string content)
        {
            try
            {
                return JsonConvert.DeserializeObject<BadRequest>(content)?.Message;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
