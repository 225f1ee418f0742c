// Stand-in for the remote inspections server that Service/ApiService.cs calls: host setup and endpoints.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace InspeccionesApi
{
    /// <summary>Construye la aplicación web que imita al servidor de inspecciones.</summary>
    public static class Servidor
    {
        public const string UrlPorDefecto = "http://127.0.0.1:5080";
        public const string MensajeCredenciales = "El usuario o la contraseña son incorrectos.";
        public const string MensajeNoAutorizado = "Authorization has been denied for this request.";

        /// <summary>
        /// Construye (sin iniciar) la aplicación. Argumentos reconocidos: --urls &lt;url&gt; (por defecto
        /// http://127.0.0.1:5080) y --datos &lt;ruta&gt; (por defecto datos.json junto al binario).
        /// </summary>
        public static WebApplication Crear(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args ?? Array.Empty<string>(),
                ContentRootPath = AppContext.BaseDirectory,
            });

            builder.Logging.ClearProviders();
            builder.Logging.AddConsole();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
            builder.Logging.AddFilter("System", LogLevel.Warning);

            if (string.IsNullOrWhiteSpace(builder.Configuration["urls"]))
                builder.WebHost.UseUrls(UrlPorDefecto);

            builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = null);

            var ruta = builder.Configuration["datos"];
            if (string.IsNullOrWhiteSpace(ruta))
                ruta = Path.Combine(AppContext.BaseDirectory, "datos.json");
            else
                ruta = Path.GetFullPath(ruta, Directory.GetCurrentDirectory());

            builder.Services.AddSingleton(new Almacen(Datos.Cargar(ruta)));

            var app = builder.Build();

            app.Use(ManejarErrores);
            app.Use(ExigirToken);

            app.MapPost("/Token", (Func<HttpContext, Task<IResult>>)Token);
            app.MapGet("/api/Account/GetInformacionInspector", (Func<HttpContext, IResult>)InformacionInspector);
            app.MapGet("/api/Forms/FormulariosDisponibles", (Func<HttpContext, IResult>)FormulariosDisponibles);
            app.MapGet("/api/Forms/PreguntasFormulariov2", (Func<HttpContext, IResult>)PreguntasFormulario);
            app.MapGet("/api/ordenes/OrdenesInspeccion", (Func<HttpContext, IResult>)OrdenesInspeccion);
            app.MapGet("/api/Catalogs/catalogoGeneral", (Func<HttpContext, IResult>)CatalogoGeneral);
            app.MapPost("/api/forms/registroformulariov5", (Func<HttpContext, Task<IResult>>)RegistroFormulario);
            app.MapPost("/api/forms/ValidarCampoPeso", (Func<HttpContext, Task<IResult>>)ValidarCampoPeso);
            app.MapPost("/api/forms/ValidarCampoPesoNeto", (Func<HttpContext, Task<IResult>>)ValidarCampoPeso);
            app.MapPost("/api/forms/ImagenesFormularioIndividualV2", (Func<HttpContext, Task<IResult>>)ImagenFormulario);

            return app;
        }

        // ---------------------------------------------------------------- respuestas

        private static IResult Json(object valor, int estado = StatusCodes.Status200OK)
        {
            return Results.Text(JsonConvert.SerializeObject(valor), "application/json", Encoding.UTF8, estado);
        }

        private static IResult Error(string mensaje, int estado = StatusCodes.Status400BadRequest)
        {
            return Json(new { Message = mensaje }, estado);
        }

        private static async Task EscribirError(HttpContext ctx, string mensaje, int estado)
        {
            ctx.Response.StatusCode = estado;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            await ctx.Response.WriteAsync(JsonConvert.SerializeObject(new { Message = mensaje }), Encoding.UTF8);
        }

        private static Almacen AlmacenDe(HttpContext ctx) => ctx.RequestServices.GetRequiredService<Almacen>();

        // ---------------------------------------------------------------- middleware

        private static async Task ManejarErrores(HttpContext ctx, Func<Task> siguiente)
        {
            try
            {
                await siguiente();
            }
            catch (Exception ex) when (!ctx.Response.HasStarted)
            {
                ctx.Response.Clear();
                await EscribirError(ctx, "Error interno del servidor de inspecciones: " + ex.Message, StatusCodes.Status500InternalServerError);
            }
        }

        private static async Task ExigirToken(HttpContext ctx, Func<Task> siguiente)
        {
            if (!ctx.Request.Path.StartsWithSegments("/api", StringComparison.OrdinalIgnoreCase))
            {
                await siguiente();
                return;
            }

            string token = null;
            string cabecera = ctx.Request.Headers.Authorization.ToString();
            if (!string.IsNullOrEmpty(cabecera) && cabecera.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                token = cabecera.Substring("Bearer ".Length).Trim();

            var usuario = AlmacenDe(ctx).UsuarioDelToken(token);
            if (usuario == null)
            {
                ctx.Response.Headers.WWWAuthenticate = "Bearer";
                await EscribirError(ctx, MensajeNoAutorizado, StatusCodes.Status401Unauthorized);
                return;
            }

            ctx.Items[typeof(Usuario)] = usuario;
            await siguiente();
        }

        // ---------------------------------------------------------------- endpoints

        private static async Task<IResult> Token(HttpContext ctx)
        {
            if (!ctx.Request.HasFormContentType)
                return Error(MensajeCredenciales);

            var form = await ctx.Request.ReadFormAsync();
            string tipo = form["grant_type"].ToString();
            string nombre = form["username"].ToString();
            string clave = form["password"].ToString();

            if (!string.Equals(tipo, "password", StringComparison.Ordinal) || string.IsNullOrEmpty(nombre) || string.IsNullOrEmpty(clave))
                return Error(MensajeCredenciales);

            var almacen = AlmacenDe(ctx);
            var usuario = almacen.BuscarUsuario(nombre, clave);
            if (usuario == null)
                return Error(MensajeCredenciales);

            string token = almacen.EmitirToken(usuario.NombreUsuario);
            return Json(new
            {
                access_token = token,
                token_type = "bearer",
                expires_in = Almacen.SegundosToken,
                userName = usuario.NombreUsuario,
            });
        }

        private static IResult InformacionInspector(HttpContext ctx)
        {
            var usuario = (Usuario)ctx.Items[typeof(Usuario)];
            return Json(usuario.Nombres ?? "");
        }

        private static IResult FormulariosDisponibles(HttpContext ctx)
        {
            return Json(AlmacenDe(ctx).Datos.Formularios);
        }

        private static IResult PreguntasFormulario(HttpContext ctx)
        {
            return Json(AlmacenDe(ctx).Datos.Preguntas);
        }

        private static IResult OrdenesInspeccion(HttpContext ctx)
        {
            return Json(AlmacenDe(ctx).Datos.Ordenes);
        }

        private static IResult CatalogoGeneral(HttpContext ctx)
        {
            return Json(AlmacenDe(ctx).Datos.Catalogos);
        }

        private static async Task<IResult> RegistroFormulario(HttpContext ctx)
        {
            var reloj = Stopwatch.StartNew();
            string syncId = ctx.Request.Query["syncID"].ToString();
            if (string.IsNullOrWhiteSpace(syncId))
                return Error("Falta el parámetro syncID.");

            string cuerpo = await LeerCuerpo(ctx);
            var json = ParsearObjeto(cuerpo);
            if (json == null)
                return Error("El cuerpo de la solicitud no es un JSON válido.");

            var formularioToken = Propiedad(json, "FormularioID");
            long formularioId;
            try
            {
                formularioId = formularioToken == null || formularioToken.Type == JTokenType.Null ? 0 : formularioToken.Value<long>();
            }
            catch (Exception)
            {
                return Error("El FormularioID no es válido.");
            }

            var almacen = AlmacenDe(ctx);
            if (!almacen.Datos.Formularios.Any(f => f.TipoFormularioID == formularioId))
                return Error("El formulario " + formularioId.ToString(CultureInfo.InvariantCulture) + " no existe.");

            // Una orden que ya no existe en el servidor no se registra: la respuesta dice que no fue exitoso.
            var ordenToken = Propiedad(json, "OrdenID");
            long ordenId = ordenToken == null || ordenToken.Type != JTokenType.Integer ? 0 : ordenToken.Value<long>();
            if (!almacen.Datos.Ordenes.Any(o => o.OrdenId == ordenId))
                return Json(new
                {
                    Exitoso = false,
                    Resultado = "La orden " + ordenId.ToString(CultureInfo.InvariantCulture) + " no existe.",
                    TiempoProcesamiento = reloj.ElapsedMilliseconds,
                    Errores = 1,
                    Correctos = 0,
                });

            almacen.Inspecciones[syncId] = cuerpo;

            int correctos = Propiedad(json, "preguntas") is JArray preguntas ? preguntas.Count : 0;
            return Json(new
            {
                Exitoso = true,
                Resultado = "Formulario registrado",
                TiempoProcesamiento = reloj.ElapsedMilliseconds,
                Errores = 0,
                Correctos = correctos,
            });
        }

        /// <summary>Valida un peso (neto, bruto o de la orden de corte) contra el rango de la exportadora y el tipo de caja.</summary>
        private static async Task<IResult> ValidarCampoPeso(HttpContext ctx)
        {
            var json = ParsearObjeto(await LeerCuerpo(ctx));
            if (json == null)
                return Error("El cuerpo de la solicitud no es un JSON válido.");

            string exportadora = Texto(Propiedad(json, "ExportadoraCliente"));
            string tipoCaja = Texto(Propiedad(json, "TipoCaja"));
            string valor = Texto(Propiedad(json, "ValorCampo"));

            var rango = AlmacenDe(ctx).Datos.RangosPeso.FirstOrDefault(r =>
                string.Equals((r.Exportadora ?? "").Trim(), (exportadora ?? "").Trim(), StringComparison.OrdinalIgnoreCase) &&
                string.Equals((r.TipoCaja ?? "").Trim(), (tipoCaja ?? "").Trim(), StringComparison.OrdinalIgnoreCase));

            if (rango != null)
            {
                bool esNumero = decimal.TryParse((valor ?? "").Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var peso);
                if (!esNumero || peso < rango.Minimo || peso > rango.Maximo)
                {
                    return Error(string.Format(CultureInfo.InvariantCulture,
                        "El peso {0} no esta dentro del rango permitido ({1} - {2}) para {3} / {4}.",
                        valor, rango.Minimo, rango.Maximo, rango.Exportadora, rango.TipoCaja));
                }
            }

            return Json("OK");
        }

        private static async Task<IResult> ImagenFormulario(HttpContext ctx)
        {
            string syncId = ctx.Request.Query["syncID"].ToString();
            string path = ctx.Request.Query["path"].ToString();
            string tipoPregunta = ctx.Request.Query["tipoPregunta"].ToString();

            if (string.IsNullOrWhiteSpace(syncId))
                return Error("Falta el parámetro syncID.");
            if (string.IsNullOrWhiteSpace(path))
                return Error("Falta el parámetro path.");

            var archivo = await LeerArchivoMultipart(ctx.Request);
            if (archivo == null)
                return Error("No se recibió ningún archivo.");

            var almacen = AlmacenDe(ctx);
            almacen.Imagenes[path] = archivo.Value.Bytes;
            almacen.TiposImagen[path] = tipoPregunta ?? "";
            almacen.NombresImagen[path] = archivo.Value.Nombre ?? "";
            return Json(true);
        }

        // ---------------------------------------------------------------- utilidades

        private static async Task<string> LeerCuerpo(HttpContext ctx)
        {
            using var lector = new StreamReader(ctx.Request.Body, Encoding.UTF8);
            return await lector.ReadToEndAsync();
        }

        private static JObject ParsearObjeto(string texto)
        {
            if (string.IsNullOrWhiteSpace(texto))
                return null;
            try
            {
                return JToken.Parse(texto) as JObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static JToken Propiedad(JObject json, string nombre)
        {
            return json.GetValue(nombre, StringComparison.OrdinalIgnoreCase);
        }

        private static string Texto(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
                return null;
            return token.Type == JTokenType.String ? (string)token : Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture);
        }

        private static readonly Regex FileNameRegex = new Regex(
            "(?:^|;)\\s*filename\\*?\\s*=\\s*(?:\"(?<v>[^\"]*)\"|(?<v>[^;]*))",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Lee el cuerpo multipart a mano con MultipartReader: la app envía una parte sin "name=", y su
        /// nombre de archivo va codificado para URL sin comillas (lo que puede no ser un token válido
        /// para el parser de Content-Disposition). Devuelve la primera parte que tenga filename o, si
        /// ninguna lo tiene, la primera parte sin "name=".
        /// </summary>
        private static async Task<(byte[] Bytes, string Nombre)?> LeerArchivoMultipart(HttpRequest request)
        {
            if (!MediaTypeHeaderValue.TryParse(request.ContentType, out var tipo) ||
                !tipo.MediaType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
                return null;

            string limite = HeaderUtilities.RemoveQuotes(tipo.Boundary).ToString();
            if (string.IsNullOrEmpty(limite))
                return null;

            var lector = new MultipartReader(limite, request.Body) { BodyLengthLimit = null };
            (byte[] Bytes, string Nombre)? sinNombre = null;
            MultipartSection seccion;
            while ((seccion = await lector.ReadNextSectionAsync()) != null)
            {
                string disposicion = seccion.ContentDisposition ?? "";
                using var memoria = new MemoryStream();
                await seccion.Body.CopyToAsync(memoria);

                var coincidencia = FileNameRegex.Match(disposicion);
                if (coincidencia.Success)
                {
                    string nombre = coincidencia.Groups["v"].Value.Trim();
                    if (nombre.StartsWith("UTF-8''", StringComparison.OrdinalIgnoreCase))
                        nombre = nombre.Substring("UTF-8''".Length);
                    return (memoria.ToArray(), WebUtility.UrlDecode(nombre));
                }

                bool tieneName = Regex.IsMatch(disposicion, "(?:^|;)\\s*name\\s*=", RegexOptions.IgnoreCase);
                if (!tieneName && sinNombre == null)
                    sinNombre = (memoria.ToArray(), null);
            }
            return sinNombre;
        }
    }
}
