/*
 * Wraps the app's calls to the inspection server: downloading forms, questions, inspection orders,
 * inspector details and the general catalog, and posting inspection forms, weight validations and
 * photos. Each endpoint is a template string built from BASE_URL and the api prefix, with
 * string.Format placeholders for version, sync ID and photo data. The typed GET and POST calls go
 * through GetAsync and PostAsync inherited from ApiServiceBase. The two photo methods build
 * multipart requests themselves on the shared Client, attaching a bearer token read from
 * SecureStorage under "oauth_token".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValnoTro.Infrastructure.Services;
using System.Threading.Tasks;
using Xamarin.Forms;
using static ValnoTro.Models.Models;
using Xamarin.Essentials;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;
using ValnoTro.Data.Entities;
using ValnoTro.Extensions;
using System.Net;
using System.Web;

namespace ValnoTro.Service
{
    public class ApiService : ApiServiceBase
    {

        /// <summary>
        /// The setting VALNOTRO_API_URL points the app at another server.
        /// </summary>
        private static string BASE_URL => Environment.GetEnvironmentVariable("VALNOTRO_API_URL") ?? "https://api.inspecciones.example/";
        /// <summary>
        /// Every endpoint below is BASE_URL followed by this prefix, except Token, which sits at
        /// the root. The instance fields read BASE_URL when each ApiService is constructed, so a
        /// later change to the variable affects only instances created afterwards.
        /// </summary>
        private const string BASE_API = "api/";

        //----------------------- General ----------------------
        public string Token = BASE_URL + @"Token";
        //----------------------- Endpoints GET -----------------
        private readonly string GET_FORMULARIOS = BASE_URL + BASE_API + @"Forms/FormulariosDisponibles?version={0}";
        private readonly string GET_PREGUNTAS_FORMULARIO = BASE_URL + BASE_API + @"Forms/PreguntasFormulariov2?version={0}";
        private readonly string GET_ORDENES_INSPECCION = BASE_URL + BASE_API + @"ordenes/OrdenesInspeccion?version={0}";
        private readonly string GET_NOMBRES_INSPECTOR = BASE_URL + BASE_API + @"Account/GetInformacionInspector";
        //----------------------- Endpoints POST -----------------
        private readonly string POST_FORMULARIO_INSPECCION = BASE_URL + BASE_API + @"forms/registroformulariov5?syncID={0}";
        private readonly string POST_VALIDACION_CAMPO_PESO = BASE_URL + BASE_API + @"forms/ValidarCampoPesoNeto";
        private readonly string POST_VALIDACION_CAMPO_PESO_V2 = BASE_URL + BASE_API + @"forms/ValidarCampoPesoNetoCatalogo";
        private readonly string POST_VALIDAR_CAMPO_PESO = BASE_URL + BASE_API + @"forms/ValidarCampoPeso";
        /// <summary>
        /// Both upload methods fill the three placeholders with string.Format and URL-encode the
        /// path and group values.
        /// </summary>
        private readonly string POST_IMAGENES_INSPECCION_INDIVIDUAL = BASE_URL + BASE_API + @"forms/ImagenesFormularioIndividualV2?syncID={0}&path={1}&tipoPregunta={2}";
        //----------------------- Endpoints GET -----------------
        private readonly string GET_CATALOGO_GENERAL = BASE_URL + BASE_API + @"Catalogs/catalogoGeneral?version={0}";


        public ApiService()
        {
            // Relative requests resolve against the same root that the absolute endpoint strings
            // already contain.
            Client.BaseAddress = new Uri(BASE_URL);
        }
        public Task<String> GetNombresInspector()
        {
            // This endpoint has no placeholder, so null is passed instead of an argument array.
            return GetAsync<String>(GET_NOMBRES_INSPECTOR, null);
        }
        public Task<List<Formulario>> GetFormularios(string AppVersion)
        {
            var url = GET_FORMULARIOS;

            object[] args =
            {
                AppVersion
            };
            return GetAsync<List<Formulario>>(url, args);

        }
        public Task<List<PreguntaFormulario>> GetPreguntaFormularios(string AppVersion)
        {
            var url = GET_PREGUNTAS_FORMULARIO;

            object[] args =
            {
                AppVersion
            };

            return GetAsync<List<PreguntaFormulario>>(url, args);

        }
        #region Ordenes Inspeccion
        public Task<List<OrdenInspeccion>> GetOrdenesInspeccion(string AppVersion)
        {
            var url = GET_ORDENES_INSPECCION;

            object[] args =
            {
                AppVersion
            };

            return GetAsync<List<OrdenInspeccion>>(url, args);

        }
        public async Task<List<OrdenInspeccion>> GetOrdenesInspeccionProgramado(string AppVersion)
        {
            var url = GET_ORDENES_INSPECCION;

            object[] args =
            {
                AppVersion
            };

            List<OrdenInspeccion> OrdenesInspeccion = await GetAsync<List<OrdenInspeccion>>(url, args);
            // Downloads the same list as GetOrdenesInspeccion and keeps, in server order, only
            // orders whose Programado equals true. If no order qualifies, the result is an empty
            // list.
            return OrdenesInspeccion.Where(x => x.Programado == true).ToList();

        }
        #endregion

        public Task<APIResponse> PostFormularioInspeccion(FormularioFoto FormularioInspeccion, string ReferencialRemoto)
        {
            return PostAsync<FormularioFoto, APIResponse>(FormularioInspeccion, POST_FORMULARIO_INSPECCION, ReferencialRemoto);
        }
        #region Imagenes

        /// <summary>
        /// Cuando el envio de imagenes es individual (cada imagen se sube de forma indepediente)
        /// </summary>
        /// <param name="Foto"></param>
        /// <returns></returns>
        public async Task<bool> EnviarFotosIndividualInspeccionAsync(Foto Foto)
        {
            // Placeholders are filled in the order syncID, path, tipoPregunta; path and group are
            // URL-encoded so characters such as &, + or # reach the server as written.
            string url = string.Format(POST_IMAGENES_INSPECCION_INDIVIDUAL, Foto.ReferencialRemoto, HttpUtility.UrlEncode(Foto.NombreImagen), HttpUtility.UrlEncode(Foto.NombreGrupo));

            var uri = new Uri(url);

            List<StreamContent> streamContents = new List<StreamContent>();

            // Stays false unless a response arrives with a 2xx status. Any exception while reading
            // the token, the file or the compressed bytes, or while sending, also leaves it false.
            bool SuccessUploadResponse = false;
            try
            {
                string AccessToken = await SecureStorage.GetAsync("oauth_token");

                if (!string.IsNullOrEmpty(AccessToken))
                {
                    // The header goes on the client's DefaultRequestHeaders, so every later
                    // request from this client carries it. When no token is stored, any
                    // Authorization header already there is kept.
                    Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AccessToken);
                }



                MultipartFormDataContent form = new MultipartFormDataContent();
                // Only the media type is replaced. The boundary parameter that
                // MultipartFormDataContent generated stays on the header.
                form.Headers.ContentType.MediaType = "multipart/form-data";

                // The file is opened only to read its name and length; the body actually sent is
                // the compressed bytes below, and this FileStream is disposed when the try ends.
                using FileStream stream = new FileStream(Foto.NombreImagen, FileMode.Open);

                string filename = Path.GetFileName(stream.Name);

                StreamContent StreamItem = new StreamContent(stream, (int)stream.Length);

                // The image is compressed through the platform ICompressImages implementation that
                // DependencyService resolves. The next line replaces the content built from the
                // file stream with these bytes, and those bytes are what gets posted.
                byte[] ImageBytes = DependencyService.Get<ICompressImages>().CompressImage(Foto.NombreImagen);

                StreamItem = new StreamContent(new MemoryStream(ImageBytes), ImageBytes.Length);
                // UrlEncode turns spaces into plus signs, so a file named "foto 1.jpg" is
                // announced as "foto+1.jpg". The part is labelled image/jpeg whatever the file's
                // extension.
                StreamItem.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; filename=" + HttpUtility.UrlEncode(filename));
                StreamItem.Headers.TryAddWithoutValidation("Content-Type", "image/jpeg");
                form.Add(StreamItem);

                // Tracked so that the finally block disposes this content, and with it the
                // MemoryStream, whether the post succeeds or throws.
                streamContents.Add(StreamItem);

                // send request to API
                var response = await Client.PostAsync(url, form);

                SuccessUploadResponse = response.IsSuccessStatusCode;
            }
            catch (Exception e)
            {
                SuccessUploadResponse = false;
                new FenratoException(e, url);
            }
            finally
            {
                streamContents.ForEach(x => x.Dispose());
            }

            return SuccessUploadResponse;
        }

        /// <summary>
        /// Version 2 del envio de imagenes de forma individual 
        /// </summary>
        /// <param name="MiInspeccion"></param>
        /// <returns></returns>
        public async Task<Dictionary<string, bool>> EnviarFotosInspeccionAsyncV2(Inspeccion MiInspeccion)
        {
            bool IsSuccessUpload = false;
            string nombreImage = null;
            // Maps each photo's local path to whether its upload returned a success status. The
            // finally block adds one entry per photo, even when the upload throws.
            Dictionary<string, bool> Response = new Dictionary<string, bool>();

            string AccessToken = await SecureStorage.GetAsync("oauth_token");

            if (!string.IsNullOrEmpty(AccessToken))
            {
                // The token is read once and applied to the shared client before the loop, so
                // every photo in this call uses it.
                Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AccessToken);
            }

            // Counts the successful uploads of this call only. NumFotosEnviadas is overwritten
            // with it after each success, so with three photos where the second fails, it ends at
            // 2.
            int Counter = 0;

            foreach (var Foto in MiInspeccion.FotosInspeccion)
            {

                // The syncID comes from the inspection rather than the photo, so every photo of
                // one inspection is posted under the same ID.
                string url = string.Format(POST_IMAGENES_INSPECCION_INDIVIDUAL, MiInspeccion.ReferencialRemoto, HttpUtility.UrlEncode(Foto.NombreImagen), HttpUtility.UrlEncode(Foto.NombreGrupo));

                try
                {
                    MultipartFormDataContent form = new MultipartFormDataContent();
                    form.Headers.ContentType.MediaType = "multipart/form-data";

                    var uri = new Uri(url);

                    using FileStream stream = new FileStream(Foto.NombreImagen, FileMode.Open);

                    string filename = Path.GetFileName(stream.Name);



                    // Inserts FotoId before the extension, e.g. "img.jpg" with FotoId 7 becomes
                    // "img7.jpg", "IMG.JPG" becomes "IMG7.jpg" and "img.heic" becomes "img7.heic".
                    string NewFilename = Path.GetFileNameWithoutExtension(filename) + Foto.FotoId + Path.GetExtension(filename);
                    // The renamed file goes only into the Content-Disposition header, while the
                    // query string keeps the original path. These checks replace every
                    // case-insensitive occurrence of the extension, so "a.jpgb.jpg" becomes
                    // "a7.jpgb7.jpg".
                    var extJPG = ".jpg";
                    var extJPEG = ".jpeg";
                    var extPNG = ".png";

                    if (filename.ToLower().EndsWith(extJPG.ToLower()))
                    {
                        NewFilename = filename.Replace(extJPG, String.Format("{0}{1}", Foto.FotoId, extJPG), StringComparison.OrdinalIgnoreCase);
                    }
                    if (filename.ToLower().EndsWith(extJPEG.ToLower()))
                    {
                        NewFilename = filename.Replace(extJPEG, String.Format("{0}{1}", Foto.FotoId, extJPEG), StringComparison.OrdinalIgnoreCase);
                    }
                    if (filename.ToLower().EndsWith(extPNG.ToLower()))
                    {
                        NewFilename = filename.Replace(extPNG, String.Format("{0}{1}", Foto.FotoId, extPNG), StringComparison.OrdinalIgnoreCase);
                    }

                    filename = NewFilename;
                    StreamContent StreamItem = new StreamContent(stream, (int)stream.Length);

                    // The posted body is the compressed bytes rather than the file stream,
                    // labelled image/jpeg as in the single-photo upload.
                    byte[] ImageBytes = DependencyService.Get<ICompressImages>().CompressImage(Foto.NombreImagen);

                    StreamItem = new StreamContent(new MemoryStream(ImageBytes), ImageBytes.Length);
                    StreamItem.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; filename=" + HttpUtility.UrlEncode(filename));
                    StreamItem.Headers.TryAddWithoutValidation("Content-Type", "image/jpeg");
                    form.Add(StreamItem);

                    var response = await Client.PostAsync(url, form);

                    nombreImage = Foto.NombreImagen;
                    IsSuccessUpload = response.IsSuccessStatusCode;
                    // The sent-photo count is updated before SuccessUploadPhoto is published, so
                    // subscribers see the new count. A non-success status publishes nothing.
                    if (response.IsSuccessStatusCode)
                    {
                        InspeccionFotoActualizado FotoActualizada = new InspeccionFotoActualizado(MiInspeccion, Foto);
                        Counter += 1; 
                        MiInspeccion.NumFotosEnviadas = Counter;
                        MessagingCenter.Send(this, "SuccessUploadPhoto", FotoActualizada);
                    }


                }
                catch (Exception e)
                {
                    IsSuccessUpload = false;
                    nombreImage = Foto.NombreImagen;
                    new FenratoException(e, url);
                    // ShowError is published once for each photo whose upload throws.
                    MessagingCenter.Send(this, "ShowError", "Message");
                }
                finally
                {

                    // Dictionary.Add throws ArgumentException if the same image path appears twice
                    // in FotosInspeccion.
                    Response.Add(nombreImage, IsSuccessUpload);

                }

            }
            return Response;
        }

        #endregion
        #region Servicios Validacion
        /// <summary>
        /// Posts to the net-weight endpoint; PostValidarCampoPeso posts to the plain weight one.
        /// </summary>
        public Task<string> PostValidarCampoPesoNeto(ValidacionCampoPeso ValidacionCampoPeso)
        {
            return PostAsync<ValidacionCampoPeso, string>(ValidacionCampoPeso, POST_VALIDACION_CAMPO_PESO);
        }
        public Task<string> PostValidarCampoPeso(ValidacionCampoPeso ValidacionCampoPeso)
        {
            return PostAsync<ValidacionCampoPeso, string>(ValidacionCampoPeso, POST_VALIDAR_CAMPO_PESO);
        }
        #endregion
        #region Catalogos Generales
        public Task<List<CatalogoGeneral>> GetCatalogosGenerales(String AppVersion)
        {
            var url = GET_CATALOGO_GENERAL;

            object[] args =
            {
                 AppVersion
            };

            return GetAsync<List<CatalogoGeneral>>(url, args);

        }
        #endregion
    }
}
