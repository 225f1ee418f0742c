/*
 * Loads a form's questions from the local database, drops or hides the producer ("productor") and
 * collection-center ("acopio") question groups according to the container class, groups what
 * remains for display, and sets up the inspection key; it also lets the user attach a photo to a
 * question. LoadPreguntasForm fills RawPreguntas, calls PrecargarInformacionFormulario, builds
 * GroupedForm and OpenGroup, then executes LoadInspeccionAEditarCommand. OpenPhotoNotes writes the
 * chosen image path into the question's Respuesta.
 */
using Plugin.Media.Abstractions;
using Syncfusion.SfPicker.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using static ValnoTro.CustomAppModels.CustomModels;
using ValnoTro.Data.Entities;
using ValnoTro.Extensions;
using ValnoTro.Infrastructure.ViewModels;
using Xamarin.Essentials;

namespace ValnoTro.ViewModels
{
    public partial class FormularioPageViewModel : ViewModelBase, Prism.AppModel.IPageLifecycleAware
    {
        /// <summary>
        /// Being async void, callers cannot await it, so every failure is caught here; the loader
        /// is shown first and hidden in finally on both paths.
        /// </summary>
        async void LoadPreguntasForm()
        {
            try
            {
                await Loader.Show($"Obteniendo preguntas de {FormSelected.NombreFormulario}..");
                RawPreguntas = new List<PreguntaFormulario>(await DBAccessFormulario.GetByIDFormulario(FormSelected.TipoFormularioID));
                
                // First pass: any group whose name contains "productor" or "acopio"
                // (case-insensitive) is hidden and made optional before the removals below decide
                // which of these groups survive.
                RawPreguntas.ForEach(x =>
                {
                    if (x.NombreGrupo.ToLower().Contains("productor") || x.NombreGrupo.ToLower().Contains("acopio"))
                    {
                        x.IsVisible = false;
                        x.Requerido = false;
                    }
                });

                // With a container class and a Productores list, a class containing "acopio" keeps
                // acopio groups and drops productor ones; any other class drops both. For example,
                // "Centro Acopio" removes only the productor groups.
                if (!string.IsNullOrEmpty(ClaseDeContenedor) && Productores != null)
                {
                    if (ClaseDeContenedor.ToLower().Contains("acopio"))
                    {
                        RawPreguntas.RemoveAll(x => x.NombreGrupo.ToLower().Contains("productor"));
                    }
                    else
                    {
                        RawPreguntas.RemoveAll(x => x.NombreGrupo.ToLower().Contains("acopio") || x.NombreGrupo.ToLower().Contains("productor"));
                    }
                }
                else if(InspeccionCargada is null && ClaseDeContenedor != null)
                {
                    if (ClaseDeContenedor.ToLower().Contains("finca"))
                    {
                        RawPreguntas.RemoveAll(x => x.NombreGrupo.ToLower().Contains("acopio") || x.NombreGrupo.ToLower().Contains("productor"));
                    }
                }
                else if(InspeccionCargada != null && ClaseDeContenedor != null)
                {
                    var preguntaClaseContenedor = GetPreguntasByName("CLASE DE CONTENEDOR");
                    if(preguntaClaseContenedor?.Respuesta?.Contains("FINCA") ?? false)
                    {
                        RawPreguntas.RemoveAll(x => x.NombreGrupo.ToLower().Contains("acopio") || x.NombreGrupo.ToLower().Contains("productor"));
                    }
                }

                // Surviving productor and acopio groups are shown again, but Requerido stays false
                // from the first pass.
                RawPreguntas.ForEach(x =>
                {
                    if (x.NombreGrupo.ToLower().Contains("productor") || x.NombreGrupo.ToLower().Contains("acopio"))
                    {
                        x.IsVisible = true;
                    }
                });

                PrecargarInformacionFormulario();

                // One false entry per group is appended to OpenGroup, so when it starts empty each
                // group's index matches its open flag.
                GroupedForm = new ObservableCollection<Grouping<Grupo, PreguntaFormulario>>(GetGroupedForm(RawPreguntas));
                foreach (var form in GroupedForm)
                    OpenGroup.Add(false);
                LoadInspeccionAEditarCommand.Execute(null);

            }
            catch (Exception ex)
            {
                // The error is logged under the method and class name, then the user is told to
                // sync catalogs.
                var Method = System.Reflection.MethodBase.GetCurrentMethod().Name;
                var Class = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name;
                new FenratoException(ex, $"{Method} - {Class}");
                await PageDialogService.DisplayAlertAsync(FormSelected.NombreFormulario, "Ocurrio un error al obtener preguntas. Asegure de sincronizar catalogos.", "OK");
            }
            finally
            {
                // Runs whether or not the questions loaded.
                MetodoValidaFenrato();
                await Loader.Hide();
            }


        }

        async void LoadInspeccionAEditar()
        {
            if (InspeccionCargada != null)
            {
                // A new form gets a fresh key; an edited one keeps its stored key. The time part,
                // such as "14:05:09.123", is appended directly after the culture-dependent short
                // date with no separator.
                ReferencialRemoto = NuevoFormulario ? $"{DateTime.Now.ToShortDateString()}{DateTime.Now.ToString("HH:mm:ss.fff")}" : InspeccionCargada.ReferencialRemoto;
                ProductoSelected = InspeccionCargada.Producto;
                CargarPreguntasContestadasInspeccion();
            }
            else
            {
                ReferencialRemoto = $"{DateTime.Now.ToShortDateString()}{DateTime.Now.ToString("HH:mm:ss.fff")}";
            }
        }

        public async void OpenPhotoNotes(PreguntaFormulario Pregunta)
        {
            try
            {
                
                // Write access is requested, which may prompt; read access is only checked. Only
                // Denied on either blocks; any other status proceeds.
                var photopermission = await Permissions.RequestAsync<Permissions.StorageWrite>();
                var mediafilepermission = await Permissions.CheckStatusAsync<Permissions.StorageRead>();

                List<PermissionStatus> resultado = new List<PermissionStatus>() { photopermission, mediafilepermission };

                if (resultado.Contains(PermissionStatus.Denied))
                {
                    var op = await PageDialogService.DisplayAlertAsync("Permisos", $"App sin permisos necesarios de acceso a galeria. Favor de cambiar desde ajustes de teléfono", "Ir a ajustes", "Cancelar");
                    if (op)
                    {
                        AppInfo.ShowSettingsUI();
                    }
                }
                else
                {
                    // The returned string is compared with the button labels below, so the labels
                    // must stay in step.
                    var opcionFoto = await PageDialogService.DisplayActionSheetAsync("Seleccionar foto", "Cancelar", "", "Tomar foto", "De galería");

                    if (!string.IsNullOrEmpty(opcionFoto) && opcionFoto != "Cancelar")
                    {
                        if (opcionFoto == "Tomar foto")
                        {
                            // The camera request's result is not inspected; a failure in
                            // TakePhotoAsync lands in the catch block.
                            if (await Permissions.CheckStatusAsync<Permissions.Camera>() != PermissionStatus.Granted)
                            {
                                await Permissions.RequestAsync<Permissions.Camera>();
                            }
                            var file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions());
                            if (file != null)
                            {
                                Pregunta.Respuesta = file.Path;
                            }
                        }
                        else
                        {
                            // Several files may be picked, but only the first is used.
                            var result = await Xamarin.Essentials.FilePicker.PickMultipleAsync(new PickOptions
                            {
                                PickerTitle = "Seleccionar Imagen",
                                FileTypes = FilePickerFileType.Images
                            });
                            var imagen = result?.FirstOrDefault();
                            if (imagen != null)
                                Pregunta.Respuesta = imagen.FullPath;
                        }

                    }
                    else
                    {
                        // On cancel, a change notice for GroupedForm makes bound views refresh.
                        OnPropertyChanged("GroupedForm");
                    }
                }
            }
            catch (Exception ex)
            {
                // Same refresh on error, before logging.
                OnPropertyChanged("GroupedForm");
                var Method = System.Reflection.MethodBase.GetCurrentMethod().Name;
                var Class = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name;
                new FenratoException(ex, $"{Method} - {Class}");
            }
        }
    }
}
