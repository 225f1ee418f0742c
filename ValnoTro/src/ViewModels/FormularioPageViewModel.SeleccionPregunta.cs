/*
 * Handles taps on form questions and, by question type and id, either starts the gallery command,
 * shows an observations, hooks, cluster-washing or OC option picker, toggles a yes/no answer and
 * saves it, or opens the RespuestaModal page with navigation parameters. PopUpIsVisible is the
 * shared flag that makes taps arriving while a flow is open do nothing. A separate helper lets the
 * user pick up to 20 images from the device gallery within five minutes, then opens and disposes
 * each picked file.
 */
using Prism.AppModel;
using Prism.Navigation;
using ValnoTro.Data.Entities;
using ValnoTro.Utils;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using ValnoTro.Infrastructure.ViewModels;
using NativeMedia;

namespace ValnoTro.ViewModels
{
    public partial class FormularioPageViewModel : ViewModelBase, IPageLifecycleAware
    {
        #region Events

        /// <summary>
        /// The checks and answer edits below use the clone pregQ, while the gallery command is
        /// given the original PregSelected.
        /// </summary>
        public async void ItemTapped(PreguntaFormulario PregSelected)
        {
            var pregQ = PregSelected.Clone();
            // A tap while the flag is set returns at once, so repeated taps cannot open a second
            // flow.
            if (PopUpIsVisible) { return; }
            if (pregQ.PreguntaBloqueada)
            {

                await PageDialogService.DisplayAlertAsync(pregQ.Pregunta, $"Pregunta se encuentra bloqueada ", "OK");
                return;

            }

            // The picker branches clear the flag before awaiting their pickers, so taps during
            // those pickers are accepted; the other branches keep it set until the end of the
            // method.
            PopUpIsVisible = true;
            // The type test ignores case, so "Galeria", "VERIMAGENES" or any type containing
            // "imagenes" goes to the gallery command.
            if (pregQ.TipoPregunta.ToLower().Contains("galeria")||
                pregQ.TipoPregunta.ToLower().Equals("verimagenes") || 
                pregQ.TipoPregunta.ToLower().Contains("imagenes"))
            {
                TomarFotosGaleriaCommad.Execute(PregSelected);
            }
            else if (Utility.LISTA_PREGUNTAS_OBSERVACIONES.ToList().Contains(pregQ.IdPreguntaFormulario))
            {
                PopUpIsVisible = false;
                await MostrarOpcionesObservacionesAsync(pregQ);
            }
            else if (Utility.ID_PREGUNTA_GANCHOS_OBSERVACIONES == pregQ.IdPreguntaFormulario)
            {
                PopUpIsVisible = false;
                await MostrarOpcionesObservacionesGanchosAsync(pregQ);
            }
            else if (Utility.ID_PREGUNTA_GANCHOS_LAVADO_RACIMO == pregQ.IdPreguntaFormulario)
            {
                PopUpIsVisible = false;
                await MostrarOpcionesLavadoRacimosAsync(pregQ);
            }
            else if (Utility.LISTA_NRO_OC.Contains(pregQ.IdPreguntaFormulario))
            {
                PopUpIsVisible = false;
                await MostrarOpcionesOC(pregQ);
            }
            else if (pregQ.TipoPregunta.ToLower().Equals("si-no"))
            {
                // Any answer other than exactly "NO", including an empty or null one, becomes
                // "NO"; only "NO" flips to "SI".
                var newVal = "NO".Equals(pregQ.Respuesta) ? "SI" : "NO";
                pregQ.Respuesta = newVal;
                // The toggled answer is saved straight away, with no page opened.
                await ContestaPreguntaYActualizaAsync(pregQ,false,false);
            }
            else
            {
                // Every modal call receives the cloned question and the current product; which
                // other keys are added depends on the form.
                var navParams = new NavigationParameters
                {
                    { "PreguntaSelected", pregQ },
                    { "ProductoSelected", ProductoSelected }
                };

                if (pregQ.IdFormulario == Utility.ID_FORMULARIO_CONTENEDORES_BANANO || pregQ.IdFormulario == Utility.ID_FORMULARIO_CONTENEDORES_PLATANO)
                {
                    // For the container-type question, ClaseDeEmpaque is always added, and it is
                    // null when no "TIPO DE EMPAQUE" question is found.
                    if (pregQ.Pregunta.ToUpper().Contains("TIPO DE CONTENEDOR"))
                    {
                        var claseDeEmpaque = GetPreguntasByNameV3("TIPO DE EMPAQUE");
                        navParams.Add("ClaseDeEmpaque", claseDeEmpaque?.Respuesta);
                        navParams.Add("OI", OICliente);
                        // Debugger.Break only pauses a run that has a debugger attached.
                        if (!(await NavigationService.NavigateAsync("RespuestaModal", navParams)).Success)
                            Debugger.Break();
                    }
                    else
                    {

                        var claseDeEmpaque = GetPreguntasByNameV3("TIPO DE EMPAQUE");
                        // Other container-form questions receive ClaseDeEmpaque only when the
                        // packaging answer is non-empty; otherwise the modal opens with OI alone.
                        if (claseDeEmpaque != null && !(claseDeEmpaque.Respuesta == null || string.IsNullOrEmpty(claseDeEmpaque.Respuesta)))
                        {
                            navParams.Add("ClaseDeEmpaque", claseDeEmpaque.Respuesta);
                            navParams.Add("OI", OICliente);
                            if (!(await NavigationService.NavigateAsync("RespuestaModal", navParams)).Success)
                                Debugger.Break();
                        }
                        else if (pregQ.IdFormulario == Utility.ID_FORMULARIO_CONTENEDORES_BANANO || pregQ.IdFormulario == Utility.ID_FORMULARIO_CONTENEDORES_PLATANO)
                        {
                            navParams.Add("OI", OICliente);
                            if (!(await NavigationService.NavigateAsync("RespuestaModal", navParams)).Success)
                                Debugger.Break();
                        }

                    }
                }
                else
                {
                    navParams.Add("OI", OICliente);
                    if (!(await NavigationService.NavigateAsync("RespuestaModal", navParams)).Success)
                        Debugger.Break();
                }
            }
 
            // Reached by every branch except the blocked-question alert, which returns before the
            // flag is set.
            PopUpIsVisible = false;
        }

        #endregion

        /// <summary>
        /// If picking throws or is cancelled after five minutes, the exception is caught, files
        /// stays null and no file is processed.
        /// </summary>
        private async Task GetFotosDesdeGaleria()
        {
            IMediaFile[] files = null;

            using (var cts = new System.Threading.CancellationTokenSource())
            {

                try
                {
                    // The request allows at most 20 items, all of them images.
                    var request = new MediaPickRequest(20, NativeMedia.MediaFileType.Image);
                    request.PresentationSourceBounds = System.Drawing.Rectangle.Empty;
                    request.UseCreateChooser = true;
                    request.Title = "Escoger fotos para la inspeccion";

                    cts.CancelAfter(TimeSpan.FromMinutes(5));
                    var results = await MediaGallery.PickAsync(request, cts.Token);
                    // A null result or a null file list both leave files null.
                    files = results?.Files?.ToArray();
                }
                catch (Exception)
                {

                }
            }
            if (files != null)
            {
                foreach (var file in files)
                {
                    // Each file is opened and then disposed inside the using block.
                    using (var stream = await file.OpenReadAsync())
                    {
                        // The file is disposed while its stream is still open; the stream itself
                        // is disposed when the using block ends.
                        file.Dispose();
                    }
                }
            }
        }
    }
}
