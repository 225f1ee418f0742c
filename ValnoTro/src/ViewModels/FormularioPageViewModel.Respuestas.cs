/*
 * Handles one answer entered on the form page: it checks the answer, writes it into the matching
 * item of the grouped form, colours that item and triggers autocalculation.
 * ContestaPreguntaYActualizaAsync drives the path. It works on a clone of the selected question,
 * calls ValidarRespuesta for a pass/fail result, then applies form-specific weight and box checks
 * before storing the value and its colour state. ValidarRespuesta picks its checks by question
 * type and by the id lists in Utility, and some branches also change other questions in
 * RawPreguntas, such as required and locked flags or the producer groups.
 * PrecargarInformacionFormulario fills, locks and regroups questions when the form is loaded.
 */
using Prism.Commands;
using Prism.AppModel;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using static ValnoTro.CustomAppModels.CustomModels;
using System.Collections.Generic;
using ValnoTro.Data.Entities;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ValnoTro.Utils;
using static ValnoTro.Utils.Utility;
using ValnoTro.Infrastructure.ViewModels;
using ValnoTro.Infrastructure.Services;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.SfPicker.XForms;
using Prism.Events;

namespace ValnoTro.ViewModels
{
    public partial class FormularioPageViewModel : ViewModelBase, IPageLifecycleAware
    {
        #region Commands 

        #region metodos
        /// <summary>
        /// Entry point after a question is answered. EsTerceraVez is only passed on to
        /// SetValorPreguntaAutocalculada, and esValorPrecargado is not read here.
        /// </summary>
        public async Task ContestaPreguntaYActualizaAsync(PreguntaFormulario PreguntaSelected, bool EsTerceraVez = false, bool? esValorPrecargado = false)
        {
            // Only null is rejected here; an empty string goes on to validation.
            if (PreguntaSelected.Respuesta == null)
            {
                await PageDialogService.DisplayAlertAsync(PreguntaSelected.Pregunta, "Debe escoger un valor de la lista.", "OK");
                return;
            }

            PreguntaFormulario PreguntaGrupoBuscada = null;
            // The checks and the later autocalculation read this copy, so the group item is only
            // written once ValidarRespuesta accepts the value.
            var PreguntaEscogida = PreguntaSelected.Clone();
            var Encontrada = false;

            // These locals are captured by the lambdas below and read after the loop to choose
            // between the alert and the autocalculation.
            var IsValid = true;
            var Message = "";

            // For the empty-container form, the "TIPO DE NOVEDAD" rule runs on the original
            // question before the search below.
            if (FormSelected.TipoFormularioID == Utility.ID_FORMULARIO_VACIOS)
            {
                SetRequeridaPreguntaMedidasCantidad(PreguntaSelected);
            }
            // GroupedForm.ToList() and x.ToList() iterate over copies, which lets the inner body
            // remove and reinsert items in x without breaking the enumeration.
            GroupedForm.ToList().ForEach(x =>
                {
                    // Groups are matched by exact, case-sensitive name.
                    if (x.Key.Name.Equals(PreguntaEscogida.NombreGrupo))
                    {
                        // The async lambda makes this an async void delegate, and ForEach does not
                        // await it. Code up to the first await runs at once. After an await, such
                        // as an alert in a weight check, the rest runs later, and
                        // SetValorPreguntaAutocalculada below may already have run, so a check
                        // puts the previous answer back before its alert. A return inside the
                        // lambda only leaves that lambda.
                        x.ToList().ForEach(async y =>
                        {
                            // Encontrada stops the body after the first item with the same id,
                            // even if several groups share the name. It becomes true only at the
                            // end of the body, after the checks that may await.
                            if (!Encontrada && y.IdPreguntaFormulario == PreguntaEscogida.IdPreguntaFormulario)
                            {
                                var resultadoValidacion = ValidarRespuesta(PreguntaEscogida);
                                // ValidarRespuesta always returns a dictionary with exactly one
                                // entry, so Single reads the result and its message.
                                IsValid = resultadoValidacion.Keys.Single();
                                Message = resultadoValidacion.Values.Single();
                                if (IsValid)
                                {
                                    PreguntaGrupoBuscada = y;
                                    var indexPregunta = x.IndexOf(PreguntaGrupoBuscada);
                                    var RespuestaAnterior = PreguntaGrupoBuscada.Respuesta;


                                    if (y.Pregunta.Equals("Observaciones"))
                                    {
                                        // Observaciones accumulate: with a stored "A" and a new
                                        // "B", the combined text "A,B" is passed through
                                        // ValidateObservaciones. The answer "ELIMINAR COMENTARIOS"
                                        // clears the field instead.
                                        var respuestaAgrupada = PreguntaGrupoBuscada.Respuesta + "," + PreguntaEscogida.Respuesta;
                                        PreguntaGrupoBuscada.Respuesta = PreguntaEscogida.Respuesta.Equals("ELIMINAR COMENTARIOS") ? "" : respuestaAgrupada.ValidateObservaciones();
                                    }
                                    else
                                    {
                                        // The stored answer is replaced here, before the weight
                                        // and box checks below. If one of those checks rejects the
                                        // value, it writes the previous answer back to the group
                                        // item.
                                        PreguntaGrupoBuscada.Respuesta = PreguntaEscogida.Respuesta;
                                    }

                                    // The weight and box checks apply only to the two container
                                    // forms.
                                    if (Utility.ID_FORMULARIO_CONTENEDORES_PLATANO == PreguntaEscogida.IdFormulario || Utility.ID_FORMULARIO_CONTENEDORES_BANANO == PreguntaEscogida.IdFormulario)
                                    {
                                        if (PreguntaEscogida.Pregunta.Contains("Peso Bruto"))
                                        {
                                            var preguntaPesoBrutoOC = GetPreguntasByNameV3("Peso Bruto Orden de Corte");
                                            if (preguntaPesoBrutoOC != null)
                                            {
                                                // Both values are read in the current culture. An
                                                // empty or non-numeric one skips the check.
                                                if (double.TryParse(preguntaPesoBrutoOC.Respuesta, out var valPesoBrutoOC) && double.TryParse(PreguntaEscogida.Respuesta, out var valPesoBruto))
                                                {
                                                    // Example: with 1200 in the cut order and 1150
                                                    // entered, the previous answer is restored and the
                                                    // alert shown; 1200 or more is kept.
                                                    if (valPesoBruto < valPesoBrutoOC)
                                                    {
                                                        // Only the group item is restored; the clone still
                                                        // holds the rejected value.
                                                        PreguntaGrupoBuscada.Respuesta = RespuestaAnterior;
                                                        await PageDialogService.DisplayAlertAsync(PreguntaEscogida.Pregunta, "El Peso Bruto No puede ser menor al Peso Bruto Orden de Corte", "OK");
                                                        return;
                                                    }
                                                }
                                            }
                                        }

                                        else if (PreguntaEscogida.Pregunta.Contains("Peso Neto"))
                                        {
                                            var preguntaPesoNetoOC = GetPreguntasByNameV3("Peso Neto Orden de Corte");
                                            if (preguntaPesoNetoOC != null)
                                            {
                                                if (double.TryParse(preguntaPesoNetoOC.Respuesta, out var valPesoNetoOC) && double.TryParse(PreguntaEscogida.Respuesta, out var valPesoNeto))
                                                {
                                                    if (valPesoNeto < valPesoNetoOC)
                                                    {
                                                        PreguntaGrupoBuscada.Respuesta = RespuestaAnterior;
                                                        await PageDialogService.DisplayAlertAsync(PreguntaEscogida.Pregunta, "El Peso Neto No puede ser menor al Peso Neto Orden de Corte", "OK");
                                                        return;
                                                    }
                                                }
                                            }
                                        }
                                        else if (PreguntaEscogida.Pregunta.Equals("Cajas en Planta"))
                                        {
                                            var preguntaCajasDespachadas = GetPreguntasByNameV3("Cajas Procesadas Despachadas");
                                            // This assumes the "Cajas Procesadas Despachadas"
                                            // question exists. An empty or non-numeric answer
                                            // counts as 0.
                                            int.TryParse(preguntaCajasDespachadas.Respuesta, out var valCajasDespachadas);

                                            // Accepts 0 or a value below the dispatched count.
                                            // Example: with 100 dispatched, 99 passes, while 100
                                            // gives 100 > 99 and is reset.
                                            if (int.TryParse(PreguntaEscogida.Respuesta, out var valCajasPlanta) && valCajasPlanta != 0 && valCajasPlanta > (valCajasDespachadas) - 1)
                                            {
                                                // Both the clone and the group item are reset.
                                                PreguntaGrupoBuscada.Respuesta = PreguntaEscogida.Respuesta = "0";
                                                await PageDialogService.DisplayAlertAsync(PreguntaEscogida.Pregunta, "Cajas en planta debe ser menor a Cajas procesadas despachadas", "OK");
                                                return;
                                            }
                                        }
                                    }
                                    // These run with the clone for each answer that got past the
                                    // checks above.
                                    ValidarTermografos(PreguntaEscogida);
                                    ValidateBalanzaPreguntas(PreguntaEscogida);

                                    // Colour states: locked items are grey, answered ones green,
                                    // empty ones white.
                                    if (PreguntaGrupoBuscada.PreguntaBloqueada)
                                    {
                                        PreguntaGrupoBuscada.BackgroundColorState = "#F0F0F0";
                                        PreguntaGrupoBuscada.BorderColorState = "LightGray";
                                    }
                                    else if (!string.IsNullOrEmpty(PreguntaGrupoBuscada.Respuesta))
                                    {
                                        // For inspected units with MANOS presentation, values up
                                        // to 60 are stored doubled: 30 becomes "60", while 61
                                        // stays 61. Only the group item gets the doubled value;
                                        // the clone handed to the autocalculation keeps the
                                        // entered number. int.Parse expects an integer answer
                                        // here.
                                        if (PreguntaEscogida.IdPreguntaFormulario == Utility.ID_PREGUNTA_CONTENEDOR_BANANO_UNIDADES_INSPECCIONADAS ||
                                            PreguntaEscogida.IdPreguntaFormulario == Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_UNIDADES_INSPECCIONADAS ||
                                            PreguntaEscogida.IdPreguntaFormulario == Utility.ID_PREGUNTA_EMBARQUE_UNIDADES_INSPECCIONADAS)
                                        {
                                            if (TipoPresentacion.Equals("MANOS") && int.Parse(PreguntaEscogida.Respuesta) <= 60)
                                            {
                                                PreguntaGrupoBuscada.Respuesta = (int.Parse(PreguntaEscogida.Respuesta) * 2)
                                                    .ToString();
                                            }
                                        }

                                        PreguntaGrupoBuscada.BackgroundColorState = "#f6fef6";
                                        PreguntaGrupoBuscada.BorderColorState = "Green";
                                    }
                                    else if (string.IsNullOrEmpty(PreguntaGrupoBuscada.Respuesta))
                                    {
                                        PreguntaGrupoBuscada.BackgroundColorState = "White";
                                        PreguntaGrupoBuscada.BorderColorState = "LightGray";
                                    }

                                    // Removing and reinserting the same object at its index
                                    // replaces that slot while keeping the order of the group.
                                    x.RemoveAt(indexPregunta);
                                    x.Insert(indexPregunta, PreguntaGrupoBuscada);

                                    Encontrada = true;
                                    // Raised after each stored answer so bindings to GroupedForm
                                    // refresh.
                                    this.RaisePropertyChanged(nameof(GroupedForm));
                                }
                            }
                        });

                    }
                });

            // A validation failure only shows its message. The group item was not updated, and the
            // autocalculation runs only for a valid answer.
            if (!IsValid)
            {
                // IsValid and Message are set before any await inside the lambda, so they hold the
                // result here. When no item matched the id, IsValid stays true and the
                // autocalculation still runs.
                await PageDialogService.DisplayAlertAsync(PreguntaEscogida.Pregunta, Message, "OK");
            }
            else
                SetValorPreguntaAutocalculada(PreguntaEscogida, EsTerceraVez);
        }


        /// <summary>
        /// Applies only when the answered question is "TIPO DE NOVEDAD". Every other question of its
        /// group becomes required and unlocked if the answer has a "U" segment when split by "-",
        /// and otherwise becomes optional, locked and cleared. Example: "A-U" unlocks them, while
        /// "AU" does not.
        /// </summary>
        public void SetRequeridaPreguntaMedidasCantidad(PreguntaFormulario PreguntaContestada)
        {
            // Both values are computed once for the whole loop. Split("-") needs a non-null
            // answer.
            var preguntaUpper = PreguntaContestada.Pregunta.ToUpper();
            var respuestaContieneU = PreguntaContestada.Respuesta.Split("-").Contains("U");
            RawPreguntas.ForEach(x =>
            {
                // The group name of the answered question is upper-cased but x.NombreGrupo is not,
                // so only groups stored in upper case match. The answered question itself is
                // excluded.
                var esMismaGrupo = x.NombreGrupo.Equals(PreguntaContestada.NombreGrupo.ToUpper())
                    && x.IdPreguntaFormulario != PreguntaContestada.IdPreguntaFormulario;
                if (preguntaUpper.Equals("TIPO DE NOVEDAD") && esMismaGrupo)
                {
                    x.Requerido = respuestaContieneU;
                    x.PreguntaBloqueada = !respuestaContieneU;
                    x.Respuesta = respuestaContieneU ? x.Respuesta: "";
                }
                // Every other question of the group is refreshed through ActualizaEstadoPregunta,
                // whether or not the answered question was "TIPO DE NOVEDAD".
                if (esMismaGrupo)
                {
                    ActualizaEstadoPregunta(x);
                }
            });
        }

        /// <summary>
        /// Runs the checks for one answer and returns a single-entry dictionary that maps validity
        /// to a message; a valid answer maps true to an empty string. The branch is chosen by
        /// TipoPregunta, compared in lower case, and then by the id lists in Utility; any other
        /// type passes. Within a branch the first matching list wins, but a later check in the same
        /// branch can overwrite IsValid and Message. Some branches also change other questions.
        /// VerificarRespuesta writes to the same IsValid and Message.
        /// </summary>
        public Dictionary<bool, string> ValidarRespuesta(PreguntaFormulario PreguntaGrupoBuscada)
        {
            var retorno = new Dictionary<bool, string>();

            var IsValid = true;
            var Message = "";

            if (PreguntaGrupoBuscada.TipoPregunta.ToLower().Equals("texto"))
            {
                // Ids in LISTA_PREGUNTAS_SIN_ESPACIO take only letters and digits. The container,
                // observation and confirmation checks below apply only to ids outside that list.
                if (Utility.LISTA_PREGUNTAS_SIN_ESPACIO.ToList().Contains(PreguntaGrupoBuscada.IdPreguntaFormulario))
                {
                    // An empty answer passes, since All is true when there are no characters.
                    // "ABC-123" fails because of the dash. The plate, trip and order number checks
                    // run only when this passes.
                    if (!PreguntaGrupoBuscada.Respuesta.All(char.IsLetterOrDigit) ||
                        PreguntaGrupoBuscada.Respuesta.Any(x => char.IsWhiteSpace(x)))
                    {
                        IsValid = false;
                        Message = "No debe contener espacios, ni caracteres especiales.";
                    }
                    else if (Utility.LISTA_VALIDACIONES_PLACA_CAMION.ToList().Contains(PreguntaGrupoBuscada.IdPreguntaFormulario))
                    {
                        if (!Utility.ValidarPlacaCamion(PreguntaGrupoBuscada.Respuesta))
                        {
                            IsValid = false;
                            Message = "Debe constar de 6 o 7 caracteres: 3 letras y 3 o 4 numeros";
                        }
                    }
                    else if (Utility.LISTA_VALIDACIONES_NRO_VIAJE.ToList().Contains(PreguntaGrupoBuscada.IdPreguntaFormulario))
                    {
                        if (!Utility.ValidarNumeroViaje(PreguntaGrupoBuscada.Respuesta))
                        {
                            IsValid = false;
                            Message = "Debe constar de 3 caracteres o mas.";
                        }
                    }
                    else if (Utility.LISTA_NRO_OC.ToList().Contains(PreguntaGrupoBuscada.IdPreguntaFormulario))
                    {
                        // This only updates the required flags of the destination questions and
                        // never makes the answer invalid.
                        ValidarNROOC_Condicion(PreguntaGrupoBuscada);
                    }
                }
                else if (Utility.LISTA_VALIDACIONES_ALGORITMO_NRO_CONTENEDOR.ToList().Contains(PreguntaGrupoBuscada.IdPreguntaFormulario))
                {
                    if (!Utility.ValidarCodigoContenedor(PreguntaGrupoBuscada.Respuesta))
                    {
                        IsValid = false;
                        Message = "Ingrese un codigo de Contenedor, valido.";
                    }
                }
                else if (Utility.LISTA_PREGUNTAS_OBSERVACIONES.ToList().Contains(PreguntaGrupoBuscada.IdPreguntaFormulario))
                {
                    if (!Utility.ValidateMaxNumeroCaracteres(500, PreguntaGrupoBuscada.Respuesta))
                    {
                        IsValid = false;
                        Message = "Debe tener maximo 50 caracteres.";
                    }
                }
                
                else if (PreguntaGrupoBuscada.Pregunta.ToUpper().Contains("CONFIRMAR")
                    && (PreguntaGrupoBuscada.Pregunta.ToUpper().Contains("AGENCIA NAVIERA")
                    || PreguntaGrupoBuscada.Pregunta.ToUpper().Contains("CANDADO SATELITAL")
                    || PreguntaGrupoBuscada.Pregunta.ToUpper().Contains("SELLO TRUST CONTROL")))
                {
                    if (PreguntaGrupoBuscada.Pregunta.ToUpper().Contains("AGENCIA NAVIERA"))
                    {
                        // Example: "AGENCIA NAVIERA" answered "X" with the confirmation answered
                        // "Y" gives the message "CONFIRMAR AGENCIA NAVIERA debe ser igual AGENCIA
                        // NAVIERA ".
                        VerificarRespuesta("AGENCIA NAVIERA", PreguntaGrupoBuscada.Respuesta);
                    }

                    if (PreguntaGrupoBuscada.Pregunta.ToUpper().Contains("CANDADO SATELITAL"))
                    {
                        VerificarRespuesta("CANDADO SATELITAL", PreguntaGrupoBuscada.Respuesta);
                    }

                    if (PreguntaGrupoBuscada.Pregunta.ToUpper().Contains("SELLO TRUST CONTROL"))
                    {
                        VerificarRespuesta("SELLO TRUST CONTROL", PreguntaGrupoBuscada.Respuesta);
                    }
                }
            }
            else if (PreguntaGrupoBuscada.TipoPregunta.ToLower().Equals("decimal"))
            {
                if (Utility.LISTA_PREGUNTAS_1ENTERO_2DECIMALES.ToList().Contains(PreguntaGrupoBuscada.IdPreguntaFormulario) &&
                    Utility.LISTA_PREGUNTAS_2ENTEROS_2DECIMALES.ToList().Contains(PreguntaGrupoBuscada.IdPreguntaFormulario))
                {
                    // Both shapes are tried, and the answer fails only if it matches neither. The
                    // range check for the finger length list runs only when a shape matched.
                    var noEs2_2 = !Utility.ValidarDecimales(PreguntaGrupoBuscada.Respuesta, 2, 2);
                    var noEs1_2 = !Utility.ValidarDecimales(PreguntaGrupoBuscada.Respuesta, 1, 2);
                    if (noEs2_2 && noEs1_2)
                    {
                        IsValid = false;
                        if (noEs2_2)
                        {
                            Message = "Debe estar formado por: 2 enteros y 2 decimales.";
                        }
                        else if (noEs1_2)
                        {
                            Message = "Debe estar formado por: 1 enteros y 2 decimales.";
                        }
                    }
                    else if (Utility.LISTA_VALIDACION_LARGO_DEDOS_PROM.ToList().Contains(PreguntaGrupoBuscada.IdPreguntaFormulario))
                    {
                        if (!Utility.ValidaRangoDecimal(8, 13, PreguntaGrupoBuscada.Respuesta))
                        {
                            IsValid = false;
                            Message = "Rango de valores permitidos: " + 8 + "-" + 13;
                        }
                    }
                }
                else if (Utility.LISTA_PREGUNTAS_1ENTERO_1DECIMAL.ToList().Contains(PreguntaGrupoBuscada.IdPreguntaFormulario))
                {
                    if (!Utility.ValidarDecimales(PreguntaGrupoBuscada.Respuesta, 1, 1))
                    {
                        IsValid = false;
                        Message = "Debe estar formado por: 1 entero y 1 decimal.";
                    }
                }
                else if (PreguntaGrupoBuscada.Pregunta.ToLower().Contains("calibración promedio"))
                {
                    if (!Utility.ValidaRangoDecimal(25, 60, PreguntaGrupoBuscada.Respuesta))
                    {
                        IsValid = false;
                        Message = "Rango de valores permitidos: " + 25 + "-" + 60;
                    }

                    if (!Utility.ValidarDecimales(PreguntaGrupoBuscada.Respuesta, 2, 2))
                    {
                        IsValid = false;
                        Message = "Debe estar formado por: 2 enteros y 2 decimales.";
                    }
                }
                else if (Utility.LISTA_PREGUNTAS_2ENTEROS_2DECIMALES.ToList().Contains(PreguntaGrupoBuscada.IdPreguntaFormulario) ||
                         PreguntaGrupoBuscada.Pregunta.ToLower().Contains("calibración promedio"))
                {
                    // The range checks below run only when the 2-and-2 shape is valid. Which one
                    // runs depends on the id list, the form or the question text.
                    if (!Utility.ValidarDecimales(PreguntaGrupoBuscada.Respuesta, 2, 2))
                    {
                        IsValid = false;
                        Message = "Debe estar formado por: 2 enteros y 2 decimales.";
                    }
                    else if (Utility.LISTA_VALIDACION_NRO_CLUSTER_CAJA_PROM.ToList().Contains(PreguntaGrupoBuscada.IdPreguntaFormulario))
                    {
                        if (!Utility.ValidaRangoDecimal(8, 45, PreguntaGrupoBuscada.Respuesta))
                        {
                            IsValid = false;
                            Message = "Rango de valores permitidos: " + 8 + "-" + 45;
                        }
                    }
                    else if (Utility.LIST_VALIDACION_NRO_DEDOS_MANO_PROM.ToList().Contains(PreguntaGrupoBuscada.IdPreguntaFormulario))
                    {
                        if (!Utility.ValidaRangoDecimal(11, 24, PreguntaGrupoBuscada.Respuesta))
                        {
                            IsValid = false;
                            Message = "Rango de valores permitidos: " + 11 + "-" + 24;
                        }
                    }
                    else if (PreguntaGrupoBuscada.IdFormulario== Utility.ID_FORMULARIO_GANCHOS)
                    {                        
                        // For the hooks form the range follows ProductoGanchos; any other product
                        // gets no range check.
                        if (ProductoGanchos.Equals("BANANO"))
                        {
                            if (!Utility.ValidaRangoDecimal(39, 46, PreguntaGrupoBuscada.Respuesta))
                            {
                                IsValid = false;
                                Message = "Rango de valores permitidos: " + 39 + "-" + 46;
                            }
                        }
                        else if (ProductoGanchos.Equals("PLATANO"))
                        {
                            if (!Utility.ValidaRangoDecimal(50, 58, PreguntaGrupoBuscada.Respuesta))
                            {
                                IsValid = false;
                                Message = "Rango de valores permitidos: " + 50 + "-" + 58;
                            }
                        }
                    }
                    else if (PreguntaGrupoBuscada.Pregunta.Equals("Peso Neto"))
                    {
                        // "Peso Neto" never fails here. It makes "Autorizado Por" required and
                        // unlocked when the catalogue net weight is greater than the entered one.
                        // Example: a catalogue value of 20.50 with 19.80 entered makes it
                        // required, while 21.00 entered makes it optional and locked. Both values
                        // are converted in the current culture.
                        var preguntaPesoNetoCatalogo = RawPreguntas.FirstOrDefault(x => x.Pregunta.Equals("Peso Neto Catálogo"));
                        if (preguntaPesoNetoCatalogo != null && !string.IsNullOrEmpty(preguntaPesoNetoCatalogo.Respuesta))
                        {
                            var valePesoNetoCatalogo = Convert.ToDecimal(preguntaPesoNetoCatalogo.Respuesta);
                            var valepesoNeto = Convert.ToDecimal(PreguntaGrupoBuscada.Respuesta);
                            var preguntaAutorizadoPor = RawPreguntas.FirstOrDefault(x => x.Pregunta.Equals("Autorizado Por"));
                            if (preguntaAutorizadoPor != null)
                            {
                                preguntaAutorizadoPor.Requerido = valePesoNetoCatalogo > valepesoNeto ? true : false;
                                preguntaAutorizadoPor.PreguntaBloqueada = valePesoNetoCatalogo > valepesoNeto ? false : true;
                            }

                        }
                    }
                }
                else if (Utility.LISTA_PREGUNTAS_1ENTERO_2DECIMALES.ToList().Contains(PreguntaGrupoBuscada.IdPreguntaFormulario))
                {
                    // Same pattern as above: the shape is checked first, then the range, only for
                    // the listed ids.
                    if (!Utility.ValidarDecimales(PreguntaGrupoBuscada.Respuesta, 1, 2))
                    {
                        IsValid = false;
                        Message = "Debe estar formado por: 1 entero y 2 decimales.";
                    }
                    else if (Utility.LISTA_VALIDACION_DEDOS_CLUSTER_PROM.ToList().Contains(PreguntaGrupoBuscada.IdPreguntaFormulario))
                    {
                        if (!Utility.ValidaRangoDecimal(2, 11, PreguntaGrupoBuscada.Respuesta))
                        {
                            IsValid = false;
                            Message = "Rango de valores permitidos: " + 2 + "-" + 11;
                        }
                    }
                    else if (Utility.LIST_VALIDACION_MANOS_PROM_CAJA.ToList().Contains(PreguntaGrupoBuscada.IdPreguntaFormulario))
                    {
                        if (!Utility.ValidaRangoDecimal(4, 6, PreguntaGrupoBuscada.Respuesta))
                        {
                            IsValid = false;
                            Message = "Rango de valores permitidos: " + 4 + "-" + 6;
                        }
                    }

                }
            }
            else if (PreguntaGrupoBuscada.TipoPregunta.ToLower().Equals("numero"))
            {
                // Number questions: listed ids need exactly 10 characters, box and hand ids at
                // most 4, according to the Utility helpers named here.
                if (Utility.LISTA_PREGUNTAS_10_CARACTERES.ToList().Contains(PreguntaGrupoBuscada.IdPreguntaFormulario))
                {
                    if (!Utility.ValidaNCaracteres(10, PreguntaGrupoBuscada.Respuesta))
                    {
                        IsValid = false;
                        Message = "Debe contener 10 digitos.";
                    }
                }
                else if (Utility.LISTA_CAJAS_MANOS_VALIDACIONES.ToList().Contains(PreguntaGrupoBuscada.IdPreguntaFormulario))
                {
                    if (!Utility.ValidateMaxNumeroCaracteres(4, PreguntaGrupoBuscada.Respuesta))
                    {
                        IsValid = false;
                        Message = "Solo pueden contener hasta 4 numeros.";
                    }
                }
                else if (PreguntaGrupoBuscada.IdPreguntaFormulario >= 8421 &&
                        PreguntaGrupoBuscada.IdPreguntaFormulario <= 8441)
                {
                    if (!Utility.ValidaRango(0, 999, PreguntaGrupoBuscada.Respuesta))
                    {
                        IsValid = false;
                        Message = "Rango de valores permitidos: " + 0 + "-" + 999;
                    }
                }
                else if (Utility.LISTA_VALIDACION_CAJAS_AUDITADAS.Contains(PreguntaGrupoBuscada.IdPreguntaFormulario))
                {
                    int respuestaCajasAuditadas = 0;
                    PreguntaFormulario preguntaCajasProcesadasDespachadas = null;
                    // The dispatched-boxes question is looked up by form type. This branch expects
                    // one of these three form types.
                    if (FormSelected.TipoFormularioID == Utility.ID_FORMULARIO_CONTENEDORES_BANANO)
                    {
                        preguntaCajasProcesadasDespachadas = GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_BANANO_CAJAS_PROCESADAS_DESPACHADAS);

                    }
                    else if (FormSelected.TipoFormularioID == Utility.ID_FORMULARIO_CONTENEDORES_PLATANO)
                    {
                        preguntaCajasProcesadasDespachadas = GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_CAJAS_PROCESADAS_DESPACHADAS);

                    }
                    else if (FormSelected.TipoFormularioID == Utility.ID_FORMULARIO_EMBARQUE_BANANO)
                    {
                        preguntaCajasProcesadasDespachadas = GetPreguntasByID(Utility.ID_PREGUNTA_EMBARQUE_CAJAS_PROCESADAS_DESPACHADAS);
                    }
                    // Empty or non-numeric answers count as 0. Example: 450 dispatched and 25
                    // audited fail with "entre 1 y 20". 0 dispatched fails with the request for a
                    // nonzero dispatched value, whatever the audited count.
                    int.TryParse(preguntaCajasProcesadasDespachadas.Respuesta, out int respuestaCajasProcesadasDespachadas);
                    int.TryParse(PreguntaGrupoBuscada.Respuesta, out respuestaCajasAuditadas);
                    if (respuestaCajasProcesadasDespachadas >= 1 && respuestaCajasProcesadasDespachadas < 600)
                    {
                        if (respuestaCajasAuditadas < 1 || respuestaCajasAuditadas > 20)
                        {
                            IsValid = false;
                            Message = "Valor debe estar entre 1 y 20.";

                        }
                    }
                    else if (respuestaCajasProcesadasDespachadas >= 600)
                    {
                        if (respuestaCajasAuditadas < 1 || respuestaCajasAuditadas > 20)
                        {
                            IsValid = false;
                            Message = "Valor debe estar entre 1 y 20.";

                        }
                    }
                    else if (respuestaCajasProcesadasDespachadas <= 0)
                    {
                        IsValid = false;
                        Message = "Ingrese por favor valor diferente a 0, para  Cajas Procesadas Despachadas.";

                    }


                }
                else if (Utility.LISTA_VALIDACION_UNIDADES_INSPECCIONADAS.Contains(PreguntaGrupoBuscada.IdPreguntaFormulario))
                {
                    // Only MANOS and CLUSTERS presentations get the 8 to 2000 range; other
                    // presentations accept any value. ContestaPreguntaYActualizaAsync may double a
                    // MANOS value of 60 or less after this check passes.
                    if (((TipoPresentacion.Equals("MANOS") || TipoPresentacion.Equals("CLUSTERS")) && !Utility.ValidaRango(8, 2000, PreguntaGrupoBuscada.Respuesta)))
                    {
                        IsValid = false;
                        Message = "Rango de valores permitidos: " + 8 + "-" + 2000;
                    }
                }
            }

            else if (PreguntaGrupoBuscada.TipoPregunta.ToLower().Equals("nproductores"))
            {
                // The loop walks a copy because it removes and re-adds groups. Each "CONTENEDOR
                // PRODUCTOR" group is hidden and moved to the end of GroupedForm.
                foreach (var x in GroupedForm.ToList())
                {
                    if (x.Key.Name.Contains("CONTENEDOR PRODUCTOR"))
                    {
                        x.Key.IsVisible = false;
                        GroupedForm.Remove(x);
                        GroupedForm.Add(x);
                    }
                }
                // Questions of those groups are set to not required before the requested number of
                // groups is rebuilt below.
                RawPreguntas.ForEach(x =>
                {
                    if (x.NombreGrupo.Contains("CONTENEDOR PRODUCTOR"))
                    {
                        x.Requerido = false;
                    }
                });
                // Example: the answer "3" calls MetodoFenrato for "CONTENEDOR PRODUCTOR 1", "2"
                // and "3", and "0" calls it for none. The answer is converted on each pass and
                // must be an integer.
                for (int contador = 0; contador < Convert.ToInt32(PreguntaGrupoBuscada.Respuesta); contador++)
                {
                    MetodoFenrato(string.Format("CONTENEDOR PRODUCTOR {0}", contador + 1), true);
                }
            }

            // Finds the first question in RawPreguntas order whose upper-cased text contains the
            // given name and compares its answer with the confirmation's answer as plain strings.
            void VerificarRespuesta(string pregunta, string respuesta)
            {
                var preguntaEncontrada = RawPreguntas.FirstOrDefault(x => x.Pregunta.ToUpper().Contains(pregunta));
                if (preguntaEncontrada != null && preguntaEncontrada.Respuesta != PreguntaGrupoBuscada.Respuesta)
                {
                    IsValid = false;
                    Message = "CONFIRMAR " + pregunta + " debe ser igual " + pregunta + " ";
                }
            }

            // Only one entry is ever added, so the dictionary never holds both keys.
            retorno.Add(IsValid, Message);
            return retorno;
        }

        /// <summary>
        /// Each question in LISTA_VALIDACIONES_DESTINO becomes required only for the exact answer
        /// "SI"; "si" or "NO" makes it optional.
        /// </summary>
        private void ValidarNROOC_Condicion(PreguntaFormulario PreguntaGrupoBuscada)
        {
            RawPreguntas.Where(x => LISTA_VALIDACIONES_DESTINO.Contains(x.IdPreguntaFormulario)).ToList().ForEach(x =>
            {

                x.Requerido = PreguntaGrupoBuscada.Respuesta.Equals("SI") ? true : false;
            });
        }


        /// <summary>
        /// Two passes over RawPreguntas. The first fills each question through
        /// PrecargarInformacionFormularioInspeccion. The second runs only after every question has
        /// been filled, and it locks and regroups them.
        /// </summary>
        public void PrecargarInformacionFormulario()
        {
            RawPreguntas.ForEach(x =>
            {
                PrecargarInformacionFormularioInspeccion(x);
            });

            RawPreguntas.ForEach(x =>
            {
                // Each question whose Operacion does not contain "no aplica", in any letter case,
                // is locked and greyed.
                if (!x.Operacion.ToLower().Contains("no aplica"))
                {
                    x.PreguntaBloqueada = true;
                    x.BackgroundColorState = "#F0F0F0";
                    x.BorderColorState = "LightGray";
                }
                // Outside form 21, the "RESUMEN" group is shown as "INFO. ADICIONAL".
                if (x.IdFormulario!= 21 && x.NombreGrupo.ToUpper().Equals("RESUMEN"))
                {
                    x.NombreGrupo = "INFO. ADICIONAL";
                }
                // The three fills below need both a container class and a producer count. "semana"
                // matches any question whose text contains it, and such a question gets the
                // current week from Utility.GetWeekOfYear.
                if (!string.IsNullOrEmpty(ClaseDeContenedor))
                {

                    if (Productores.HasValue)
                    {
                        if (x.Pregunta.ToLower().Contains("clase de contenedor"))
                        {
                            x.Respuesta = ClaseDeContenedor;
                            x.PreguntaBloqueada = true;
                            x.BackgroundColorState = "#F0F0F0";
                            x.BorderColorState = "LightGray";
                        }
                        if (x.Pregunta.ToLower().Contains("cantidad de productores"))
                        {
                            // Productores has a value here, so ToString gives the number itself.
                            x.Respuesta = Productores.ToString();
                            x.PreguntaBloqueada = true;
                            x.BackgroundColorState = "#F0F0F0";
                            x.BorderColorState = "LightGray";
                        }
                        if (x.Pregunta.ToLower().Contains("semana"))
                        {
                            x.Respuesta = Utility.GetWeekOfYear(DateTime.Now).ToString();
                            x.PreguntaBloqueada = true;
                            x.BackgroundColorState = "#F0F0F0";
                            x.BorderColorState = "LightGray";
                        }
                    }
                }
            });
        }
        #endregion
        #endregion
    }

}
