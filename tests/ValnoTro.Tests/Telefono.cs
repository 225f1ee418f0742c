using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using Emulador;
using Almacen = InspeccionesApi.Almacen;
using Microsoft.AppCenter.Crashes;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Rg.Plugins.Popup.Services;
using ValnoTro.Data.Entities;
using ValnoTro.Data.Services;
using ValnoTro.Droid;
using ValnoTro.Infrastructure.ViewModels;
using ValnoTro.ViewModels;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValnoTro.Tests
{
    /// <summary>
    /// Each test gets a phone as it is switched on, its own app data folder and its own inspections
    /// server; it starts the app as Android does and acts as the user.
    /// </summary>
    public abstract class PruebaApp : IAsyncLifetime
    {
        protected WebApplication Servidor;
        protected Almacen Almacen => Servidor.Services.GetRequiredService<Almacen>();
        protected string Carpeta;

        public async Task InitializeAsync()
        {
            Telefono.Reiniciar();
            Crashes.TrackedErrors.Clear();
            Carpeta = Directory.CreateTempSubdirectory("valnotro").FullName;
            Directory.CreateDirectory(Path.Combine(Carpeta, "Documents"));
            Environment.SetEnvironmentVariable("HOME", Carpeta);
            Servidor = InspeccionesApi.Servidor.Crear(new[] { "--urls", "http://127.0.0.1:0" });
            await Servidor.StartAsync();
            Environment.SetEnvironmentVariable("VALNOTRO_API_URL", Servidor.Urls.First() + "/");
        }

        public async Task DisposeAsync()
        {
            await Servidor.StopAsync();
            await Servidor.DisposeAsync();
        }

        /// <summary>
        /// The phone's part of a start: the application is created, then the launcher activity.
        /// </summary>
        protected App Iniciar()
        {
            var aplicacion = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            aplicacion.OnCreate();
            var lanzador = typeof(MainApplication).Assembly.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            aplicacion.StartActivity(new Intent(aplicacion, lanzador));
            return (App)Xamarin.Forms.Application.Current;
        }

        /// <summary>Starts the app and keeps each page it shows from then on.</summary>
        protected List<Page> IniciarMirandoPaginas()
        {
            Iniciar();
            var paginas = new List<Page>();
            Xamarin.Forms.Application.Current.PageAppearing += (s, p) => { lock (paginas) paginas.Add(p); };
            return paginas;
        }

        /// <summary>The page on screen: the top popup, else the visible page of the stack.</summary>
        protected static Page Pantalla =>
            PopupNavigation.Instance.PopupStack.LastOrDefault() ??
            ((Xamarin.Forms.Application.Current.MainPage as NavigationPage)?.CurrentPage ?? Xamarin.Forms.Application.Current.MainPage);

        protected static T Esperar<T>(Func<T> valor, int segundos = 20) where T : class
        {
            T resultado = null;
            Esperar(() => (resultado = valor()) != null, segundos);
            return resultado;
        }

        protected static void Esperar(Func<bool> condicion, int segundos = 20)
        {
            var limite = DateTime.UtcNow.AddSeconds(segundos);
            while (!condicion())
            {
                if (DateTime.UtcNow > limite) throw new TimeoutException("La condicion no se cumplio a tiempo.");
                Thread.Sleep(20);
            }
        }

        /// <summary>A question the server adds to a form; the app gets it at the next catalogue sync.</summary>
        protected void AgregarPregunta(long formulario, long id, string texto, string grupo, int ordenGrupo, string tipo = "numero", string respuesta = "", string operandos = null, string operacion = "NO APLICA") =>
            Almacen.Datos.Preguntas.Add(new InspeccionesApi.Pregunta
            {
                FormularioGkey = formulario, FormularioPreguntaGkey = id, PreguntaDesc = texto, Grupo = grupo, OrdenGrupo = ordenGrupo, TipoPregunta = tipo,
                RespuestaDesc = respuesta, Orden = Almacen.Datos.Preguntas.Count, PreguntasOperandoString = operandos, Operacion = operacion
            });

        /// <summary>The server's question of the form, to change before the app syncs.</summary>
        protected InspeccionesApi.Pregunta PreguntaDelServidor(string texto, long formulario = 24) =>
            Almacen.Datos.Preguntas.Single(p => p.FormularioGkey == formulario && p.PreguntaDesc == texto);

        protected static PreguntaFormulario Pregunta(FormularioPageViewModel formulario, string texto) => formulario.RawPreguntas.Single(x => x.Pregunta == texto);

        /// <summary>Opens the question's group when it is closed, then taps the question.</summary>
        protected static void Tocar(FormularioPageViewModel formulario, string texto)
        {
            var pregunta = Pregunta(formulario, texto);
            var grupo = formulario.GroupedForm.Single(g => g.Key.Name == pregunta.NombreGrupo);
            if (!grupo.Key.GroupExpanded)
                formulario.GroupFormSelectedCommand.Execute(grupo);
            formulario.PreguntaFormularioSelectedCommand.Execute(pregunta);
        }

        protected static RespuestaPopupViewModel Responder(FormularioPageViewModel formulario, string texto)
        {
            Tocar(formulario, texto);
            var respuesta = PaginaConVM<RespuestaPopupViewModel>();
            Esperar(() => respuesta.ShowAceptarButton);
            return respuesta;
        }

        protected static string Aceptar(FormularioPageViewModel formulario, RespuestaPopupViewModel respuesta)
        {
            var pregunta = Pregunta(formulario, respuesta.PreguntaSelected.Pregunta);
            var anterior = pregunta.Respuesta;
            respuesta.ContestarPreguntaCommand.Execute(null);
            Esperar(() => PopupNavigation.Instance.PopupStack.Count == 0);
            Esperar(() => pregunta.Respuesta != anterior || respuesta.PreguntaSelected.Respuesta == anterior);
            return pregunta.Respuesta;
        }

        /// <summary>Answers the question through its popup, with the input its type shows.</summary>
        protected static void Contestar(FormularioPageViewModel formulario, string texto, string valor)
        {
            var respuesta = Responder(formulario, texto);
            if (respuesta.ShowInputText) respuesta.ResponseText = valor;
            else if (respuesta.ShowInputNumeric) respuesta.ResponseNumeric = valor;
            else if (respuesta.ShowInputDecimal) respuesta.ResponseDecimal = valor;
            else if (respuesta.ShowInputTimePicker) respuesta.TimeValue = TimeSpan.Parse(valor);
            else if (respuesta.ShowPickerDialog) respuesta.PickerSelection = respuesta.PickerCatalogoOptions.Items.Single(i => i.TextoLargo == valor);
            Aceptar(formulario, respuesta);
        }

        /// <summary>The required answers of DATOS GENERALES that the form does not prefill.</summary>
        protected static void LlenarDatosGenerales(FormularioPageViewModel formulario)
        {
            Contestar(formulario, "Nro. Contenedor", "CSQU3054383");
            Contestar(formulario, "Placa Camion", "ABC1234");
            Contestar(formulario, "Tipo de Caja", "22XU");
            Contestar(formulario, "Hora de Llegada", "08:30:00");
        }

        protected static void Pesar(FormularioPageViewModel formulario, string peso)
        {
            foreach (var pregunta in new[] { "Peso Neto", "Peso Bruto", "Peso Neto Orden de Corte", "Peso Bruto Orden de Corte" })
                Contestar(formulario, pregunta, peso);
        }

        protected void AgregarFotosDeGaleria(FormularioPageViewModel formulario, params string[] nombres)
        {
            Telefono.Galeria.Enqueue(nombres.Select(n => Imagen(n)).ToList());
            Telefono.Respuestas.Enqueue("Galeria");
            var antes = formulario.Photos.Count;
            Tocar(formulario, "Agregar fotos desde la Galeria Contenedor");
            Esperar(() => formulario.Photos.Count == antes + nombres.Length);
        }

        protected static void Enviar(FormularioPageViewModel formulario, string opcion)
        {
            Telefono.Respuestas.Enqueue(opcion);
            formulario.SendFormCommandV2.Execute(null);
        }

        /// <summary>A JPEG photo of the given size in the test's folder.</summary>
        protected string Imagen(string nombre, int ancho = 800, int alto = 600)
        {
            var ruta = Path.Combine(Carpeta, nombre);
            using (var bitmap = new SkiaSharp.SKBitmap(ancho, alto))
            using (var imagen = SkiaSharp.SKImage.FromBitmap(bitmap))
            using (var datos = imagen.Encode(SkiaSharp.SKEncodedImageFormat.Jpeg, 90))
            using (var archivo = File.Create(ruta))
                datos.SaveTo(archivo);
            return ruta;
        }

        /// <summary>Whether another app could open the file for itself alone now.</summary>
        protected static bool ArchivoLibre(string ruta)
        {
            try
            {
                using (File.Open(ruta, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        protected static IEnumerable<Element> Descendientes(Element elemento) =>
            ((IElementController)elemento).LogicalChildren.SelectMany(h => new[] { h }.Concat(Descendientes(h)));

        protected static T PaginaConVM<T>() where T : class => Esperar(() => Pantalla?.BindingContext as T);

        /// <summary>The dialog with this title, once the app shows it.</summary>
        protected static Dialogo Dialogo(string titulo, bool alerta = false) =>
            Esperar(() => { lock (Telefono.Dialogos) return Telefono.Dialogos.FirstOrDefault(d => d.Titulo == titulo && (!alerta || d.Mensaje != null)); });

        protected static bool SeMostro(string titulo)
        {
            lock (Telefono.Dialogos) return Telefono.Dialogos.Any(d => d.Titulo == titulo);
        }

        /// <summary>
        /// Starts the app and logs in as the user does; MainPage then syncs the catalogues, and
        /// this returns once that sync has ended.
        /// </summary>
        protected MainPageViewModel IniciarSesion(string usuario = "inspector", string clave = "Clave2026")
        {
            Iniciar();
            return Ingresar(usuario, clave);
        }

        protected MainPageViewModel Ingresar(string usuario = "inspector", string clave = "Clave2026")
        {
            var login = PaginaConVM<LoginPageViewModel>();
            login.Username = usuario;
            login.Password = clave;
            login.LoginCommand.Execute(null);
            var vm = PaginaConVM<MainPageViewModel>();
            Dialogo("Sincronización Catálogos");
            Esperar(() => PopupNavigation.Instance.PopupStack.Count == 0);
            return vm;
        }

        /// <summary>
        /// The tile of the form, "TODOS", once the home page has stored the orders.
        /// </summary>
        protected BuscarOrdenInspeccionPageViewModel BuscarOrden(MainPageViewModel inicio, long tipo, string opcion = "TODOS")
        {
            Esperar(() => new DBDataAccess<OrdenInspeccion>().Count().Result > 0);
            Telefono.Respuestas.Enqueue(opcion);
            inicio.GoToFormCommand.Execute(inicio.Forms.Single(f => f.TipoFormularioID == tipo));
            var buscador = PaginaConVM<BuscarOrdenInspeccionPageViewModel>();
            Esperar(() => buscador.OrdenesInspecciones != null);
            return buscador;
        }

        /// <summary>
        /// Logs in unless given the home page, picks the form, the order and the exporter as the user
        /// does, and answers in turn the choices the form then asks for (presentation, product).
        /// </summary>
        protected void ElegirOrden(long tipo = 24, string codigo = "OI-2026-0502", string exportadora = "AGRICOLA DEL PACIFICO S.A.", MainPageViewModel inicio = null, params string[] elecciones)
        {
            var buscador = BuscarOrden(inicio ?? IniciarSesion(), tipo);
            buscador.SelectOICommand.Execute(buscador.OrdenesInspecciones.Single(o => o.Codigo == codigo));
            var exportadoras = PaginaConVM<BuscadorExportadoraPagePopupViewModel>();
            Esperar(() => exportadoras.Exportadoras?.Count > 0);
            foreach (var eleccion in elecciones)
                Telefono.Respuestas.Enqueue(eleccion);
            Descendientes(Pantalla).OfType<Syncfusion.SfAutoComplete.XForms.SfAutoComplete>().Single().SelectedItem =
                exportadoras.Exportadoras.Single(e => e.OpcionDescripcion == exportadora);
        }

        /// <summary>ElegirOrden, then returns once the form has loaded its questions.</summary>
        protected FormularioPageViewModel AbrirFormulario(long tipo = 24, string codigo = "OI-2026-0502", string exportadora = "AGRICOLA DEL PACIFICO S.A.", MainPageViewModel inicio = null, params string[] elecciones)
        {
            ElegirOrden(tipo, codigo, exportadora, inicio, elecciones);
            var formulario = PaginaConVM<FormularioPageViewModel>();
            Esperar(() => formulario.GroupedForm != null && PopupNavigation.Instance.PopupStack.Count == 0);
            return formulario;
        }
    }
}
