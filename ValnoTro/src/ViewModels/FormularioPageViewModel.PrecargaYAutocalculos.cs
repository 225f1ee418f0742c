/*
 * Prefills and locks the questions of an inspection form from values handed over at navigation,
 * and recomputes questions whose answers derive from other answers. Initialize reads navigation
 * parameters into view-model state, taking the order, client and presentation type either from a
 * selected order or from an already loaded inspection, then starts loading the questions.
 * PrecargarInformacionFormularioInspeccion fills one question from that state by its ID and passes
 * it on to BloquearPreguntasFormulario, which locks further questions by form and presentation
 * type. Answers returned from another page enter through OnNavigatedTo.
 * SetValorPreguntaAutocalculada rewrites sums, averages, percentages and differences over
 * RawPreguntas, and both paths save through ContestaPreguntaYActualizaAsync.
 */
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using ValnoTro.Data.Entities;
using ValnoTro.Data.Services;
using ValnoTro.Infrastructure.ViewModels;
using Plugin.Media;
using ValnoTro.Utils;
using Prism.AppModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace ValnoTro.ViewModels
{
    public partial class FormularioPageViewModel : ViewModelBase, IPageLifecycleAware
    {
        /// <summary>
        /// Picks the answer for one question by its ID from state that Initialize sets, so it is
        /// only meaningful after Initialize has run. A question that matches no case keeps its
        /// answer and lock state here. Every question, matched or not, then reaches
        /// BloquearPreguntasFormulario. Prefilled questions get PreguntaBloqueada plus the fixed
        /// background and border values that mark a locked question.
        /// </summary>
        private void PrecargarInformacionFormularioInspeccion(PreguntaFormulario x)
        {
            switch (x.IdPreguntaFormulario)
            {
                case 1359:
                    // The question with this literal ID takes the order code, which comes from
                    // OISelected.Codigo or from InspeccionCargada.OI.
                    x.Respuesta = OICodigo;
                    x.PreguntaBloqueada = true;
                    x.BackgroundColorState = "#F0F0F0";
                    x.BorderColorState = "LightGray";
                    break;

                case Utility.ID_PREGUNTA_BANANO_CLASE_CONTENEDOR:
                case Utility.ID_PREGUNTA_PLATANO_CLASE_CONTENEDOR:
                    // ClaseDeContenedor comes from the "ClaseContenedor" parameter for a new form,
                    // and is set to "CONTENEDOR FINCA" for a loaded inspection.
                    x.Respuesta = ClaseDeContenedor;
                    x.PreguntaBloqueada = true;
                    x.BackgroundColorState = "#F0F0F0";
                    x.BorderColorState = "LightGray";

                    break;

                case Utility.ID_PREGUNTA_CONTENEDOR_BANANO_EXPORTADORA_SOLICITANTE:
                case Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_EXPORTADORA_SOLICITANTE:
                case Utility.ID_PREGUNTA_EMBARQUE_EXPORTADORA_SOLICITANTE:
                case Utility.ID_PREGUNTA_GANCHOS_EXPORTADORA_SOLICITANTE:
                case Utility.ID_PREGUNTA_CONSTANCIA_EXPORTADORA_SOLICITANTE:
                case Utility.ID_PREGUNTA_CONTENEDOR_BANANO_ACOPIO_EXPORTADOR_SOLICITANTE:
                case Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_ACOPIO_EXPORTADOR_SOLICITANTE:
                    // OICliente is the client of the selected order, or ClienteOI of the loaded
                    // inspection.
                    x.Respuesta = OICliente;
                    x.PreguntaBloqueada = true;
                    x.BackgroundColorState = "#F0F0F0";
                    x.BorderColorState = "LightGray";

                    break;

                case Utility.ID_PREGUNTA_CONTENEDOR_BANANO_EXPORTADORA_PROCESADA:
                case Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_EXPORTADORA_PROCESADA:
                case Utility.ID_PREGUNTA_EMBARQUE_EXPORTADORA_PROCESADA:
                case Utility.ID_PREGUNTA_GANCHOS_EXPORTADORA_PROCESADA:
                case Utility.ID_PREGUNTA_CONSTANCIA_EXPORTADORA_PROCESADA:
                case Utility.ID_PREGUNTA_CONTENEDOR_BANANO_ACOPIO_EXPORTADOR_PROCESADOR:
                case Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_ACOPIO_EXPORTADOR_PROCESADOR:
                    // ExportadoraSolicitante holds the "ExportadoraProcesada" navigation
                    // parameter, so these processed-exporter questions show that value.
                    x.Respuesta = ExportadoraSolicitante;
                    x.PreguntaBloqueada = true;
                    x.BackgroundColorState = "#F0F0F0";
                    x.BorderColorState = "LightGray";

                    break;

                case Utility.ID_PREGUNTA_CONTENEDOR_BANANO_INSPECTOR:
                case Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_INSPECTOR:
                case Utility.ID_PREGUNTA_EMBARQUE_INSPECTOR:
                case Utility.ID_PREGUNTA_GANCHOS_INSPECTOR:
                case Utility.ID_PREGUNTA_CONSTANCIA_INSPECTOR:
                case Utility.ID_PREGUNTA_CONTENEDOR_ACOPIO_INSPECTOR_BANANO:
                case Utility.ID_PREGUNTA_CONTENEDOR_ACOPIO_INSPECTOR_PLATANO:
                    // The null-conditional leaves the answer null when no inspector name is set,
                    // instead of throwing.
                    x.Respuesta = NombreInspector?.ToUpper();

                    x.PreguntaBloqueada = true;
                    x.BackgroundColorState = "#F0F0F0";
                    x.BorderColorState = "LightGray";

                    break;

                case Utility.ID_PREGUNTA_CONTENEDOR_BANANO_FECHA:
                case Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_FECHA:
                case Utility.ID_PREGUNTA_EMBARQUE_FECHA:
                case Utility.ID_PREGUNTA_GANCHOS_FECHA:
                case Utility.ID_PREGUNTA_CONSTANCIA_FECHA:
                case Utility.ID_PREGUNTA_FECHA_ACOPIO_BANANO:
                case Utility.ID_PREGUNTA_FECHA_ACOPIO_PLATANO:
                    // In a custom format string "/" is the current culture's date separator, so
                    // the slashes follow the device culture. The month has no leading zero and the
                    // day always has two digits.
                    x.Respuesta = DateTime.Now.Date.ToString("yyyy/M/dd");
                    x.PreguntaBloqueada = true;
                    x.BackgroundColorState = "#F0F0F0";
                    x.BorderColorState = "LightGray";

                    break;

                case Utility.ID_PREGUNTA_CONTENEDOR_BANANO_SEMANA:
                case Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_SEMANA:
                case Utility.ID_PREGUNTA_EMBARQUE_SEMANA:
                case Utility.ID_PREGUNTA_GANCHOS_SEMANA:
                case Utility.ID_PREGUNTA_VACIOS_SEMANA:
                case Utility.ID_PREGUNTA_CHECKPOINT_VACIOS_SEMANA:
                case Utility.ID_PREGUNTA_CHECKPOINT_FULL_SEMANA:
                case Utility.ID_PREGUNTA_CHECKPOINT_CAMPO_SEMANA:
                case Utility.ID_PREGUNTA_CONSTANCIA_SEMANA:

                    // The week number is computed from the device's current local time at the
                    // moment of prefill.
                    x.Respuesta = Utility.GetWeekOfYear(DateTime.Now).ToString();

                    x.PreguntaBloqueada = true;
                    x.BackgroundColorState = "#F0F0F0";
                    x.BorderColorState = "LightGray";

                    break;

                case Utility.ID_PREGUNTA_CONTENEDOR_BANANO_TIPO_PRESENTACION:
                case Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_TIPO_PRESENTACION:
                case Utility.ID_PREGUNTA_EMBARQUE_TIPO_PRESENTACION:
                    // The plantain container question is always answered "DEDOS", whatever
                    // presentation type was passed. The banana container and shipment questions
                    // take TipoPresentacion.
                    if (Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_TIPO_PRESENTACION == x.IdPreguntaFormulario)
                    {
                        x.Respuesta = "DEDOS";
                    }
                    else
                        x.Respuesta = TipoPresentacion;

                    x.PreguntaBloqueada = true;
                    x.BackgroundColorState = "#F0F0F0";
                    x.BorderColorState = "LightGray";

                    break;

                case Utility.ID_PREGUNTA_CONTENEDOR_BANANO_PRODUCTO:
                case Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_PRODUCTO:
                case Utility.ID_PREGUNTA_EMBARQUE_PRODUCTO:
                case Utility.ID_PREGUNTA_GANCHOS_PRODUCTO:
                    // The product is chosen by the form type, not by which of the four question
                    // IDs matched. ProductoSelected is set together with the answer. If the form
                    // type matches none of the four checks, the answer is left as it was but the
                    // question is still locked below.
                    if (FormSelected.TipoFormularioID == Utility.ID_FORMULARIO_CONTENEDORES_BANANO)
                    {
                        x.Respuesta = ProductoContenedorBanano;
                        ProductoSelected = ProductoContenedorBanano;

                    }
                    else if (FormSelected.TipoFormularioID == Utility.ID_FORMULARIO_CONTENEDORES_PLATANO)
                    {
                        x.Respuesta = "PLATANO";
                        ProductoSelected = "PLATANO";

                    }
                    else if (FormSelected.TipoFormularioID == Utility.ID_FORMULARIO_EMBARQUE_BANANO)
                    {
                        x.Respuesta = ProductoEmbarque;
                        ProductoSelected = ProductoEmbarque;

                    }
                    else if (FormSelected.TipoFormularioID == Utility.ID_FORMULARIO_GANCHOS)
                    {
                        x.Respuesta = ProductoGanchos;
                        ProductoSelected = ProductoGanchos;

                    }



                    x.PreguntaBloqueada = true;
                    x.BackgroundColorState = "#F0F0F0";
                    x.BorderColorState = "LightGray";

                    break;

                // Unlike the other cases, this date is filled without locking, so the inspector
                // can still change it unless a later rule locks it.
                case Utility.ID_PREGUNTA_VACIOS_FECHA_INSPECCION:
                    x.Respuesta = DateTime.Now.Date.ToString("yyyy/M/dd");

                    break;
            }

            // Runs after the switch for every question, so a question may be locked here even when
            // no prefill applied.
            BloquearPreguntasFormulario(x);



        }

        /// <summary>
        /// Adds locks on top of the prefill, driven by the form ID and TipoPresentacion. It only
        /// ever sets PreguntaBloqueada to true and never clears it, so earlier locks survive. For
        /// the banana container and shipment forms TipoPresentacion is read with Equals, so it has
        /// to be non-null there. Other forms pass through untouched.
        /// </summary>
        public void BloquearPreguntasFormulario(PreguntaFormulario x)
        {
            if (Utility.ID_FORMULARIO_CONTENEDORES_BANANO == x.IdFormulario) //Bloqueo de preguntas para BANANO
            {
                if (TipoPresentacion.Equals("CLUSTERS")) //CLUSTERS
                {
                    // With CLUSTERS the hand-based questions are locked: every question in the
                    // hand-distribution group except its observations question, plus the two
                    // hand-average ID lists. The group name is compared exactly, accent included.
                    if ((x.NombreGrupo.Equals("DISTRIBUCIÓN CAJAS EN MANOS") && !x.IdPreguntaFormulario.Equals(Utility.ID_PREGUNTA_CONTENEDOR_BANANO_OBSERVACIONES)) || Utility.LIST_VALIDACION_MANOS_PROM_CAJA.ToList().Contains(x.IdPreguntaFormulario) || Utility.LIST_VALIDACION_NRO_DEDOS_MANO_PROM.ToList().Contains(x.IdPreguntaFormulario))
                    {
                        x.PreguntaBloqueada = true;
                        x.BackgroundColorState = "#F0F0F0";
                        x.BorderColorState = "LightGray";
                    }
                }
                else //MANOS
                {
                    // The else branch checks for "MANOS" again, so a presentation type that is
                    // neither CLUSTERS nor MANOS locks nothing on the banana container form. With
                    // MANOS the cluster-average lists are locked.
                    if (TipoPresentacion.Equals("MANOS") && (Utility.LISTA_VALIDACION_NRO_CLUSTER_CAJA_PROM.ToList().Contains(x.IdPreguntaFormulario) || Utility.LISTA_VALIDACION_DEDOS_CLUSTER_PROM.ToList().Contains(x.IdPreguntaFormulario)))
                    {
                        x.PreguntaBloqueada = true;
                        x.BackgroundColorState = "#F0F0F0";
                        x.BorderColorState = "LightGray";
                    }


                }
            }
            else if (Utility.ID_FORMULARIO_EMBARQUE_BANANO == x.IdFormulario) //Bloqueo de preguntas para EMBARQUE
            {
                if (TipoPresentacion.Equals("CLUSTERS")) //CLUSTERS
                {
                    // Cluster presentation locks its own list plus the two finger-count questions
                    // shared with the MANOS branch.
                    if (Utility.LIST_BLOQUEO_CLUSTER_EMBARQUE.ToList().Contains(x.IdPreguntaFormulario) || Utility.ID_PREGUNTA_EMBARQUE_DEDOS_TOTALES_CAJAS_AUDITADAS == x.IdPreguntaFormulario || Utility.ID_PREGUNTA_NUMERO_DEDOS_POR_CAJA == x.IdPreguntaFormulario)
                    {
                        x.PreguntaBloqueada = true;
                        x.BackgroundColorState = "#F0F0F0";
                        x.BorderColorState = "LightGray";
                    }
                }
                else if (TipoPresentacion.Equals("MANOS")) //MANOS
                {
                    // Hand presentation locks a different list, plus the same two finger-count
                    // questions.
                    if (Utility.LIST_BLOQUEO_MANO_EMBARQUE.ToList().Contains(x.IdPreguntaFormulario) || Utility.ID_PREGUNTA_EMBARQUE_DEDOS_TOTALES_CAJAS_AUDITADAS == x.IdPreguntaFormulario || Utility.ID_PREGUNTA_NUMERO_DEDOS_POR_CAJA == x.IdPreguntaFormulario)
                    {
                        x.PreguntaBloqueada = true;
                        x.BackgroundColorState = "#F0F0F0";
                        x.BorderColorState = "LightGray";
                    }
                }
                else //DEDOS
                {
                    // Reached for any presentation other than CLUSTERS and MANOS. Locking applies
                    // when the presentation is DEDOS, or when the shipment product is "PLATANO".
                    // ProductoEmbarque is also read with Equals, so it has to be non-null when
                    // this branch runs.
                    if ((TipoPresentacion.Equals("DEDOS") || ProductoEmbarque.Equals("PLATANO")) && (Utility.LIST_BLOQUEO_PLATANO_EMBARQUE.ToList().Contains(x.IdPreguntaFormulario) || x.IdPreguntaFormulario == Utility.ID_PREGUNTA_EMBARQUE_UNIDADES_INSPECCIONADAS))
                    {
                        x.PreguntaBloqueada = true;
                        x.BackgroundColorState = "#F0F0F0";
                        x.BorderColorState = "LightGray";
                    }
                }
            }
        }

        /// <summary>
        /// Required by IPageLifecycleAware; no work is done when the page appears.
        /// </summary>
        public void OnAppearing()
        {

        }

        /// <summary>
        /// Required by IPageLifecycleAware; no work is done when the page disappears.
        /// </summary>
        public void OnDisappearing()
        {

        }

        /// <summary>
        /// Sets up the page from navigation parameters. All prefill state has to be assigned before
        /// the question load at the end starts, because that load is what feeds the questions into
        /// the prefill.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // Inspector names are requested before anything else, ahead of the question load that
            // uses NombreInspector.
            LoadNombresInspector.Execute(null);
            // A non-null inspection means an existing inspection is being reopened, and that
            // choice decides where the order and form data come from below.
            InspeccionCargada = parameters.GetValue<Inspeccion>("InspeccionCargada");
            NuevoFormulario = parameters.GetValue<bool>("NuevoFormulario");

            TipoPresentacion = parameters.GetValue<string>("TipoPresentacion");
            ExportadoraSolicitante = parameters.GetValue<string>("ExportadoraProcesada");
            ProductoEmbarque = parameters.GetValue<string>("ProductoEmbarque");
            ProductoGanchos = parameters.GetValue<string>("ProductoGanchos");
            ProductoContenedorBanano = parameters.GetValue<string>("ProductoContenedorBanano");
            ClaseDeContenedor = parameters.GetValue<string>("ClaseContenedor");
            // When the parameter is present it is parsed with int.Parse, so a non-numeric string
            // throws. When it is absent, Productores keeps its current value.
            string productores = parameters.GetValue<string>("Productores");
            if (productores != null)
                Productores = int.Parse(productores);

            //OIselected será nulo si la Inspeccion viene de la selección de un formulario en unainspeccion iniciada ya 
            // ya que el formulario no viene ligado a ninguna OI
            if (InspeccionCargada == null)
            {
                // A new form requires both "FormSelected" and "OISelected". The order supplies its
                // ID, client and code.
                FormSelected = parameters.GetValue<Formulario>("FormSelected");
                OISelected = parameters.GetValue<OrdenInspeccion>("OISelected");
                IdOrdenInspeccion = OISelected.OrdenId;
                OICliente = OISelected.Cliente;
                OICodigo = OISelected.Codigo;
            }
            else
            {
                // For a loaded inspection the form is read again from the database by ID. Its
                // stored presentation type replaces the value read from the parameters above.
                FormSelected = DBAccessFormulario.GetFormulario(InspeccionCargada.IdFormulario);
                IdOrdenInspeccion = InspeccionCargada.IdOrdenInspeccion;
                OICodigo = InspeccionCargada.OI;
                OICliente = InspeccionCargada.ClienteOI;
                TipoPresentacion = InspeccionCargada.TipoPresentacion;
                ClaseDeContenedor = "CONTENEDOR FINCA";
            }


            // FormSelected must be set by one of the two branches before the title can be built
            // from it.
            Title = FormSelected.NombreFormulario.ToUpper();
            // The question load runs on a thread-pool thread, so Initialize returns before the
            // questions exist. Code that reads RawPreguntas right after Initialize may find them
            // not yet loaded.
            Task.Run(async () =>
            {
                GetPreguntasFormCommand.Execute(null);
            });

        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

        }

        /// <summary>
        /// Handles the return from another page, which can hand back an answered question, a photo
        /// list or both. Each is handled independently.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            var fotos = parameters.GetValue<List<Foto>>("Fotos");
            var PreguntaContestada = parameters.GetValue<PreguntaFormulario>("PreguntaContestada");

            if (PreguntaContestada != null)
            {
                //Tipo de banano 
                if (PreguntaContestada.IdFormulario == Utility.ID_FORMULARIO_CONTENEDORES_BANANO || PreguntaContestada.IdFormulario == Utility.ID_FORMULARIO_CONTENEDORES_PLATANO)
                {

                    // On the banana and plantain container forms, a packaging-type answer is only
                    // accepted once the container-type question has an answer. Otherwise it is not
                    // saved and an alert is shown instead.
                    if (PreguntaContestada.Pregunta.ToUpper().Contains("TIPO DE EMPAQUE"))
                    {
                        var pregTipoContenedor = GetPreguntasByNameV3("TIPO DE CONTENEDOR");
                        if (pregTipoContenedor != null && pregTipoContenedor.Respuesta != null)
                        {
                            // Plain answers pass false here, while the recalculation loop passes
                            // true for the values it computes.
                            ContestaPreguntaYActualizaAsync(PreguntaContestada, false);

                        }
                        else
                        {
                            PageDialogService.DisplayAlertAsync("Atención", "Debe selecciónar primero tipo de contenedor. ", "OK");
                        }
                    }
                    else
                    {
                        ContestaPreguntaYActualizaAsync(PreguntaContestada, false);
                    }
                }
                else
                {
                    ContestaPreguntaYActualizaAsync(PreguntaContestada, false);
                }

            }
            // Photos is replaced with a new collection built from the returned list, rather than
            // having items added to it.
            if (fotos != null)
                Photos = new ObservableCollection<Foto>(fotos);
        }

        /// <summary>
        /// Returns the questions in RawPreguntas order, not in the order of the ID list. IDs with
        /// no matching question are dropped, so the result can be shorter than the list. The
        /// percentage branches sort the result themselves because of this.
        /// </summary>
        public List<PreguntaFormulario> GetPreguntasFormularioOperando(List<long> PreguntasOperando)
        {
            return RawPreguntas.Where(x => PreguntasOperando.Contains(x.IdPreguntaFormulario)).ToList();
        }

        /// <summary>
        /// Recomputes every question that has an operand list, whichever question changed. Stop =
        /// true skips all work. Operacion is matched by substring, case-insensitively, so an
        /// operation text containing several keywords runs each matching block in turn on the same
        /// question.
        /// </summary>
        public void SetValorPreguntaAutocalculada(PreguntaFormulario Pregunta, bool Stop)
        {

            if (Stop)
                return;

            // Only questions with a non-empty PreguntasOperandoString are derived. All other
            // questions are left alone.
            List<PreguntaFormulario> Preguntas = RawPreguntas.Where((x) => !string.IsNullOrEmpty(x.PreguntasOperandoString)).ToList();
            if (Preguntas.Count != 0)
            {
                Preguntas.ForEach(async x =>
                {

                    // The operand IDs are parsed from the stored string by a Utility helper, then
                    // resolved against RawPreguntas.
                    List<PreguntaFormulario> PreguntasOperando = GetPreguntasFormularioOperando(Utility.GetPreguntasOperandoFromString(x.PreguntasOperandoString));
                    if (x.Operacion.ToLower().Contains("suma"))
                    {
                        string SumaTotal = "";
                        if (x.TipoPregunta.ToLower().Equals("decimal"))
                        {
                            // Decimal sums are written with "F" in en-US, giving two decimals with
                            // a period. For example, "1.5" and "2.25" give "3.75".
                            SumaTotal = GetSumaPreguntasDecimal(PreguntasOperando).ToString("F", CultureInfo.CreateSpecificCulture("en-US"));
                        }
                        else
                        {
                            // Integer sums skip answers that do not parse as int. For example,
                            // "3", "4" and "x" give "7".
                            SumaTotal = GetSumaPreguntasEntero(PreguntasOperando).ToString();

                        }
                        x.Respuesta = SumaTotal;
                        await ContestaPreguntaYActualizaAsync(x, true);
                    }

                    if (x.Operacion.ToLower().Contains("promedio"))
                    {
                        // Blank and zero answers are left out by GetPromedio. For example, "2",
                        // "0" and "3.5" average to 2.75, which formats as "2.75" before the
                        // Utility helper is applied.
                        var promedio = GetPromedio(PreguntasOperando);

                        x.Respuesta = Utility.NumberWith2Decimals(Math.Round(promedio, 2).ToString("F", CultureInfo.CreateSpecificCulture("en-US")));
                        await ContestaPreguntaYActualizaAsync(x, true);

                    }

                    if (x.Operacion.ToLower().Contains("porcentaje"))
                    {
                        try
                        {
                            string Valor1 = "";
                            string Valor2 = "";
                            decimal porcentaje = default(decimal);

                            // The ratio sorts by descending ID, so the operand with the higher ID
                            // is the numerator. For example, 30 over 12 gives 2.5, formatted
                            // "2.50". With fewer than two operands the index throws, the catch
                            // ends this operation, and the answer stays unchanged.
                            if (x.IdPreguntaFormulario == Utility.ID_PREGUNTA_GANCHOS_RATIO)
                            {
                                PreguntasOperando = PreguntasOperando.OrderByDescending(e => e.IdPreguntaFormulario).ToList();
                                Valor1 = PreguntasOperando[0].Respuesta;
                                Valor2 = PreguntasOperando[1].Respuesta;
                                porcentaje = GetPorcentajeSinDividir(Valor1, Valor2);
                                x.Respuesta = Utility.NumberWith2Decimals(Math.Round(porcentaje, 2).ToString("F", CultureInfo.CreateSpecificCulture("en-US")));


                            }
                            else if (x.IdPreguntaFormulario == Utility.ID_PREGUNTA_GANCHOS_PORCENTAJE_RECHAZO)
                            {
                                // The rejection percentage sorts ascending, so the lower-ID
                                // operand is the numerator, and the quotient is scaled by 100. For
                                // example, 3 over 60 gives 5.00.
                                PreguntasOperando = PreguntasOperando.OrderBy(e => e.IdPreguntaFormulario).ToList();
                                Valor1 = PreguntasOperando[0].Respuesta;
                                Valor2 = PreguntasOperando[1].Respuesta;
                                porcentaje = GetPorcentajeSinDividir(Valor1, Valor2) * 100;
                                x.Respuesta = Utility.NumberWith2Decimals(Math.Round(porcentaje, 2).ToString("F", CultureInfo.CreateSpecificCulture("en-US")));


                            }
                            else if (x.IdPreguntaFormulario == Utility.ID_PREGUNTA_CONTENEDOR_BANANO_CALIDAD || x.IdPreguntaFormulario == Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_CALIDAD)
                            {
                                // Quality sorts descending and uses the relative change, made
                                // positive. For example, 95 against 100 gives (0.95 - 1) * 100 =
                                // -5, which is written as 5.00.
                                PreguntasOperando = PreguntasOperando.OrderByDescending(e => e.IdPreguntaFormulario).ToList();
                                Valor1 = PreguntasOperando[0].Respuesta;
                                Valor2 = PreguntasOperando[1].Respuesta;
                                porcentaje = GetPorcentaje(Valor1, Valor2);

                                x.Respuesta = Utility.NumberWith2Decimals(Math.Abs(Math.Round(porcentaje, 2)).ToString("F", CultureInfo.CreateSpecificCulture("en-US"))); //Siempre positivo            

                            }
                            else if (x.IdPreguntaFormulario == Utility.ID_PREGUNTA_EMBARQUE_CALIDAD)
                            {
                                // The shipment quality compares the total defects against the audited
                                // total. The audited total comes from the DEDOS question for
                                // finger presentation and from 8362 otherwise.
                                var PregTotalDefectos = GetPreguntasByID(Utility.ID_PREGUNTA_EMBARQUE_TOTAL_DEFECTOS);
                                PreguntaFormulario PregAuditados = null;
                                if (TipoPresentacion.Equals("DEDOS"))
                                {
                                    PregAuditados = GetPreguntasByID(Utility.ID_PREGUNTA_EMBARQUE_DEDOS_TOTALES_CAJAS_AUDITADAS);

                                }
                                else
                                    PregAuditados = GetPreguntasByID(Utility.ID_PREGUNTA_EMBARQUE_UNIDADES_INSPECCIONADAS);


                                // Unlike the other branches, the two values are fetched by fixed
                                // IDs rather than taken from the operand list. The same
                                // relative-change formula is used, made positive below.
                                porcentaje = GetPorcentaje(PregTotalDefectos.Respuesta, PregAuditados.Respuesta);

                                x.Respuesta = Utility.NumberWith2Decimals(Math.Abs(Math.Round(porcentaje, 2)).ToString("F", CultureInfo.CreateSpecificCulture("en-US"))); //Siempre positivo


                            }
                            else if (Utility.LIST_PORCENTAJES_DISTRIBUICION_CAJA_MANOS.Contains(x.IdPreguntaFormulario))
                            {
                                // Distribution percentages sort ascending and give the share of
                                // the first operand in the second. For example, 12 of 48 gives
                                // 25.00.
                                PreguntasOperando = PreguntasOperando.OrderBy(e => e.IdPreguntaFormulario).ToList();
                                Valor1 = PreguntasOperando[0].Respuesta;
                                Valor2 = PreguntasOperando[1].Respuesta;
                                porcentaje = GetPorcentajeSinRestar(Valor1, Valor2);
                                x.Respuesta = Utility.NumberWith2Decimals(Math.Abs(Math.Round(porcentaje, 2)).ToString("F", CultureInfo.CreateSpecificCulture("en-US"))); //Siempre positivo            

                            }
                            else
                            {
                                // Every other percentage sorts ascending and takes the relative
                                // change of the lower-ID answer against the higher-ID one, as an
                                // absolute value.
                                PreguntasOperando = PreguntasOperando.OrderBy(e => e.IdPreguntaFormulario).ToList();
                                Valor1 = PreguntasOperando[0].Respuesta;
                                Valor2 = PreguntasOperando[1].Respuesta;
                                porcentaje = GetPorcentaje(Valor1, Valor2);
                                x.Respuesta = Utility.NumberWith2Decimals(Math.Abs(Math.Round(porcentaje, 2)).ToString("F", CultureInfo.CreateSpecificCulture("en-US"))); //Siempre positivo            

                            }

                            // A single save follows whichever branch ran. If any branch throws,
                            // the save is skipped by the catch.
                            await ContestaPreguntaYActualizaAsync(x, true);
                        }
                        catch (Exception ex)
                        {

                        }

                    }

                    if (x.Operacion.ToLower().Contains("resta"))
                    {
                        try
                        {
                            // Operands are not sorted here, so the minuend is whichever operand
                            // comes first in RawPreguntas. Fewer than two operands make the index
                            // throw, and the catch leaves the answer unchanged.
                            string Minuendo = PreguntasOperando[0].Respuesta;
                            string Sustraendo = PreguntasOperando[1].Respuesta;

                            int Result = GetResta(Minuendo, Sustraendo);

                            x.Respuesta = Result.ToString();
                            await ContestaPreguntaYActualizaAsync(x, true);
                        }
                        catch (Exception ex)
                        {

                        }

                    }


                });

            }
           }

        /// <summary>
        /// Integer difference in which an answer that fails int.TryParse counts as 0. For example,
        /// "10" and "" give 10, and "2.5" counts as 0 because it is not an integer.
        /// </summary>
        private int GetResta(string Minuendo, string Sustraendo)
        {
            int PV1 = 0;
            int PV2 = 0;
            int.TryParse(Minuendo, out PV1);
            int.TryParse(Sustraendo, out PV2);

            return PV1 - PV2;
        }

        /// <summary>
        /// The average is parsed with en-US, so the decimal separator has to be a period. A
        /// non-empty answer that is not a number makes decimal.Parse throw, since only blank and
        /// the three literal zero spellings are filtered out.
        /// </summary>
        private decimal GetPromedio(List<PreguntaFormulario> preguntasOperando)
        {
            decimal promedio = default(decimal);
            // Unanswered operands and answers of "0", "0.0" and "0.00" are left out of the
            // average, so they do not pull it down. If every answer is zero, the result is 0.
            preguntasOperando = preguntasOperando.Where(x => !string.IsNullOrEmpty(x.Respuesta) && x.Respuesta.Equals("0.00") == false && x.Respuesta.Equals("0"
                ) == false && x.Respuesta.Equals("0.0") == false).ToList();
            if (preguntasOperando.Count != 0)
                promedio = preguntasOperando.Average(x => decimal.Parse(x.Respuesta.Trim(), CultureInfo.CreateSpecificCulture("en-US")));


            // Rounds to two places here. Callers may round again, which leaves the value
            // unchanged.
            return Math.Round(promedio, 2);
        }

        /// <summary>
        /// Adds decimal answers read with the en-US culture, so the separator has to be a period.
        /// </summary>
        public decimal GetSumaPreguntasDecimal(List<PreguntaFormulario> PreguntasOperando)
        {

            // Answers that fail TryParse are skipped instead of failing the whole sum; both read
            // the same culture.
            return PreguntasOperando.Where(x => decimal.TryParse(x.Respuesta, NumberStyles.Number, CultureInfo.CreateSpecificCulture("en-US"), out var dummy)).Sum(x => decimal.Parse(x.Respuesta.Trim(), CultureInfo.CreateSpecificCulture("en-US")));

        }

        public int GetSumaPreguntasEntero(List<PreguntaFormulario> PreguntasOperando)
        {

            // TryParse and Parse here use the current culture. Decimal answers such as "2.5" fail
            // the filter and are left out instead of being truncated.
            return PreguntasOperando.Where(x => int.TryParse(x.Respuesta, out var dummy)).Sum(x => int.Parse(x.Respuesta.Trim()));

        }

        /// <summary>
        /// Returns the percentage change of V1 relative to V2. For example, 110 against 100 gives
        /// 10, and 90 against 100 gives -10. An unparsable or zero V2 returns 0 rather than
        /// dividing. An unparsable V1 counts as 0 and gives -100. NumberStyles.Any also accepts
        /// thousands separators, so "1,200" reads as 1200.
        /// </summary>
        public decimal GetPorcentaje(string V1, string V2)
        {
            decimal Porcentaje = default(decimal);
            decimal PV1 = default(decimal);
            decimal PV2 = default(decimal);
            decimal.TryParse(V1, NumberStyles.Any, CultureInfo.CreateSpecificCulture("en-US"), out PV1);
            decimal.TryParse(V2, NumberStyles.Any, CultureInfo.CreateSpecificCulture("en-US"), out PV2);

            if (PV2 == 0)
            {
                return Porcentaje;
            }
            Porcentaje = ((PV1 / PV2) - 1) * 100;
            return Porcentaje;

        }

        /// <summary>
        /// Returns V1 as a percentage of V2. For example, 12 and 48 give 25. A zero or unparsable
        /// V2 returns 0.
        /// </summary>
        public decimal GetPorcentajeSinRestar(string V1, string V2)
        {
            decimal Porcentaje = default(decimal);
            decimal PV1 = default(decimal);
            decimal PV2 = default(decimal);
            decimal.TryParse(V1, NumberStyles.Any, CultureInfo.CreateSpecificCulture("en-US"), out PV1);
            decimal.TryParse(V2, NumberStyles.Any, CultureInfo.CreateSpecificCulture("en-US"), out PV2);

            if (PV2 == 0)
            {
                return Porcentaje;
            }
            Porcentaje = (PV1 / PV2) * 100;
            return Porcentaje;

        }

        /// <summary>
        /// Returns the plain quotient V1 / V2 without scaling. For example, 30 and 12 give 2.5. A
        /// zero or unparsable V2 returns 0, and callers multiply by 100 themselves when they need a
        /// percentage.
        /// </summary>
        public decimal GetPorcentajeSinDividir(string V1, string V2)
        {
            decimal Porcentaje = default(decimal);
            decimal PV1 = default(decimal);
            decimal PV2 = default(decimal);
            decimal.TryParse(V1, NumberStyles.Any, CultureInfo.CreateSpecificCulture("en-US"), out PV1);
            decimal.TryParse(V2, NumberStyles.Any, CultureInfo.CreateSpecificCulture("en-US"), out PV2);

            if (PV2 == 0)
            {
                return Porcentaje;
            }
            Porcentaje = (PV1 / PV2);
            return Porcentaje;

        }

        #region Manejo de Fotos
        public async Task EscogerFotosGaleriaAsync()
        {
        }
        #endregion

    }

}
