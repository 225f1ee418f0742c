/*
 * Enforces section rules on the questions of a form, all held in RawPreguntas.
 * ValidateBalanzaPreguntas runs on a scale question of one of three forms. For that question's
 * dependents it either clears, locks and unrequires them, or unlocks and requires them, and passes
 * each changed one to ContestaPreguntaYActualizaAsync. The three boolean validators each walk
 * RawPreguntas once and use a local Flag so that the first failing question decides the result.
 * They change no question, and each returns true when nothing fails, including when no question
 * matches.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfAutoComplete.XForms;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using static ValnoTro.CustomAppModels.CustomModels;
using ValnoTro.Data.Entities;
using ValnoTro.Infrastructure.Services;
using ValnoTro.Infrastructure.ViewModels;
using ValnoTro.Infrastructure.Views;
using ValnoTro.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ValnoTro.ViewModels
{
    public partial class FormularioPageViewModel : ViewModelBase, Prism.AppModel.IPageLifecycleAware
    {
        /// <summary>
        /// Only the form id and question id of PreguntaEscogida select a branch. A question other
        /// than the six scale questions, or a form other than the three listed, leaves every
        /// question untouched. Respuesta is compared case-sensitively against "NO" and "SI", so any
        /// other answer, such as "Si" or "", changes nothing.
        /// </summary>
        public void ValidateBalanzaPreguntas(PreguntaFormulario PreguntaEscogida)
        {
            // On the banana containers form, the scale question controls one dependent question
            // and the reweighing scale question controls two.
            if(Utility.ID_FORMULARIO_CONTENEDORES_BANANO == PreguntaEscogida.IdFormulario)
            {
                if (Utility.ID_PREGUNTA_CONTENEDOR_BANANO_BALANZA == PreguntaEscogida.IdPreguntaFormulario)
                {
                    // RawPreguntas is scanned in full, so every question carrying the dependent id
                    // is updated, not only the first.
                    RawPreguntas.ForEach(K =>
                    {
                        if (Utility.ID_PREGUNTA_CONTENEDOR_BANANO_TIPO_DE_BALANZA == K.IdPreguntaFormulario)
                        {
                            if (PreguntaEscogida.Respuesta.Equals("NO"))
                            {
                                // On "NO" the previous answer is wiped and the question is locked
                                // and made optional. A locked question is skipped by
                                // ValidateDatosDeCalidad and ValidateDistribucionCajaDeManos.
                                K.Respuesta = "";
                                K.PreguntaBloqueada = true;
                                K.Requerido = false;
                                ContestaPreguntaYActualizaAsync(K, false, false);

                            }
                            else if (PreguntaEscogida.Respuesta.Equals("SI"))
                            {
                                // On "SI" the question is unlocked and required again but keeps
                                // whatever answer it had. After a NO followed by a SI it is
                                // therefore empty and must be filled in.
                                K.PreguntaBloqueada = false;
                                K.Requerido = true;
                                ContestaPreguntaYActualizaAsync(K, false, false);
                            }
                        }
                    });
                }
                else if (Utility.ID_PREGUNTA_CONTENEDOR_BANANO_BALANZA_REPESA == PreguntaEscogida.IdPreguntaFormulario)
                {
                    RawPreguntas.ForEach(K =>
                    {
                        // The reweighing scale question drives both the scale type question and
                        // its location question with the same rule.
                        if (Utility.ID_PREGUNTA_CONTENEDOR_BANANO_TIPO_DE_BALANZA_REPESA == K.IdPreguntaFormulario
                                    || Utility.ID_PREGUNTA_CONTENEDOR_BANANO_TIPO_DE_BALANZA_REPESA_UBICACION == K.IdPreguntaFormulario)
                        {
                            if (PreguntaEscogida.Respuesta.Equals("NO"))
                            {
                                K.Respuesta = "";
                                K.PreguntaBloqueada = true;
                                K.Requerido = false;
                                ContestaPreguntaYActualizaAsync(K, false, false);

                            }
                            else if (PreguntaEscogida.Respuesta.Equals("SI"))
                            {
                                K.PreguntaBloqueada = false;
                                K.Requerido = true;
                                ContestaPreguntaYActualizaAsync(K, false, false);
                            }
                        }
                    });
                }
            }
            else if(Utility.ID_FORMULARIO_CONTENEDORES_PLATANO == PreguntaEscogida.IdFormulario)
            {
                // The plantain containers form repeats the banana rules with its own question ids.
                if (Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_BALANZA == PreguntaEscogida.IdPreguntaFormulario)
                {
                    RawPreguntas.ForEach(K =>
                    {
                        if (Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_TIPO_DE_BALANZA == K.IdPreguntaFormulario)
                        {
                            if (PreguntaEscogida.Respuesta.Equals("NO"))
                            {
                                K.Respuesta = "";
                                K.PreguntaBloqueada = true;
                                K.Requerido = false;
                                ContestaPreguntaYActualizaAsync(K, false, false);

                            }
                            else if (PreguntaEscogida.Respuesta.Equals("SI"))
                            {
                                K.PreguntaBloqueada = false;
                                K.Requerido = true;
                                ContestaPreguntaYActualizaAsync(K, false, false);
                            }
                        }
                    });
                }
                else if (Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_BALANZA_REPESA == PreguntaEscogida.IdPreguntaFormulario)
                {
                    RawPreguntas.ForEach(K =>
                    {
                        if (Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_TIPO_DE_BALANZA_REPESA == K.IdPreguntaFormulario
                                    || Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_TIPO_DE_BALANZA_REPESA_UBICACION == K.IdPreguntaFormulario)
                        {
                            if (PreguntaEscogida.Respuesta.Equals("NO"))
                            {
                                K.Respuesta = "";
                                K.PreguntaBloqueada = true;
                                K.Requerido = false;
                                ContestaPreguntaYActualizaAsync(K, false, false);

                            }
                            else if (PreguntaEscogida.Respuesta.Equals("SI"))
                            {
                                K.PreguntaBloqueada = false;
                                K.Requerido = true;
                                ContestaPreguntaYActualizaAsync(K, false, false);
                            }
                        }
                    });
                }
            }
            else if(Utility.ID_FORMULARIO_EMBARQUE_BANANO == PreguntaEscogida.IdFormulario)
            {
                // The banana shipment form repeats the same two rules with its own question ids.
                if (Utility.ID_PREGUNTA_EMBARQUE_BALANZA == PreguntaEscogida.IdPreguntaFormulario)
                {
                    RawPreguntas.ForEach(K =>
                    {
                        if (Utility.ID_PREGUNTA_EMBARQUE_TIPO_DE_BALANZA == K.IdPreguntaFormulario)
                        {
                            if (PreguntaEscogida.Respuesta.Equals("NO"))
                            {
                                K.Respuesta = "";
                                K.PreguntaBloqueada = true;
                                K.Requerido = false;
                                ContestaPreguntaYActualizaAsync(K, false, false);

                            }
                            else if (PreguntaEscogida.Respuesta.Equals("SI"))
                            {
                                K.PreguntaBloqueada = false;
                                K.Requerido = true;
                                ContestaPreguntaYActualizaAsync(K, false, false);
                            }
                        }
                    });
                }
                else if (Utility.ID_PREGUNTA_EMBARQUE_BALANZA_REPESA == PreguntaEscogida.IdPreguntaFormulario)
                {
                    RawPreguntas.ForEach(K =>
                    {
                        if (Utility.ID_PREGUNTA_EMBARQUE_TIPO_DE_BALANZA_REPESA == K.IdPreguntaFormulario
                                    || Utility.ID_PREGUNTA_EMBARQUE_TIPO_DE_BALANZA_REPESA_UBICACION == K.IdPreguntaFormulario)
                        {
                            if (PreguntaEscogida.Respuesta.Equals("NO"))
                            {
                                K.Respuesta = "";
                                K.PreguntaBloqueada = true;
                                K.Requerido = false;
                                ContestaPreguntaYActualizaAsync(K, false, false);

                            }
                            else if (PreguntaEscogida.Respuesta.Equals("SI"))
                            {
                                K.PreguntaBloqueada = false;
                                K.Requerido = true;
                                ContestaPreguntaYActualizaAsync(K, false, false);
                            }
                        }
                    });
                }
            }               
        }


        /// <summary>
        /// Checks the non-text questions of the "DATOS DE CALIDAD" group that are not locked. A
        /// zero answer fails: "0.00" parses to 0 and the method returns false. A negative answer
        /// such as "-3" also fails, while "5" passes. Group and type names are matched exactly and
        /// case-sensitively.
        /// </summary>
        public bool ValidateDatosDeCalidad() {

            bool Flag = false;
            bool IsValid = true;
            string Message = "";
            // Once Flag is set, every later question is skipped, so only the first failure sets
            // Message and the result.
            RawPreguntas.ForEach(x => 
            {
                if(Flag == false && x.NombreGrupo.Equals("DATOS DE CALIDAD") && !x.PreguntaBloqueada){
                    if ( !x.TipoPregunta.Equals("texto")) {
                        // Any spelling of zero fails. An empty or non-numeric answer is neither
                        // zero nor negative, and so passes.
                        if (decimal.TryParse(x.Respuesta, out var Valor) && Valor == 0.0M) {
                            Flag = true;
                            Message = $"{x.Pregunta}, debe ser un valor distinto de {x.Respuesta}";
                            IsValid = false;
                        }
                        else if( Valor < 0.0M) {
                            Flag = true;
                            IsValid= false;
                            Message = $"{x.Pregunta}, no puede ser negativa";
                        }
                    }
                }             
            });
            // IsValid starts as true and is only ever set to false, so a group with no numeric
            // answers passes.
            return IsValid;
        }

        /// <summary>
        /// Rejects a negative answer in any unlocked question whose group name contains
        /// "DISTRIBUCIÓN CAJAS EN MANOS". For example, the answers "4", "0" and "" pass, while "-1"
        /// returns false. The substring match is ordinal and case-sensitive, including the accented
        /// Ó.
        /// </summary>
        public bool ValidateDistribucionCajaDeManos() {

            bool Flag = false;
            bool IsValid = true;

            RawPreguntas.ForEach(x =>{

                // After the first negative answer Flag skips the rest. That does not change the
                // result, since IsValid here only ever moves to false.
                if(Flag == false && !x.PreguntaBloqueada){
                    // Only negative counts are rejected, so zero passes. The group is matched by
                    // substring, and an empty, null or non-numeric answer is not negative.
                    if (x.NombreGrupo.Contains("DISTRIBUCIÓN CAJAS EN MANOS") && decimal.TryParse(x.Respuesta, out var Cantidad) && Cantidad < 0.0M) {
                        Flag = true;
                        IsValid = false;
                    }
                }    
            });
            return IsValid;
        }

        /// <summary>
        /// Unlike the other validators, this one does not skip locked questions and selects
        /// questions by id rather than by group. For each question with id 8077 or 8219 whose
        /// answer is present and does not contain "SIN FILTRO" in any letter case, it requires the
        /// filter-count question to have an answer.
        /// </summary>
        public bool ValidarCantidadDeFiltro() {

            bool Flag = false;
            bool IsValid = true;


            RawPreguntas.ForEach(x => {
                if(Flag == false){
                    if (x.IdPreguntaFormulario == 8077  || x.IdPreguntaFormulario == 8219) {

                        // Both filter-count questions are looked up through GetPreguntasByID on
                        // every matching question. If neither is found, the check is skipped and
                        // the question passes.
                        PreguntaFormulario FiltroPreguntaPlatano = GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_CANT_FILTROS);
                        PreguntaFormulario FiltroPreguntaBanano = GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_BANANO_CANT_FILTROS);

                        // A null answer, or one such as "Sin filtro", means no filter count is
                        // needed, so the question passes.
                        if(x.Respuesta != null  &&  !x.Respuesta.ToUpper().Contains("SIN FILTRO")){

                            // The result is first set to failure and then overwritten by the
                            // emptiness check below. The outcome therefore depends only on whether
                            // the chosen filter-count answer is null or empty.
                            if(FiltroPreguntaPlatano != null || FiltroPreguntaBanano != null){             
                                Flag = true;
                                IsValid = false;

                                // When both filter questions are found, only the plantain one (8228)
                                // is checked, and the banana one is ignored.
                                if (FiltroPreguntaPlatano != null) {
                                    if (string.IsNullOrEmpty(FiltroPreguntaPlatano.Respuesta)) {
                                        Flag = true;
                                        IsValid = false;
                                    }
                                    else {
                                        // Resetting Flag to false lets later matching questions be
                                        // checked as well. Each later check tests the same
                                        // filter-count question, so it can only repeat this result
                                        // or leave it unchanged.
                                        Flag = false;
                                        IsValid = true;
                                    }
                                }
                                else if(FiltroPreguntaBanano != null ) {
                                    if (string.IsNullOrEmpty(FiltroPreguntaBanano.Respuesta)) {
                                        Flag = true;
                                        IsValid = false;
                                    }
                                    else {
                                        Flag = false;
                                        IsValid = true;
                                    }
                                }
                            }
                        }
                    }
                }               
            });
            // Example: if id 8077 is answered "Con filtro" and the plantain filter-count question
            // is empty, the method returns false. With "2" in that question it returns true.
            return IsValid;
        }

        
    }
}
