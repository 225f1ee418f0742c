using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.AppModel;
using Prism.Common;
using Prism.Navigation;
using Prism.Plugin.Popups;
using Prism.Services;
using ReactiveUI.Fody.Helpers;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.SfPicker.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using static ValnoTro.CustomAppModels.CustomModels;
using ValnoTro.Data.Entities;
using ValnoTro.Data.Services;
using ValnoTro.Extensions;
using ValnoTro.Infrastructure.Services;
using ValnoTro.Infrastructure.ViewModels;
using ValnoTro.Models;
using static ValnoTro.Models.Models;
using ValnoTro.Service;
using ValnoTro.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ValnoTro.ViewModels
{
    public partial class FormularioPageViewModel : ViewModelBase, IPageLifecycleAware
    {
        #region -- Declaraciones de servicios comunes --

        public readonly DBDataAccess<Formulario> DBAccessFormulario;
        public readonly DBDataAccess<Inspeccion> DBAccessInspecciones;
        public readonly DBDataAccess<CatalogoGeneral> DBCatalogoGeneral;
        public ApiService apiService { get; set; }

        public override void Destroy()
        {
            MessagingCenter.Unsubscribe<App, List<string>>(this, "ImagesSelectedAndroid");
        }

        public FormularioPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ApiService apiService, LoaderService loaderService, UserService userService) :
            base(navigationService, pageDialogService, apiService, loaderService, userService)
        {
            DBAccessFormulario = new DBDataAccess<Formulario>();
            DBAccessInspecciones = new DBDataAccess<Inspeccion>();
            DBCatalogoGeneral = new DBDataAccess<CatalogoGeneral>();
            this.apiService = apiService;
            Photos = new ObservableCollection<Foto>();
            OpenGroup = new List<bool>();

            LoadNombresInspector = new Command(CargarNombreInspector);
            GetPreguntasFormCommand = new Command(LoadPreguntasForm);
            LoadInspeccionAEditarCommand = new Command(LoadInspeccionAEditar);
            PreguntaFormularioSelectedCommand = new Command<PreguntaFormulario>(ItemTapped);
            TomarFotosGaleriaCommad = new Command<PreguntaFormulario>(SelectFromPopUpVideo);
            GoToPhotosPageCommand = new Command(() => FormView_Opened(this, EventArgs.Empty));
            SendFormCommandV2 = new Command(IniciarEnvioEnSegundoPlano);

            // The Android gallery's result: each picked file becomes a photo of the question.
            MessagingCenter.Subscribe<App, List<string>>(this, "ImagesSelectedAndroid", (Sender, Rutas) =>
            {
                if (PreguntaFotos != null)
                    Rutas.ForEach(Ruta => Photos.Add(NuevaFoto(PreguntaFotos, Ruta)));
            });

            // A group's flag sits at its place in GetGroupedForm's order, which a group moved to the
            // end of GroupedForm does not change.
            GroupFormSelectedCommand = new Command<Grouping<Grupo, PreguntaFormulario>>((Grupo) =>
            {
                var Indice = GetGroupedForm(RawPreguntas).FindIndex(x => x.Key.Name == Grupo.Key.Name);
                OpenGroup[Indice] = !OpenGroup[Indice];
                GroupedForm = new ObservableCollection<Grouping<Grupo, PreguntaFormulario>>(GetGroupedForm(RawPreguntas));
            });
        }

        #endregion

        #region -- Declaraciones de comandos --

        public ICommand GetPreguntasFormCommand { get; set; }
        public ICommand GroupFormSelectedCommand { get; set; }
        public ICommand PreguntaFormularioSelectedCommand { get; set; }
        public ICommand TomarFotosGaleriaCommad { get; set; }
        public ICommand SendFormCommand { get; set; }
        public ICommand LoadInspeccionAEditarCommand { get; set; }
        public ICommand GoToPhotosPageCommand { get; set; }
        public ICommand LoadNombresInspector { get; set; }
        public ICommand AskPermissionsCommand { get; set; }
        public string ReferencialRemoto { get; set; }

        #endregion

        #region -- PLANTILLA INICIOS PIE --

        /// <summary>
        /// EnviarInspeccionEnSegundoPlano
        /// <para>Envia la inspección de manera asincrónica a un servidor remoto</para>
        /// <para>También ofrece la posibilidad de guardar la información de manera local, y subir la información cuando se requiera</para>
        /// </summary>
        /// <returns>Task</returns>
        private async Task EnviarInspeccionEnSegundoPlano()
        {
            var mensajeValidacion = "";

            try
            {
                // The returned text is compared against these literal button labels below, so
                // renaming a button also requires changing the matching Equals check.
                var action = await PageDialogService.DisplayActionSheetAsync("Guardar Formulario", "Cancelar", null, "GUARDAR OFFLINE", "ENVIAR - PRELIMINAR", "ENVIAR - FINAL");

                // A null or empty result, or the cancel label, ends the method without saving
                // anything.
                if (!string.IsNullOrEmpty(action) && !action.Equals("Cancelar"))
                {
                    Inspeccion MiInspeccion = null;
                    var Params = new NavigationParameters();

                    if (action.Equals("GUARDAR OFFLINE"))
                    {
                        // The offline copy is stored with status 0 and no upload is started; it
                        // remains on the phone until it is sent later.
                        MiInspeccion = GetInspeccion(GetIdDescripcionByFormulario(), "OFFLINE", 0, "-");

                        // The new record is added before the loaded one is deleted, so a failure
                        // in between leaves a duplicate rather than losing the inspection.
                        await DBAccessInspecciones.Add(MiInspeccion);

                        // Only an edited inspection that was loaded from storage is replaced; for
                        // a new form there is nothing to remove.
                        if (InspeccionCargada != null)
                            if (!NuevoFormulario)
                                await DBAccessInspecciones.EliminarInspeccion(InspeccionCargada);

                        Params.Add("Refresh", true);
                        await PageDialogService.DisplayAlertAsync(FormSelected.NombreFormulario.ToUpper(), "Inspeccion, ha sido guardada en la memoria del telefono. ", "OK");
                        await NavigationService.GoBackAsync(Params);
                    }
                    else if (action.Equals("ENVIAR - PRELIMINAR"))
                    {
                        var expValidacionPreliminar = ValidarFormularioPrevioEnvioVersionPreliminar();

                        // The validator returns a dictionary whose first key is the verdict and
                        // whose first value is the message; an empty dictionary counts as valid
                        // with an empty message.
                        var esValido = expValidacionPreliminar.Keys.Count > 0 ? expValidacionPreliminar.Keys.First() : true;
                        mensajeValidacion = expValidacionPreliminar.Values.Count > 0 ? expValidacionPreliminar.Values.First() : "";

                        if (esValido)
                        {
                            MiInspeccion = GetInspeccion(GetIdDescripcionByFormulario(), "-", Utility.ID_ETAPA_PRELIMINAR, "PRELIMINAR");

                            await DBAccessInspecciones.Add(MiInspeccion);

                            if (InspeccionCargada != null)
                                if (!NuevoFormulario)
                                    await DBAccessInspecciones.EliminarInspeccion(InspeccionCargada);

                            Params.Add("Refresh", true);

                            await PageDialogService.DisplayAlertAsync(FormSelected.NombreFormulario.ToUpper(), "La informacion, se esta procesando... ", "OK");

                            await NavigationService.GoBackAsync(Params);

                            // The upload is started after navigating back and is not awaited, so
                            // errors raised inside it do not reach this method's catch block.
                            DependencyService.Get<IUploadDataService>().SincronizarInspeccion(MiInspeccion);
                        }
                        else
                        {
                            await PageDialogService.DisplayAlertAsync("Error - " + FormSelected.NombreFormulario, mensajeValidacion, "OK");
                            DependencyService.Get<IUploadDataService>().Stop();
                            GroupedForm = new ObservableCollection<Grouping<Grupo, PreguntaFormulario>>(GetGroupedForm(RawPreguntas));
                        }
                    }
                    //ENVIAR - FINAL
                    else if (action.Equals("ENVIAR - FINAL"))
                    {
                        //Llamado al metodo que obtiene el valor del campo a validar
                        IsBusy = true;

                        // Questions are matched by trimmed, upper-cased text, so these labels must
                        // stay exactly as written in the form definitions; if there are
                        // duplicates, the first one is used.
                        PreguntaFormulario pesoNeto = RawPreguntas.FirstOrDefault(x => x.Pregunta.Trim().ToUpper().Equals("PESO NETO"));
                        PreguntaFormulario pesoBruto = RawPreguntas.FirstOrDefault(x => x.Pregunta.Trim().ToUpper().Equals("PESO BRUTO"));
                        PreguntaFormulario exportadora = RawPreguntas.FirstOrDefault(x => x.Pregunta.Trim().ToUpper().Equals("EXPORTADORA SOLICITANTE"));
                        PreguntaFormulario TipoCaja = RawPreguntas.FirstOrDefault(x => x.Pregunta.Trim().ToUpper().Equals("TIPO DE CAJA"));
                        PreguntaFormulario pesoNetoOrdenCorte = RawPreguntas.FirstOrDefault(x => x.Pregunta.Trim().ToUpper().Equals("PESO NETO ORDEN DE CORTE"));
                        PreguntaFormulario pesoBrutoOrdenCorte = RawPreguntas.FirstOrDefault(x => x.Pregunta.Trim().ToUpper().Equals("PESO BRUTO ORDEN DE CORTE"));

                        // The final validation runs before any save; when it fails nothing is
                        // written locally, the upload service is stopped and the grouped form is
                        // rebuilt from RawPreguntas so the view shows the updated field states.
                        var expValidacionFinal = await ValidarFormularioPrevioEnvioVersionFinalAsync();

                        var esValido = expValidacionFinal.Keys.Count > 0 ? expValidacionFinal.Keys.First() : true;
                        mensajeValidacion = expValidacionFinal.Values.Count > 0 ? expValidacionFinal.Values.First() : "";

                        if (esValido)
                        {
                            // The server weight checks run only when all six questions exist in
                            // this form; forms lacking any of them skip straight to the same
                            // save-and-upload steps in the else branch.
                            if (pesoNeto != null && pesoBruto != null && exportadora != null && TipoCaja != null && pesoNetoOrdenCorte != null && pesoBrutoOrdenCorte != null)
                            {
                                // The null test here can never be true because the outer condition
                                // already excludes null; only the empty or missing answer matters,
                                // and it becomes "0" so the server always receives a value.
                                if (pesoNeto == null || string.IsNullOrEmpty(pesoNeto.Respuesta))
                                    pesoNeto.Respuesta = "0";

                                if (pesoBruto == null || string.IsNullOrEmpty(pesoBruto.Respuesta))
                                    pesoBruto.Respuesta = "0";

                                if (pesoNetoOrdenCorte == null || string.IsNullOrEmpty(pesoNetoOrdenCorte.Respuesta))
                                    pesoNetoOrdenCorte.Respuesta = "0";

                                if (pesoBrutoOrdenCorte == null || string.IsNullOrEmpty(pesoBrutoOrdenCorte.Respuesta))
                                    pesoBrutoOrdenCorte.Respuesta = "0";

                                // Net and gross weight go to PostValidarCampoPesoNeto, while the
                                // cut-order weights go to PostValidarCampoPeso. A failed call
                                // throws into the catch below, so the inspection is neither saved
                                // nor uploaded.
                                await apiService.PostValidarCampoPesoNeto(new ValidacionCampoPeso
                                {
                                    IdFormularioPregunta = pesoNeto.IdPreguntaFormulario,
                                    ExportadoraCliente = exportadora.Respuesta ?? "",
                                    TipoCaja = TipoCaja.Respuesta ?? "",
                                    ValorCampo = pesoNeto.Respuesta
                                });

                                await apiService.PostValidarCampoPesoNeto(new ValidacionCampoPeso
                                {
                                    IdFormularioPregunta = pesoBruto.IdPreguntaFormulario,
                                    ExportadoraCliente = exportadora.Respuesta ?? "",
                                    TipoCaja = TipoCaja.Respuesta ?? "",
                                    ValorCampo = pesoBruto.Respuesta
                                });

                                await apiService.PostValidarCampoPeso(new ValidacionCampoPeso
                                {
                                    IdFormularioPregunta = pesoNetoOrdenCorte.IdPreguntaFormulario,
                                    ExportadoraCliente = exportadora.Respuesta ?? "",
                                    TipoCaja = TipoCaja.Respuesta ?? "",
                                    ValorCampo = pesoNetoOrdenCorte.Respuesta
                                });

                                await apiService.PostValidarCampoPeso(new ValidacionCampoPeso
                                {
                                    IdFormularioPregunta = pesoBrutoOrdenCorte.IdPreguntaFormulario,
                                    ExportadoraCliente = exportadora.Respuesta ?? "",
                                    TipoCaja = TipoCaja.Respuesta ?? "",
                                    ValorCampo = pesoBrutoOrdenCorte.Respuesta
                                });

                                // ID_ETAPA_FINAL and "FINAL" mark the final version; the preliminary
                                // branch uses ID_ETAPA_PRELIMINAR and "PRELIMINAR", and the offline
                                // save uses 0 with "OFFLINE".
                                MiInspeccion = GetInspeccion(GetIdDescripcionByFormulario(), "-", Utility.ID_ETAPA_FINAL, "FINAL");

                                await DBAccessInspecciones.Add(MiInspeccion);

                                // Unlike the offline and preliminary branches, "Refresh" is added
                                // here only when an earlier copy is deleted, so a brand-new final
                                // submission returns without asking the previous page to refresh.
                                if (InspeccionCargada != null)
                                    if (!NuevoFormulario)
                                    {
                                        await DBAccessInspecciones.EliminarInspeccion(InspeccionCargada);
                                        Params.Add("Refresh", true);
                                    }

                                await PageDialogService.DisplayAlertAsync(FormSelected.NombreFormulario.ToUpper(), "La informacion, se esta procesando... ", "OK");

                                // Navigation back happens before the upload is started, so the
                                // user leaves the form while SincronizarInspeccion continues with
                                // the saved MiInspeccion.
                                await NavigationService.GoBackAsync(Params);

                                DependencyService.Get<IUploadDataService>().SincronizarInspeccion(MiInspeccion);
                            }
                            else
                            {
                                MiInspeccion = GetInspeccion(GetIdDescripcionByFormulario(), "-", Utility.ID_ETAPA_FINAL, "FINAL");

                                await DBAccessInspecciones.Add(MiInspeccion);

                                if (InspeccionCargada != null)
                                    if (!NuevoFormulario)
                                    {
                                        await DBAccessInspecciones.EliminarInspeccion(InspeccionCargada);
                                        Params.Add("Refresh", true);
                                    }

                                await PageDialogService.DisplayAlertAsync(FormSelected.NombreFormulario.ToUpper(), "La informacion, se esta procesando... ", "OK");

                                await NavigationService.GoBackAsync(Params);

                                DependencyService.Get<IUploadDataService>().SincronizarInspeccion(MiInspeccion);
                                //Llamado asincrono a un acivity que maneja el envio de los datos a un servidor remoto en segundo plano
                            }
                        }
                        else
                        {
                            await PageDialogService.DisplayAlertAsync("Error - " + FormSelected.NombreFormulario, mensajeValidacion, "OK");
                            DependencyService.Get<IUploadDataService>().Stop();
                            GroupedForm = new ObservableCollection<Grouping<Grupo, PreguntaFormulario>>(GetGroupedForm(RawPreguntas));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string Metodo = MethodBase.GetCurrentMethod().Name;
                string Clase = MethodBase.GetCurrentMethod().DeclaringType.Name;

                // The exception object is only constructed here and is not thrown; the error is
                // then shown to the user, and IsBusy is still reset in finally.
                new FenratoException(ex, Metodo + " - " + Clase);
                // Debugger.Break pauses execution only when a debugger is attached.
                Debugger.Break();
                await PageDialogService.DisplayAlertAsync("Error inesperado", "Ocurrio un error: " + ex.Message, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// ExtractNumber
        /// <para>Metodo para extraer un numero desde un texto personalizado</para>
        /// </summary>
        /// <param name="input">string</param>
        /// <param name="numero">int</param>
        /// <returns>bool, int</returns>
        private bool TryExtractNumber(string input, out int numero)
        {
            // Usamos una expresión regular para encontrar los números
            Match match = Regex.Match(input, @"\d+");
            // Only the first run of digits is used; for "Caja 12 de 40", numero is 12. A run too
            // long for int makes TryParse return false with numero 0.
            if (match.Success)
            {
                // Convertimos el número encontrado a un entero
                return int.TryParse(match.Value, out numero);
            }
            numero = 0;
            // Si no se encuentra un número, retornamos false
            return false;
        }

        /// <summary>
        /// MetodoValidaFenrato
        /// <para>Permite añadir una excepción a los campos obligatorios del formulario</para>
        /// </summary>
        /// <returns>void</returns>
        public void MetodoValidaFenrato()
        {
            // Both groups are looked up by their display names; if a name does not match, that
            // group's exception is skipped.
            List<PreguntaFormulario> datoGrupo5 = GetGroupPreguntasByName("CONTROL DEL PESO");
            List<PreguntaFormulario> datoGrupo6 = GetGroupPreguntasByName("TERMÓGRAFOS Y FILTROS");

            //grupo 6 TERMÓGRAFOS Y FILTROS
            if (datoGrupo6 != null)
            {
                // The lookup is limited to datoGrupo6, so questions with the same text in other
                // groups are not affected.
                var preguntaTermografo = GetPreguntasByNameV2("TERMOGRAFO PROPORCIONADO POR", datoGrupo6);
                var preguntaFiltro = GetPreguntasByNameV2("FILTRO PROPORCIONADO POR", datoGrupo6);
                var preguntaFotosTermografo = GetPreguntasByNameV2("AGREGAR FOTOS DESDE LA GALERIA TERMOGRAFO", datoGrupo6);

                if (preguntaTermografo != null)
                {
                    // When both answers are "SIN TERMOGRAFO" and "SIN FILTRO", every question in
                    // the group becomes optional and locked. The two deciding questions and the
                    // gallery photo question are then unlocked again and shown green, so the user
                    // can still change the choice. The comparisons assume non-null answers, and
                    // preguntaFiltro and preguntaFotosTermografo must exist whenever preguntaTermografo does.
                    if (preguntaTermografo.Respuesta.Equals("SIN TERMOGRAFO") && preguntaFiltro.Respuesta.Equals("SIN FILTRO"))
                    {
                        datoGrupo6.ForEach(x =>
                        {
                            x.Requerido = false;
                            x.PreguntaBloqueada = true;
                        });

                        preguntaTermografo.BackgroundColorState = "#f6fef6";
                        preguntaTermografo.BorderColorState = "Green";
                        preguntaTermografo.PreguntaBloqueada = false;

                        preguntaFiltro.BackgroundColorState = "#f6fef6";
                        preguntaFiltro.BorderColorState = "Green";
                        preguntaFiltro.PreguntaBloqueada = false;

                        preguntaFotosTermografo.BackgroundColorState = "#f6fef6";
                        preguntaFotosTermografo.BorderColorState = "Green";
                        preguntaFotosTermografo.PreguntaBloqueada = false;
                    }
                }
            }

            //grupo 5 CONTROL DEL PESO
            if (datoGrupo5 != null)
            {
                var preguntaBalanza = GetPreguntasByNameV2("BALANZA", datoGrupo5);
                var preguntaBalanzaRepesa = GetPreguntasByNameV2("BALANZA DE REPESA", datoGrupo5);
                var preguntaFotosPesos = GetPreguntasByNameV2("AGREGAR FOTOS DESDE LA GALERIA AUDITORIA DE PESOS", datoGrupo5);

                if (preguntaBalanza != null)
                {
                    // The same rule applies to weight control: when both scales are answered "NO",
                    // the group is released and only the two scale questions and the photo
                    // question remain editable.
                    if (preguntaBalanza.Respuesta.Equals("NO") && preguntaBalanzaRepesa.Respuesta.Equals("NO"))
                    {
                        datoGrupo5.ForEach(x =>
                        {
                            x.Requerido = false;
                            x.PreguntaBloqueada = true;
                        });

                        preguntaBalanza.BackgroundColorState = "#f6fef6";
                        preguntaBalanza.BorderColorState = "Green";
                        preguntaBalanza.PreguntaBloqueada = false;

                        preguntaBalanzaRepesa.PreguntaBloqueada = false;
                        preguntaBalanzaRepesa.BackgroundColorState = "#f6fef6";
                        preguntaBalanzaRepesa.BorderColorState = "Green";

                        preguntaFotosPesos.PreguntaBloqueada = false;
                        preguntaFotosPesos.BackgroundColorState = "#f6fef6";
                        preguntaFotosPesos.BorderColorState = "Green";
                    }
                }
            }
        }

        #endregion

        #region -- Propiedades para mapeo de los catalogos y los campos de los formularios --

        /// <summary>
        /// Guarda el nombre completo del inspector logueado
        /// </summary>
        [Reactive]
        public string NombreInspector { get; set; }

        /// <summary>
        /// Guarda la inspección de en caso de que se haya cargado inspeccion.
        /// </summary>
        public Inspeccion InspeccionCargada { get; set; }

        /// <summary>
        /// Instancia el estado de la inspección que se cargo del dispositivo o de la nube
        /// </summary>
        public bool NuevoFormulario { get; set; }

        /// <summary>
        /// Almacena el formulario seleccionado
        /// </summary>
        [Reactive]
        public Formulario FormSelected { get; set; }

        /// <summary>
        /// Almacena las fotos tomadas con respecto a el formulario
        /// </summary>
        [Reactive]
        public ObservableCollection<Foto> Photos { get; set; }

        /// <summary>
        /// Almacena la orden de inspección seleccionada
        /// </summary>
        [Reactive]
        public OrdenInspeccion OISelected { get; set; }

        /// <summary>
        /// Mapea la información de la entidad "OrdenInspeccion" formulario ordenes de corte
        /// </summary>
        [Reactive]
        public long IdOrdenInspeccion { get; set; }

        /// <summary>
        /// Mapea el numero de orden de inspección formulario de ordenes de corte 
        /// </summary>
        [Reactive]
        public string OICodigo { get; set; }

        /// <summary>
        /// Mapea el nombre del cliente perteneciente a la orden de inspección formulario de ordenes de corte 
        /// </summary>
        [Reactive]
        public string OICliente { get; set; }

        /// <summary>
        /// Mapea la clase de contenedor formulario INICIOS DE CONTENEDOR-PRE_COOLER-M BRIDGE-PAILAS
        /// </summary>
        [Reactive]
        public string ClaseDeContenedor { get; set; }

        /// <summary>
        /// Mapea el tipo de presentación de un producto para el formulario INICIOS DE CONTENEDOR-PRE_COOLER-M BRIDGE-PAILAS
        /// </summary>
        [Reactive]
        public string TipoPresentacion { get; set; }

        /// <summary>
        /// Mapea el tipo de contenedor de banano para el formulario INICIOS DE CONTENEDOR-PRE_COOLER-M BRIDGE-PAILAS
        /// </summary>
        [Reactive]
        public string ProductoContenedorBanano { get; set; }

        /// <summary>
        /// Mapea el tipo de producto del embarque de un formulario INICIOS DE CONTENEDOR-PRE_COOLER-M BRIDGE-PAILAS
        /// </summary>
        [Reactive]
        public string ProductoEmbarque { get; set; }

        /// <summary>
        /// Mapea que tipo de productor o proveedor pertenece un embarque del formulario INICIOS DE CONTENEDOR-PRE_COOLER-M BRIDGE-PAILAS
        /// </summary>
        [Reactive]
        public int? Productores { get; set; }

        /// <summary>
        /// Mapea que tipo de producto es el ganchos de banano para un formulario INICIOS DE CONTENEDOR-PRE_COOLER-M BRIDGE-PAILAS 
        /// </summary>
        [Reactive]
        public string ProductoGanchos { get; set; }

        /// <summary>
        /// Mapea la exportadora solicitante para un formulario INICIOS DE CONTENEDOR-PRE_COOLER-M BRIDGE-PAILAS
        /// </summary>
        [Reactive]
        public string ExportadoraSolicitante { get; set; }

        public ICommand SendFormCommandV2 { get; set; }

        #endregion

        #region -- Controles tipo Sf --

        /// <summary>
        /// Almacena una ValorCatalogoGeneral de tipo pais de destino o categoría exportadora.
        /// </summary>
        [Reactive]
        public string ProductoSelected { get; set; }

        /// <summary>
        /// Almacena los grupos y las preguntas del formulario seleccionado.
        /// </summary>
        [Reactive]
        public ObservableCollection<Grouping<Grupo, PreguntaFormulario>> GroupedForm { get; set; }

        /// <summary>
        /// Indica a los elementos de la vista que un proceso está corriendo.
        /// </summary>
        [Reactive]
        public bool IsBusy { get; set; }

        #endregion

        /// <summary>
        /// Almacena la lista de objetos tipo pregunta obtenidos desde el servicio
        /// </summary>
        public List<PreguntaFormulario> RawPreguntas { get; set; }

        /// <summary>
        /// Almacena la lista de bool, para comprobar que grupo está abierto o cerrado en la vista del formulario.
        /// </summary>
        [Reactive]
        public List<bool> OpenGroup { get; set; }
    }
}
