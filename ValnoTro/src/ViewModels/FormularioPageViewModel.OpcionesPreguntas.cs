/*
 * Holds the option handlers for questions on the form page. Each handler shows an action sheet for
 * a PreguntaFormulario. It then either writes the chosen text into Respuesta and passes the
 * question to ContestaPreguntaYActualizaAsync, or opens the RespuestaModal page with navigation
 * parameters so the answer is entered there. The other methods keep the page's shared state in
 * step: they change Requerido and PreguntaBloqueada on RawPreguntas items whose ids appear in
 * Utility lists, copy an answer into the matching GroupedForm item and recolour it, and add picked
 * gallery images to Photos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValnoTro.Utils;
using Prism.Navigation;
using Prism.AppModel;
using ValnoTro.Data.Entities;
using static ValnoTro.CustomAppModels.CustomModels;
using ValnoTro.Infrastructure.ViewModels;
using ReactiveUI;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;

namespace ValnoTro.ViewModels
{
    public partial class FormularioPageViewModel : ViewModelBase, IPageLifecycleAware
    {
        /// <summary>
        /// Handles an observations question with three actions. Every choice is compared as an
        /// exact string, so the labels tested below must match the labels passed to the action
        /// sheet, including case.
        /// </summary>
        public async Task MostrarOpcionesObservacionesAsync(PreguntaFormulario PreguntaSelected)
        {
            // The second argument is the cancel button label and null means there is no
            // destructive button. The check below treats a null or empty result the same as
            // Cancelar, so nothing changes in either case.
            string action = await PageDialogService.DisplayActionSheetAsync(PreguntaSelected.Pregunta, "Cancelar", null, "VISITAS DEL EXPORTADOR", "AUTORIZACIONES", "ELIMINAR COMENTARIOS");
            if (String.IsNullOrEmpty(action) || action.Equals("Cancelar"))
            {
                return;
            }

            if (action.Equals("VISITAS DEL EXPORTADOR"))
            {
                // The modal receives the question under the key PreguntaSelected. This method sets
                // no answer on this path.
                var parameters = new NavigationParameters();
                parameters.Add("PreguntaSelected", PreguntaSelected);
                var navigation = await NavigationService.NavigateAsync("RespuestaModal", parameters);
                
                // A failed navigation is only signalled to an attached debugger; nothing is shown
                // to the user and the method ends.
                if (!navigation.Success)
                {
                    System.Diagnostics.Debugger.Break();
                }
            }
            else if (action.Equals("AUTORIZACIONES"))
            {
                // Options come from the general catalogue for type autorizaciones and are
                // upper-cased. That is why the OTROS test below matches a catalogue entry stored
                // in any case; for example, Otros becomes OTROS.
                var opcionessObs = (await DBCatalogoGeneral.GetCatalogosByTipoPregunta("autorizaciones")).Select(x => x.OpcionDescripcion.ToUpper()).ToList();
                // The second sheet reuses the first-level label AUTORIZACIONES as its title. An
                // empty catalogue gives a sheet with only Cancelar.
                var actionSelected = await PageDialogService.DisplayActionSheetAsync(action, "Cancelar", null, opcionessObs.ToArray());

                if (String.IsNullOrEmpty(actionSelected) || actionSelected.Equals("Cancelar"))
                {
                    return;
                }
                else
                {
                    // OTROS is not stored as an answer. The modal is opened with Concat true and
                    // TextToConcat OTROS alongside the question.
                    if (actionSelected.Equals("OTROS"))
                    {
                        var parameters = new NavigationParameters();
                        parameters.Add("PreguntaSelected", PreguntaSelected);
                        parameters.Add("Concat", true);
                        parameters.Add("TextToConcat", "OTROS");
                        var navigation = await NavigationService.NavigateAsync("RespuestaModal", parameters);
                        if (!navigation.Success)
                        {
                            System.Diagnostics.Debugger.Break();
                        }
                    }
                    else
                    {
                        // Any other catalogue option becomes the answer directly, in its
                        // upper-cased form. For example, a catalogue entry Permiso is stored as
                        // PERMISO.
                        PreguntaSelected.Respuesta = actionSelected;
                        await ContestaPreguntaYActualizaAsync(PreguntaSelected, false, false);
                    }
                }
            }
            else if (action.Equals("ELIMINAR COMENTARIOS"))
            {
                // The label ELIMINAR COMENTARIOS itself is written into Respuesta. This method
                // clears nothing, so ContestaPreguntaYActualizaAsync receives that label as the
                // answer.
                PreguntaSelected.Respuesta = "ELIMINAR COMENTARIOS";
                await ContestaPreguntaYActualizaAsync(PreguntaSelected, false, false);
            }
        }

        /// <summary>
        /// Follows the same flow as MostrarOpcionesObservacionesAsync for hook questions, but it
        /// has no delete action and reads catalogue type autorizacionesganchos. Unlike that method,
        /// every authorization choice opens the modal, not just OTROS.
        /// </summary>
        public async Task MostrarOpcionesObservacionesGanchosAsync(PreguntaFormulario PreguntaSelected)
        {
            string action = await PageDialogService.DisplayActionSheetAsync(PreguntaSelected.Pregunta, "Cancelar", null, "VISITAS DEL EXPORTADOR", "AUTORIZACIONES");
            if (String.IsNullOrEmpty(action) || action.Equals("Cancelar"))
            {
                return;
            }
            if (action.Equals("VISITAS DEL EXPORTADOR"))
            {
                var parameters = new NavigationParameters();
                parameters.Add("PreguntaSelected", PreguntaSelected);
                var navigation = await NavigationService.NavigateAsync("RespuestaModal", parameters);
                
                if (!navigation.Success)
                {
                    System.Diagnostics.Debugger.Break();
                }
            }
            else if (action.Equals("AUTORIZACIONES"))
            {
                var opcionessObs = (await DBCatalogoGeneral.GetCatalogosByTipoPregunta("autorizacionesganchos")).Select(x => x.OpcionDescripcion.ToUpper()).ToList();
                var actionSelected = await PageDialogService.DisplayActionSheetAsync(action, "Cancelar", null, opcionessObs.ToArray());
                if (String.IsNullOrEmpty(actionSelected) || actionSelected.Equals("Cancelar"))
                {
                    return;
                }
                else
                {
                    // The picked catalogue label travels as TextToConcat with Concat true. For
                    // example, picking OTROS or any other option sends that exact upper-cased text
                    // to the modal, and Respuesta is not set here.
                    var parameters = new NavigationParameters();
                    parameters.Add("PreguntaSelected", PreguntaSelected);
                    parameters.Add("Concat", true);
                    parameters.Add("TextToConcat", actionSelected);

                    var navigation = await NavigationService.NavigateAsync("RespuestaModal", parameters);

                    if (!navigation.Success)
                    {
                        System.Diagnostics.Debugger.Break();
                    }

                }
            }
        }

        /// <summary>
        /// Handles a yes/no bunch-washing question. NO is saved at once. SI opens the modal with
        /// the question, the current ProductoSelected, OICliente under the key OI, and a list of
        /// washing products under ListOpciones.
        /// </summary>
        public async Task MostrarOpcionesLavadoRacimosAsync(PreguntaFormulario PreguntaSelected)
        {
            string action = await PageDialogService.DisplayActionSheetAsync(PreguntaSelected.Pregunta, "Cancelar", null, "SI", "NO");
            if (String.IsNullOrEmpty(action) || action.Equals("Cancelar"))
            {
                return;
            }
            else
            {
                if (action.Equals("NO"))
                {
                    PreguntaSelected.Respuesta = action;
                    await ContestaPreguntaYActualizaAsync(PreguntaSelected, false, false);
                }
                else
                {
                    // The washing products are built here in code, not read from the catalogue, so
                    // changing the offered products means editing this list.
                    var lavadores = new List<string>();
                    lavadores.Add("CLORO");
                    lavadores.Add("COCHIBIOL");
                    lavadores.Add("DETERGENTE");
                    lavadores.Add("BANASPAR");

                    var parameters = new NavigationParameters();
                    parameters.Add("PreguntaSelected", PreguntaSelected);
                    parameters.Add("ProductoSelected", ProductoSelected);
                    parameters.Add("OI", OICliente);
                    parameters.Add("ListOpciones", lavadores);
                    await NavigationService.NavigateAsync("RespuestaModal", parameters);
                }

            }
        }

        /// <summary>
        /// Handles a yes/no question that decides whether the destination questions whose ids are
        /// in Utility.LISTA_VALIDACIONES_DESTINO are required.
        /// </summary>
        public async Task MostrarOpcionesOC(PreguntaFormulario PreguntaSelected)
        {
            string action = await PageDialogService.DisplayActionSheetAsync(PreguntaSelected.Pregunta, "Cancelar", null, "SI", "NO");
            if (String.IsNullOrEmpty(action) || action.Equals("Cancelar"))
            {
                return;
            }
            else
            {
                if (action.Equals("NO"))
                {
                    // On NO, the listed destination questions are made optional before the NO
                    // answer is saved, so the save call already sees the relaxed flags.
                    RawPreguntas.ForEach(x =>
                    {
                        if (Utility.LISTA_VALIDACIONES_DESTINO.Contains(x.IdPreguntaFormulario))
                        {
                            x.Requerido= false;
                        }
                    });
                    PreguntaSelected.Respuesta = "NO";
                    await ContestaPreguntaYActualizaAsync(PreguntaSelected, false, false);
                }
                else
                {
                    // On SI, the listed questions are made required and the modal is opened.
                    // Respuesta is not set by this method on this path.
                    RawPreguntas.ForEach(x =>
                    {
                        if (Utility.LISTA_VALIDACIONES_DESTINO.Contains(x.IdPreguntaFormulario))
                        {
                            x.Requerido = true;
                        }
                    });

                    var parameters = new NavigationParameters();
                    parameters.Add("PreguntaSelected", PreguntaSelected);
                    await NavigationService.NavigateAsync("RespuestaModal", parameters);
                }

            }
        }

        /// <summary>
        /// Recomputes the destination rule from an answer that is already stored: SI makes every
        /// listed question required, and any other text makes them optional. Respuesta must not be
        /// null, because Equals is called on it.
        /// </summary>
        public void ValidationOpcionesOC(PreguntaFormulario PreguntaSelected)
        {
            var ListValidation = RawPreguntas.Where(x => Utility.LISTA_VALIDACIONES_DESTINO.Contains(x.IdPreguntaFormulario)).ToList();
            
            ListValidation.ForEach(x => x.Requerido = PreguntaSelected.Respuesta.Equals("SI"));
        }

        /// <summary>
        /// Returns the file size in megabytes of 1,048,576 bytes; for example, 3,145,728 bytes
        /// gives 3.0. The whole file is read into a buffer sized by stream.Length, and the Base64
        /// round trip gives back the same number of bytes.
        /// </summary>
        public async Task<double> GetImageSize(FileResult photo)
        {
            using var stream = await photo.OpenReadAsync();
            byte[] bytes = new byte[stream.Length];
            await stream.ReadAsync(bytes, 0, (int)stream.Length);
            return Convert.FromBase64String(Convert.ToBase64String(bytes)).Length / 1048576d;
        }

        /// <summary>
        /// Lets the user pick several images and checks each one. Each image within the size limit
        /// becomes a Foto in Photos and resets the question's colours. Returns the picker's result
        /// unchanged, including files refused for size or a null result, and returns null if
        /// anything throws.
        /// </summary>
        private async Task<IEnumerable<FileResult>> ShowGalleryAndPickPhotos(PreguntaFormulario Pregunta)
        {
            try
            {

                // The PNG and JPEG filter is registered only for Android; no other platform has an
                // entry in this dictionary.
                var customFileType = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>>
                {
                    { DevicePlatform.Android, new[] { "image/png", "image/jpg","image/jpeg"} }
                });

                var photos = await FilePicker.PickMultipleAsync(new PickOptions
                {
                    PickerTitle = "Escoger Fotos Galeria",
                    FileTypes = customFileType
                });

                if (photos != null)
                {
                    foreach (var photo in photos)
                    {
                        double Megabytes = await GetImageSize(photo);
                        // GetImageSize returns megabytes, so this limit is 6 MB.
                        // For example, a 7,340,032-byte photo gives 7.0 and is refused with an
                        // alert. Photos at or under 6 MB are accepted.
                        if (Megabytes > 6)
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Imagen", $"El peso de la imagen debe ser menor a 6mb para subirla\n Peso actual de la imagen: {Megabytes}mb", "Ok");
                            continue;
                        }
                        // The Foto keeps the picker's FullPath as its image name, so the file is
                        // referenced by its path rather than copied into the Foto.
                        var fotoEntity = NuevaFoto(Pregunta, photo.FullPath);

                        Photos.Add(fotoEntity);

                        //change background
                        foreach (var group in GroupedForm.ToList())
                        {
                            // Every item in every group whose question text equals this question's
                            // text is reset to white with a light gray border. Matching is by
                            // text, so two questions with identical wording are both reset.
                            foreach (var item in group.ToList())
                            {
                                if (item.Pregunta.Equals(Pregunta.Pregunta))
                                {
                                    item.BackgroundColorState = "White";
                                    item.BorderColorState = "LightGray";                                    
                                }
                            }
                        }
                    }
                    
                }

                return photos;
            }
            catch (Exception ex)
            {
                // The exception is wrapped together with the method and class names taken from
                // reflection. The wrapper is not stored; the message is then shown in an alert and
                // the method falls through to return null.
                var metodoName = System.Reflection.MethodBase.GetCurrentMethod().Name;
                var ClassName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name;
                new ValnoTro.Extensions.FenratoException(ex, metodoName + " - " + ClassName);
                await PageDialogService.DisplayAlertAsync("Error - Abrir Galeria", ex.Message, "OK");
            }

            return null;
        }

        /// <summary>
        /// A photo of the question, from a file the gallery handed back.
        /// </summary>
        Foto NuevaFoto(PreguntaFormulario Pregunta, string Ruta)
        {
            // If the question text starts with either prefix, compared case-insensitively, that
            // prefix is replaced in PreguntaDescripcion. For example, Agregar fotos desde la
            // Galeria del contenedor becomes " del contenedor". The longer prefix is tested first
            // because the shorter one is also its start.
            string textoFotoBorrar = "Agregar fotos desde la Galeria";
            string textoFotoBorrarCorto = "Agregar fotos";
            return new Foto
            {
                NombreGrupo = Pregunta.TipoPregunta,
                NombreImagen = Ruta,                            
                PreguntaDescripcion = (Pregunta.Pregunta.ToUpper().StartsWith(textoFotoBorrar.ToUpper())) ? Pregunta.Pregunta.Replace(textoFotoBorrar,"") : (Pregunta.Pregunta.ToUpper().StartsWith(textoFotoBorrarCorto.ToUpper())) ? Pregunta.Pregunta.Replace(textoFotoBorrarCorto, "") : Pregunta.Pregunta,
                ReferencialRemoto = ReferencialRemoto,                            
                OrdenGrupo = Pregunta.OrdenGrupo,
                OrdenPregunta = Pregunta.Orden
            };
        }

        /// <summary>
        /// Copies the answer of the given question into the matching GroupedForm item, found by
        /// group name and IdPreguntaFormulario, and then recolours that item. Encontrada stops any
        /// further item from being updated after the first match.
        /// </summary>
        public void ActualizaEstadoPregunta(PreguntaFormulario PreguntaSelected)
        {
            PreguntaFormulario PreguntaGrupoBuscada=null;
            PreguntaFormulario PreguntaEscogida = Utility.Clone(PreguntaSelected);
            bool Encontrada = false;
            // The outer and inner loops run over ToList copies, so RemoveAt and Insert on the live
            // group below do not disturb the iteration.
            GroupedForm.ToList().ForEach((x) =>
            {                
                if (x.Key.Name.Equals(PreguntaEscogida.NombreGrupo))
                {
                    x.ToList().ForEach((PreguntaTemporal) => 
                    {
                        if (!Encontrada && PreguntaTemporal.IdPreguntaFormulario == PreguntaEscogida.IdPreguntaFormulario)
                        {
                            PreguntaGrupoBuscada = PreguntaTemporal;
                            int Index = x.IndexOf(PreguntaGrupoBuscada);
                            PreguntaGrupoBuscada.Respuesta = PreguntaEscogida.Respuesta;
                            // The locked colours are checked first, so a locked question keeps
                            // them even when it has an answer. Only an unlocked question switches
                            // between the answered green border and the empty white style.
                            if (PreguntaGrupoBuscada.PreguntaBloqueada)
                            {
                                PreguntaGrupoBuscada.BackgroundColorState = "#F0F0F0";
                                PreguntaGrupoBuscada.BorderColorState = "LightGray";
                            }
                            else if (!string.IsNullOrEmpty(PreguntaGrupoBuscada.Respuesta))
                            {
                                PreguntaGrupoBuscada.BackgroundColorState = "#f6fef6";
                                PreguntaGrupoBuscada.BorderColorState = "Green";
                            }
                            else if (string.IsNullOrEmpty(PreguntaGrupoBuscada.Respuesta))
                            {
                                PreguntaGrupoBuscada.BackgroundColorState = "White";
                                PreguntaGrupoBuscada.BorderColorState = "LightGray";
                            }

                            // The item is removed and inserted again at the same Index, so it
                            // keeps its place in the group.
                            x.RemoveAt(Index);
                            x.Insert(Index, PreguntaGrupoBuscada);
                            Encontrada = true;
                            // ReactiveUI's RaisePropertyChanged notifies bindings on GroupedForm
                            // after the item has been put back.
                            this.RaisePropertyChanged(nameof(GroupedForm));
                        }
                    });
                }
            });
        }
                
        /// <summary>
        /// Applies the thermograph and filter rules after a trigger question is answered. The four
        /// provided-by thermograph questions lock or unlock the thermograph lists. The
        /// second-thermograph number questions set whether their related questions are required.
        /// The three filter provided-by questions set both flags on the filter lists. Any other
        /// question id changes nothing.
        /// </summary>
        public void ValidarTermografos(PreguntaFormulario PreguntaEscogida)
        {
            if (Utility.ID_PREGUNTA_CONTENEDOR_BANANO_TERMOGRAFO1_PROPORCIONADO_POR == PreguntaEscogida.IdPreguntaFormulario
            || Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_TERMOGRAFO_PROPORCIONADO_POR == PreguntaEscogida.IdPreguntaFormulario
            || Utility.ID_PREGUNTA_CHECKPOINT_CAMPO_TERMOGRAFO_PROPORCIONADO_POR == PreguntaEscogida.IdPreguntaFormulario
            || Utility.ID_PREGUNTA_VACIOS_TERMOGRAFO_PROPORCIONADO_POR == PreguntaEscogida.IdPreguntaFormulario)
            {
                // With SIN TERMOGRAFO, every question in the four thermograph lists becomes
                // optional, locked and blank, and is then passed to
                // ContestaPreguntaYActualizaAsync. Respuesta must not be null here, because Equals
                // is called on it.
                if (PreguntaEscogida.Respuesta.Equals("SIN TERMOGRAFO"))
                {
                    RawPreguntas.ForEach(P =>
                    {
                        if (Utility.LIST_VALIDACION_BANANO_TERMOGRAFOS_BLOQUEO.ToList().Contains(P.IdPreguntaFormulario) ||
                            Utility.LIST_VALIDACION_PLATANO_TERMOGRAFOS_BLOQUEO.ToList().Contains(P.IdPreguntaFormulario) ||
                            Utility.LIST_VALIDACION_CHECKPOINT_CAMPO_TERMOGRAFOS_BLOQUEO.ToList().Contains(P.IdPreguntaFormulario) ||
                            Utility.LIST_VALIDACION_CHECKPOINT_VACIO_TERMOGRAFOS_BLOQUEO.ToList().Contains(P.IdPreguntaFormulario))
                        {
                            P.Requerido = false;
                            P.PreguntaBloqueada = true;
                            P.Respuesta = "";
                            ContestaPreguntaYActualizaAsync(P, false, false);

                        }
                    });
                }
                else
                {
                    // Any other answer unlocks the listed questions in two steps. Step one unlocks
                    // and refreshes any item that was locked. Step two unlocks and refreshes every
                    // item not in the second-thermograph exclusions below. For example, a locked
                    // first-thermograph field is refreshed twice, while an unlocked
                    // second-thermograph number field is not touched.
                    RawPreguntas.ForEach(P =>
                    {
                        if (Utility.LIST_VALIDACION_BANANO_TERMOGRAFOS_BLOQUEO.ToList().Contains(P.IdPreguntaFormulario) ||
                            Utility.LIST_VALIDACION_PLATANO_TERMOGRAFOS_BLOQUEO.ToList().Contains(P.IdPreguntaFormulario) ||
                            Utility.LIST_VALIDACION_CHECKPOINT_CAMPO_TERMOGRAFOS_BLOQUEO.ToList().Contains(P.IdPreguntaFormulario) ||
                            Utility.LIST_VALIDACION_CHECKPOINT_VACIO_TERMOGRAFOS_BLOQUEO.ToList().Contains(P.IdPreguntaFormulario))
                        {
                            if (P.PreguntaBloqueada)
                            {
                                P.PreguntaBloqueada = false;
                                ContestaPreguntaYActualizaAsync(P, false, false);
                            }
                            if (Utility.ID_PREGUNTA_CONTENEDOR_BANANO_NRO_TERMOGRAFO_2 != P.IdPreguntaFormulario &&
                                Utility.ID_PREGUNTA_CONTENEDOR_BANANO_HORA_ENCENDIDO_TERMOGRAFO2 != P.IdPreguntaFormulario &&
                                Utility.ID_PREGUNTA_CONTENEDOR_BANANO_UBICACION_TERMOGRAFO_2 != P.IdPreguntaFormulario &&
                                Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_NRO_TERMOGRAFO_2 != P.IdPreguntaFormulario &&
                                Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_HORA_ENCENDIDO_TERMOGRAFO2 != P.IdPreguntaFormulario &&
                                Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_UBICACION_TERMOGRAFO_2 != P.IdPreguntaFormulario &&
                                Utility.ID_PREGUNTA_CHECKPOINT_CAMPO_NRO_TERMOGRAFO_2 != P.IdPreguntaFormulario &&
                                Utility.ID_PREGUNTA_CHECKPOINT_CAMPO_HORA_ENCENDIDO_TERMOGRAFO2 != P.IdPreguntaFormulario &&
                                Utility.ID_PREGUNTA_CHECKPOINT_CAMPO_UBICACION_TERMOGRAFO_2 != P.IdPreguntaFormulario &&
                                Utility.ID_PREGUNTA_VACIOS_NRO_TERMOGRAFO_2 != P.IdPreguntaFormulario)
                            {
                                P.PreguntaBloqueada = false;
                                ContestaPreguntaYActualizaAsync(P, false, false);
                            }
                        }
                    });
                }
            }
            else
            {
                // For a second-thermograph number question, a non-empty answer makes the related
                // second-thermograph questions required and an empty one makes them optional.
                // Their lock state is left as it is.
                if (Utility.ID_PREGUNTA_CONTENEDOR_BANANO_NRO_TERMOGRAFO_2 == PreguntaEscogida.IdPreguntaFormulario || Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_NRO_TERMOGRAFO_2 == PreguntaEscogida.IdPreguntaFormulario || Utility.ID_PREGUNTA_CHECKPOINT_CAMPO_NRO_TERMOGRAFO_2 == PreguntaEscogida.IdPreguntaFormulario)
                {
                    bool Requerido = false;
                    if (string.IsNullOrEmpty(PreguntaEscogida.Respuesta))
                    {
                        Requerido = false;
                    }
                    else { 
                        Requerido = true;
                    }
                    RawPreguntas.ForEach(P =>
                    {
                        if (Utility.LIST_VALIDACION_BANANO_TERMOGRAFO2_BLOQUEO.ToList().Contains(P.IdPreguntaFormulario) ||
                            Utility.LIST_VALIDACION_PLATANO_TERMOGRAFO2_BLOQUEO.ToList().Contains(P.IdPreguntaFormulario) ||
                            Utility.LIST_VALIDACION_CHECKPOINT_CAMPO_TERMOGRAFO2_BLOQUEO.ToList().Contains(P.IdPreguntaFormulario))
                        {
                            P.Requerido = Requerido;
                            ContestaPreguntaYActualizaAsync(P, false, false);
                        }
                    });
                }
                else if (Utility.ID_PREGUNTA_CONTENEDOR_BANANO_FILTRO_PROPORCIONADO_POR == PreguntaEscogida.IdPreguntaFormulario || Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_FILTRO_PROPORCIONADO_POR == PreguntaEscogida.IdPreguntaFormulario || Utility.ID_PREGUNTA_CHECKPOINT_CAMPO_FILTRO_PROPORCIONADO_POR == PreguntaEscogida.IdPreguntaFormulario)
                {
                    bool Requerido = false;
                    bool Bloqueado = false;
                    if (PreguntaEscogida.Respuesta.Equals("SIN FILTRO"))
                    {
                        Requerido = false;
                        Bloqueado = true;
                    }
                    else { 
                        Requerido = true;
                        Bloqueado = false;
                    }
                    bool SaveChanges = false;
                    bool Observacion = false;
                    string  PreguntaFiltro = "Cantidad de Filtros";
                    RawPreguntas.ForEach(K =>
                    {
                        if (Utility.LIST_VALIDACION_BANANO_FILTRO_PROPORCIONADO_POR.ToList().Contains(K.IdPreguntaFormulario) ||
                            Utility.LIST_VALIDACION_PLATANO_FILTRO_PROPORCIONADO_POR.ToList().Contains(K.IdPreguntaFormulario) ||
                            Utility.LIST_VALIDACION_CHECKPOINT_CAMPO_FILTRO_PROPORCIONADO_POR.ToList().Contains(K.IdPreguntaFormulario))
                        {
                            K.Requerido = Requerido;
                            K.PreguntaBloqueada = Bloqueado;

                            
                            // The third argument is true only for the question titled Cantidad de
                            // Filtros, compared trimmed and case-insensitively, and only while the
                            // filters are required. For example, the answer SIN FILTRO passes
                            // false for every question. SaveChanges stays false throughout.
                            if (K.Pregunta.Trim().ToLower().Equals(PreguntaFiltro.Trim().ToLower()) && Requerido != false)
                            {
                                Observacion = true;
                            }
                            else
                            {
                                Observacion = false;
                            }
                            ContestaPreguntaYActualizaAsync(K, SaveChanges, Observacion);

                        }
                    });
                }
            }
        }
      }
}
