/*
 * Builds and restores the answers of an inspection form held by this view model. RawPreguntas is
 * the shared working list: GetInspeccion and SavePhoneAsync copy each question's answer into an
 * Inspeccion record, GetPreguntasForm and GetDataToSendAPI turn it into the server payload, and
 * the lookup helpers search it by id, text or group. When a saved inspection is reopened,
 * CargarPreguntasContestadasInspeccion writes its answers back into RawPreguntas, restores its
 * photos, prunes or validates the producer groups, and rebuilds GroupedForm through
 * GetGroupedForm. The record builders read FormSelected and the restore step reads
 * InspeccionCargada, so these must be set first.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.AppModel;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.SfPicker.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using static ValnoTro.CustomAppModels.CustomModels;
using ValnoTro.Data.Entities;
using ValnoTro.Data.Services;
using ValnoTro.Infrastructure.ViewModels;
using static ValnoTro.Models.Models;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ValnoTro.Utils;

namespace ValnoTro.ViewModels
{
    public partial class FormularioPageViewModel : ViewModelBase, IPageLifecycleAware
    {
        #region | FormularioViewModel

        /// <summary>
        /// Maps the selected form type to one fixed question id through a chain of equality tests.
        /// The first match wins, and 0 comes back when the type is none of the eight listed forms.
        /// </summary>
        public long GetIdDescripcionByFormulario()
        {
            long IdPregunta = 0;

            if(FormSelected.TipoFormularioID == Utility.ID_FORMULARIO_CONTENEDORES_BANANO)
            {
                IdPregunta = Utility.ID_PREGUNTA_CONTENEDOR_BANANO_NUMCONTENEDOR;
            }
            else if(FormSelected.TipoFormularioID == Utility.ID_FORMULARIO_CONTENEDORES_PLATANO)
            {
                IdPregunta = Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_NUMCONTENEDOR;
            }
            else if(FormSelected.TipoFormularioID == Utility.ID_FORMULARIO_EMBARQUE_BANANO)
            {
                IdPregunta = Utility.ID_PREGUNTA_EMBARQUE_PRODUCTOR;
            }
            else if(FormSelected.TipoFormularioID == Utility.ID_FORMULARIO_GANCHOS)
            {
                IdPregunta = Utility.ID_PREGUNTA_GANCHOS_PRODUCTOR;
            }
            else if(FormSelected.TipoFormularioID == Utility.ID_FORMULARIO_VACIOS)
            {
                IdPregunta = Utility.ID_PREGUNTA_VACIOS_NUMCONTENEDOR;
            }
            else if(FormSelected.TipoFormularioID == Utility.ID_FORMULARIO_CHECKPOINT_VACIOS)
            {
                IdPregunta = Utility.ID_PREGUNTA_CHECKPOINT_VACIOS_NRO_CONTENEDOR;
            }
            else if(FormSelected.TipoFormularioID == Utility.ID_FORMULARIO_CHECKPOINT_FULL)
            {
                IdPregunta = Utility.ID_PREGUNTA_CHECKPOINT_FULL_NRO_CONTENEDOR;
            }
            else if(FormSelected.TipoFormularioID == Utility.ID_FORMULARIO_CHECKPOINT_CAMPO)
            {
                IdPregunta = Utility.ID_PREGUNTA_CHECKPOINT_CAMPO_NRO_CONTENEDOR;
            }

            return IdPregunta;
        }

        /// <summary>
        /// Saves a snapshot of the current answers as a new local Inspeccion with an empty photo
        /// list, the given state and stage, and a yellow ColorState. The description is the answer
        /// of question IdDescripcionInspeccion, or null when no such question exists. Unlike
        /// GetInspeccion, it sets no order id, presentation type, product or photo counts.
        /// </summary>
        public async Task SavePhoneAsync(long IdDescripcionInspeccion, string EstadoEnvio, string Color, long IdEtapa = 0, string Etapa = "-")
        {
            Inspeccion Inspeccion = new Inspeccion();
            Inspeccion.DescripcionInspeccion = GetPreguntasByID(IdDescripcionInspeccion)?.Respuesta;
            Inspeccion.Estado = EstadoEnvio;
            Inspeccion.Fecha = DateTime.Now;
            Inspeccion.FotosInspeccion = new List<Foto>();
            Inspeccion.IdFormulario = FormSelected.TipoFormularioID;
            Inspeccion.TipoFormulario = FormSelected.NombreFormulario.ToUpper();
            Inspeccion.InspeccionSincronizada = false;
            Inspeccion.IdEtapa = IdEtapa;
            Inspeccion.Etapa = Etapa;
            Inspeccion.OI = OICodigo;
            Inspeccion.ClienteOI = OICliente;
            Inspeccion.ReferencialRemoto = ReferencialRemoto;
            Inspeccion.PreguntaRespuestas = new List<PreguntaRespuesta>();
            Inspeccion.ColorState = "#ffff61";

            // Adds one PreguntaRespuesta per question in RawPreguntas, in list order, carrying its
            // id, answer and group name. Unanswered questions are copied too.
            RawPreguntas.ForEach(x =>
            {
                Inspeccion.PreguntaRespuestas.Add(new PreguntaRespuesta() { IdPregunta = x.IdPreguntaFormulario, Respuesta = x.Respuesta, NombreGrupo = x.NombreGrupo });
            });

            await DBAccessInspecciones.Add(Inspeccion);

            // Deleting the loaded inspection only after the new one is stored makes an edit
            // replace the old record. If Add throws, the delete is skipped and the old record
            // survives.
            if(InspeccionCargada != null)
            {
                await DBAccessInspecciones.EliminarInspeccion(InspeccionCargada);
            }
        }

        /// <summary>
        /// Builds the upload payload from the current photos and answers, with both coordinates
        /// sent as zero. OrdenID comes from the selected order for a fresh inspection and from the
        /// loaded inspection when one is being edited, so OISelected must be set in the first case.
        /// </summary>
        public Models.Models.FormularioFoto GetDataToSendAPI(long IdEtapa, string Descripcion)
        {
            return new Models.Models.FormularioFoto()
            {
                Descripcion = Descripcion,
                EtapaID = IdEtapa,
                Fecha = DateTime.Now,
                FormularioID = FormSelected.TipoFormularioID,
                Fotos = Photos.ToList(),
                Latitud = 0.00m,
                Longitud = 0.00m,
                OrdenID = InspeccionCargada == null ? OISelected.OrdenId : InspeccionCargada.IdOrdenInspeccion,
                preguntas = GetPreguntasForm()
            };
        }

        /// <summary>
        /// Builds, without saving, an Inspeccion like SavePhoneAsync, but with a copy of Photos,
        /// NumeroTotalFotos equal to that photo count and NumFotosEnviadas reset to 0. For a fresh
        /// inspection OI and IdOrdenInspeccion come from OISelected; for an edited one they come
        /// from OICodigo and the loaded inspection.
        /// </summary>
        public Inspeccion GetInspeccion(long IdDescripcionInspeccion, string EstadoEnvio, long IdEtapa, string Etapa)
        {
            Inspeccion Inspeccion = new Inspeccion();
            Inspeccion.DescripcionInspeccion = GetPreguntasByID(IdDescripcionInspeccion)?.Respuesta;
            Inspeccion.Estado = EstadoEnvio;
            Inspeccion.Fecha = DateTime.Now;
            Inspeccion.FotosInspeccion = Photos.ToList();
            Inspeccion.IdFormulario = FormSelected.TipoFormularioID;
            Inspeccion.TipoFormulario = FormSelected.NombreFormulario.ToUpper();
            Inspeccion.InspeccionSincronizada = false;
            Inspeccion.IdEtapa = IdEtapa;
            Inspeccion.Etapa = Etapa;
            Inspeccion.OI = InspeccionCargada == null ? OISelected.Codigo : OICodigo;
            Inspeccion.ClienteOI = OICliente;
            Inspeccion.IdOrdenInspeccion = InspeccionCargada == null ? OISelected.OrdenId : InspeccionCargada.IdOrdenInspeccion;
            Inspeccion.ReferencialRemoto = ReferencialRemoto;
            Inspeccion.PreguntaRespuestas = new List<PreguntaRespuesta>();
            Inspeccion.ColorState = "#ffff61";
            Inspeccion.TipoPresentacion = TipoPresentacion;
            Inspeccion.NumeroTotalFotos = Photos.Count;
            Inspeccion.NumFotosEnviadas = 0;
            Inspeccion.Producto = ProductoSelected;

            RawPreguntas.ForEach(x =>
            {
                Inspeccion.PreguntaRespuestas.Add(new PreguntaRespuesta() { IdPregunta = x.IdPreguntaFormulario, Respuesta = x.Respuesta, NombreGrupo = x.NombreGrupo });
            });
            return Inspeccion;
        }

        #endregion

        #region Fix Preguntas en la inspeccion

        //Funcion que recupera las fotos capturadas previamente al 
        //editar la inspeccion una vez cerrada la vista
        public void CargarPreguntasContestadasInspeccion()
        {
            // Nothing happens when RawPreguntas is empty; otherwise InspeccionCargada must not be
            // null. Each question is compared against every saved answer, so the work grows with
            // questions times answers.
            List<Foto> FotosCargadas = new List<Foto>();

            if (RawPreguntas.Count != 0)
            {
                RawPreguntas.ForEach(P =>
                {
                    InspeccionCargada.PreguntaRespuestas.ForEach(
                        PregResp =>
                        {
                            // For a new form based on a loaded one, answers carry over only in
                            // "DATOS GENERALES" groups, plus locked product questions in "INFO.
                            // ADICIONAL" or "RESUMEN"; every other question starts blank.
                            if (NuevoFormulario)
                            {
                                if (P.NombreGrupo.Contains("DATOS GENERALES"))
                                {
                                    // A locked question takes the saved answer even when it is
                                    // empty and is shown grey. An unlocked one takes it only when
                                    // it is non-empty and is then shown green.
                                    if (P.IdPreguntaFormulario == PregResp.IdPregunta &&
                                        P.PreguntaBloqueada == true)
                                    {
                                        P.BackgroundColorState = "#F0F0F0";
                                        P.BorderColorState = "LightGray";
                                        P.Respuesta = PregResp.Respuesta;
                                    }
                                    else if (P.IdPreguntaFormulario == PregResp.IdPregunta &&
                                            !string.IsNullOrEmpty(PregResp.Respuesta))
                                    {
                                        P.Respuesta = PregResp.Respuesta;
                                        P.BackgroundColorState = "#f6fef6";
                                        P.BorderColorState = "Green";
                                    }


                                    // The date question is overwritten with today's date and
                                    // locked, whatever was saved, and only when its text is
                                    // exactly one of these three spellings. In this format "/"
                                    // becomes the current culture's date separator, the month has
                                    // no leading zero and the day has two digits, so month 3, day
                                    // 5 gives "…/3/05" under a "/" culture.
                                    if (P.Pregunta.Equals("fecha") || P.Pregunta.Equals("FECHA") || P.Pregunta.Equals("Fecha"))
                                    {
                                        P.Respuesta = DateTime.Now.Date.ToString("yyyy/M/dd");
                                        P.BackgroundColorState = "#F0F0F0";
                                        P.BorderColorState = "LightGray";
                                        P.PreguntaBloqueada = true;
                                    }
                                }

                                if ((P.NombreGrupo.Contains("INFO. ADICIONAL") || P.NombreGrupo.Contains("RESUMEN")))
                                {
                                    if (P.IdPreguntaFormulario == PregResp.IdPregunta &&
                                        P.PreguntaBloqueada == true &&
                                        P.Pregunta.Contains("Producto"))
                                    {
                                        P.BackgroundColorState = "#F0F0F0";
                                        P.BorderColorState = "LightGray";
                                        P.Respuesta = PregResp.Respuesta;
                                        P.PreguntaBloqueada = true;
                                    }
                                }
                            }
                            else
                            {
                                // When editing, answers are restored in every group under the same
                                // grey and green rule as above.
                                if (P.IdPreguntaFormulario == PregResp.IdPregunta &&
                                    P.PreguntaBloqueada == true)
                                {
                                    P.BackgroundColorState = "#F0F0F0";
                                    P.BorderColorState = "LightGray";
                                    P.Respuesta = PregResp.Respuesta;
                                }
                                else if (P.IdPreguntaFormulario == PregResp.IdPregunta &&
                                         !string.IsNullOrEmpty(PregResp.Respuesta))
                                {
                                    P.Respuesta = PregResp.Respuesta;
                                    P.BackgroundColorState = "#f6fef6";
                                    P.BorderColorState = "Green";
                                }
                                
                            }
                        }
                    );
                });

                // Photos are copied only when editing. Each copy keeps its name, group, question,
                // color and sync state, but its FotoId is cleared. A new form therefore starts
                // with no photos, because FotosCargadas stays empty and replaces Photos below.
                if (!NuevoFormulario)
                {
                    DBAccessInspecciones.GetFotosByInspeccion(InspeccionCargada.Id)?.ForEach(
                        Foto =>
                        {
                            FotosCargadas.Add(
                                 new Foto
                                 {
                                     FotoId = 0,
                                     IdPregunta = Foto.IdPregunta,
                                     NombreGrupo = Foto.NombreGrupo,
                                     NombreImagen = Foto.NombreImagen,
                                     PreguntaDescripcion = Foto.PreguntaDescripcion,
                                     ColorState = Foto.ColorState,
                                     FotoSincronizada = Foto.FotoSincronizada,
                                     ReferencialRemoto = Foto.ReferencialRemoto
                                 }
                           );
                        }
                    );
                }

                // With a container class and a producer list available, every question passes
                // through these validators in this order. The measures-quantity rule runs only for
                // the ID_FORMULARIO_VACIOS form.
                if (!string.IsNullOrEmpty(ClaseDeContenedor) && Productores != null)
                {
                    RawPreguntas.ForEach(P =>
                    {
                        ValidarTermografos(P);
                        ValidateBalanzaPreguntas(P);
                        ValidarNROOC_Condicion(P);
                        BloquearPreguntasFormulario(P);
                        ValidationOpcionesOC(P);
                        if (FormSelected.TipoFormularioID == Utility.ID_FORMULARIO_VACIOS)
                        {
                            SetRequeridaPreguntaMedidasCantidad(P);
                        }
                    });
                }
                //Ocultar Grupo de preguntas "Acopio"
                else
                {
                    // The "acopio" flag is true only when a question in an "acopio" group asking
                    // for the container class has an answer containing "acopio", compared in lower
                    // case. A missing question or a missing answer gives false.
                    var productores = RawPreguntas.FirstOrDefault(x => x.Pregunta.ToLower().Contains("productores"));
                    bool flagacopio = RawPreguntas.FirstOrDefault(x => x.NombreGrupo.ToLower().Contains("acopio") && x.Pregunta.ToLower().Contains("clase de contenedor"))?.Respuesta?.ToLower().Contains("acopio") ?? false;

                    if (flagacopio == true)
                    {
                        RawPreguntas.RemoveAll(x =>
                        {
                            var val = x.NombreGrupo.ToLower();
                            // Drops the producer groups whose name holds a number higher than the
                            // "productores" answer. Every other group stays. With an answer of 3,
                            // "PRODUCTOR 2" stays and "PRODUCTOR 4" goes. A producer group with no
                            // number in its name is also dropped, and so is every producer group
                            // while the count is missing or not a number.
                            return !val.Contains("acopio")
                            && val.Contains("productor") && (!TryExtractNumber(val, out int n) || !int.TryParse(productores?.Respuesta, out int total) || n > total);
                        });
                    }
                    else
                    {
                        // Without the flag, every "acopio" group and every producer group is
                        // removed outright.
                        RawPreguntas.RemoveAll(x => x.NombreGrupo.ToLower().Contains("acopio") || x.NombreGrupo.ToLower().Contains("productor"));
                    }

                    // Producer and "acopio" groups that survive are forced visible, overriding
                    // their stored IsVisible before GetGroupedForm copies that value into the
                    // group key.
                    RawPreguntas.ForEach(
                        x =>
                        {
                            if (x.NombreGrupo.ToLower().Contains("productor") ||
                                x.NombreGrupo.ToLower().Contains("acopio"))
                            {
                                x.IsVisible = true;
                            }
                        }
                   );
                }

                // Photos and GroupedForm are replaced with new collections built from the restored
                // state, and MetodoValidaFenrato runs last, after the groups are rebuilt.
                Photos = new ObservableCollection<Foto>(FotosCargadas);
                GroupedForm = new ObservableCollection<Grouping<Grupo, PreguntaFormulario>>(
                    GetGroupedForm(
                            RawPreguntas
                    )
                  );
                MetodoValidaFenrato();
            }
        }

        /// <summary>
        /// Shows or hides the group named strNombreGrupo and makes its questions required exactly
        /// when it is visible, so the questions of a hidden group stop being required. A name not
        /// found in GroupedForm changes nothing.
        /// </summary>
        public void MetodoFenrato(string strNombreGrupo, bool IsVisible)
        {

            var grupo = GroupedForm.Where(a => a.Key.Name == strNombreGrupo).FirstOrDefault();
            if (grupo != null)
            {
                grupo.Key.IsVisible = IsVisible;
                RawPreguntas.ForEach(
                                               x =>
                                               {
                                                   if (x.NombreGrupo == strNombreGrupo)
                                                   {
                                                       x.Requerido = IsVisible;
                                                   }
                                               });
                // Removing and re-adding the group raises change notifications on GroupedForm for
                // it. It also moves the group to the end of the collection.
                GroupedForm.Remove(grupo);
                GroupedForm.Add(grupo);
            }

        }

        //Funcion que convierte las respuestas para enviarlas al servidor
        public List<Models.Models.Pregunta> GetPreguntasForm()
        {
            // Produces one entry per question, with its answer as a one-element array, null
            // answers included. ErrorValidacion is always false here.
            List<Models.Models.Pregunta> PreguntasEnviar = new List<Models.Models.Pregunta>();

            RawPreguntas.ForEach(p =>
            {
                PreguntasEnviar.Add(
                       new Models.Models.Pregunta()
                       {
                           preguntaID = p.IdPreguntaFormulario,
                           respuestas = new string[] { p.Respuesta },
                           ErrorValidacion = false
                       }
                  );
            });

            return PreguntasEnviar;
        }

        //Funcion que obtiene pregunta por ID
        public PreguntaFormulario GetPreguntasByID(long IdPregunta) => RawPreguntas.FirstOrDefault(x => x.IdPreguntaFormulario == IdPregunta);

        //Funcion que obtiene pregunta por Nombre de pregunta
        public PreguntaFormulario GetPreguntasByName(string NombrePregunta) => RawPreguntas.FirstOrDefault(x => x.Pregunta == NombrePregunta);
        /// <summary>
        /// Case-insensitive lookup, made by upper-casing both the stored text and the argument.
        /// </summary>
        public PreguntaFormulario GetPreguntasByNameV3(string NombrePregunta) => RawPreguntas.FirstOrDefault(x => x.Pregunta.ToUpper() == NombrePregunta.ToUpper());
        /// <summary>
        /// Searches the list passed in, whose parameter hides the RawPreguntas field. Only the
        /// stored text is upper-cased, so NombrePregunta matches only when it is given in upper
        /// case.
        /// </summary>
        public PreguntaFormulario GetPreguntasByNameV2(string NombrePregunta, List<PreguntaFormulario> RawPreguntas) => RawPreguntas.FirstOrDefault(x => x.Pregunta.ToUpper().Equals(NombrePregunta));

        //Funcion que obtiene preguntas por nombre de Grupo
        public List<PreguntaFormulario> GetGroupPreguntasByName(string NombreGrupo) => RawPreguntas.Where(x => x.NombreGrupo == NombreGrupo).ToList();



        //Funcion que agrupa preguntas
        public List<Grouping<Grupo, PreguntaFormulario>> GetGroupedForm(List<PreguntaFormulario> Preguntas)
        {
            // i is the position in the sorted group list that the next OpenGroup entry applies to.
            int i = 0;

            //Ordenando lista por el orden asignado en la DB
            Preguntas = Preguntas.OrderBy(x => x.OrdenGrupo).ThenBy(x => x.Orden).ToList();

            //Creando Lista agrupada
            var PreguntasAgrupados = new List<Grouping<Grupo, PreguntaFormulario>>();

            // Creates one empty, collapsed group per distinct group name, in order of first
            // appearance after sorting. Its Order and IsVisible come from the first question of
            // that group.
            Preguntas.ForEach(
                f =>
                {
                    Grupo Grupo = new Grupo();
                    Grouping<Grupo, PreguntaFormulario> Grouping = null;

                    if (!PreguntasAgrupados.Any(x => x.Key.Name.Equals(f.NombreGrupo)))
                    {
                        Grupo.Name = f.NombreGrupo;
                        Grupo.Order = f.OrdenGrupo;
                        Grupo.IsVisible = f.IsVisible;
                        Grupo.GroupExpanded = false;
                        Grouping = new Grouping<Grupo, PreguntaFormulario>(Grupo, new List<PreguntaFormulario>());
                        PreguntasAgrupados.Add(Grouping);
                    }

                }
            );

            // OrderBy is stable, so groups with equal Order keep their first-appearance order.
            PreguntasAgrupados = PreguntasAgrupados.OrderBy(x => x.Key.Order).ToList();

            // OpenGroup holds one expanded flag per group, by position. Only expanded groups get
            // their questions, taken from the RawPreguntas field rather than the Preguntas
            // argument and sorted by Orden. With flags [false, true] and three groups, only group
            // 1 is filled, while groups 0 and 2 stay empty; flags beyond the group count stop the
            // loop.
            if (OpenGroup.Count > 0)
            {
                foreach (var item in OpenGroup)
                {
                    if (PreguntasAgrupados.Count < i + 1)
                        break;

                    PreguntasAgrupados[i].Key.GroupExpanded = item;
                    if (item)
                    {
                        var Preg = RawPreguntas.Where(x => x.NombreGrupo.Equals(PreguntasAgrupados[i].Key.Name)).OrderBy(x => x.Orden).ToList();
                        PreguntasAgrupados[i].AddRangeFast(Preg);
                    }

                    i++;
                }
            }

            return PreguntasAgrupados;
        }

        #endregion
    }
}
