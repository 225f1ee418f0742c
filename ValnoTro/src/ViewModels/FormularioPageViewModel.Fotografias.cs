/*
 * Lets a form's photo questions be answered with pictures. ShowPhotosAsync checks camera and
 * storage or media permissions, choosing which ones by Android API level, and requests them if any
 * is missing. It then asks the user to pick camera or gallery. A camera shot becomes a Foto added
 * to Photos, and gallery picks are handed to ShowGalleryAndPickPhotos. SelectFromPopUpVideo
 * records the chosen question in PreguntaFotos before starting this flow, and FormView_Opened
 * sends a copy of Photos to the photos page.
 */
using Microsoft.AppCenter.Crashes;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using ReactiveUI;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.XForms.Buttons;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static ValnoTro.CustomAppModels.CustomModels;
using ValnoTro.Data.Entities;
using ValnoTro.Extensions;
using ValnoTro.Infrastructure.ViewModels;
using Xamarin.Essentials;

namespace ValnoTro.ViewModels
{
    public partial class FormularioPageViewModel : ViewModelBase, Prism.AppModel.IPageLifecycleAware
    {
        
        #region MetodosTomarFotografia

        /// <summary>
        /// Any exception in the flow is caught at the end, passed to FenratoException with a method
        /// and class label, and shown to the user as an alert, so callers never see it thrown.
        /// </summary>
        public async Task ShowPhotosAsync(PreguntaFormulario Pregunta)
        {
            try
            {
                await CrossMedia.Current.Initialize();

                // The API level is kept as an int so it can be compared with the storage
                // thresholds below; this call ties the method to Android.
                var sdkint = (int)Android.OS.Build.VERSION.SdkInt;

                var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
                var statusRW = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
                var statusW = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
                var statusImagen = await Permissions.CheckStatusAsync<Permissions.Photos>();

                var statusMedia = await Permissions.CheckStatusAsync<Permissions.Media>();

                List<PermissionStatus> listpermisos = new List<PermissionStatus>();


                listpermisos.Add(status);
                // API level 29 or lower needs StorageWrite, 30 to 32 needs StorageRead, and 33 or
                // higher needs Photos and Media. For example, a device on level 31 checks Camera
                // and StorageRead only.
                if (sdkint <= 29)
                {
                    listpermisos.Add(statusW);
                }
                else if (sdkint <= 32)
                {
                    listpermisos.Add(statusRW);
                }
                else
                {
                    listpermisos.Add(statusImagen);
                    listpermisos.Add(statusMedia);
                }



                // Requests run only if some checked permission is not Granted, and then every
                // permission for this API level is requested again, including ones already
                // granted.
                if (!listpermisos.TrueForAll(x => x == PermissionStatus.Granted))
                {
                    #region MessageWhenPermissionNegated


                    // The list is rebuilt from the request results, so the check below sees the
                    // new answers and not the earlier statuses.
                    listpermisos = new List<PermissionStatus>();
                    status = await Permissions.RequestAsync<Permissions.Camera>();
                    listpermisos.Add(status);

                    if (sdkint <= 29)
                    {
                        statusW = await Permissions.RequestAsync<Permissions.StorageWrite>();
                        listpermisos.Add(statusW);


                    }
                    else if (sdkint <= 32)
                    {

                        statusRW = await Permissions.RequestAsync<Permissions.StorageRead>();
                        listpermisos.Add(statusRW);

                    }
                    else
                    {


                        statusImagen = await Permissions.RequestAsync<Permissions.Photos>();
                        statusMedia = await Permissions.RequestAsync<Permissions.Media>();
                        listpermisos.Add(statusImagen);
                        listpermisos.Add(statusMedia);





                    }




                    #endregion
                }

                // If any permission is still missing after the request, an error alert is shown
                // instead of the action sheet.
                if (listpermisos.TrueForAll(x => x == PermissionStatus.Granted))
                {
                    #region UserOptions

                    MediaFile file = null;
                    // The sheet returns the text of the tapped button. "Cancelar", or an empty or
                    // null answer, matches neither branch, so nothing happens.
                    var ans = await PageDialogService.DisplayActionSheetAsync("Seleccione un método", "Cancelar", null, "Cámara", "Galeria");

                    if (!string.IsNullOrEmpty(ans))
                    {
                        if (ans.Equals("Cámara"))
                        {


                            #region MethodWhenCameraIsChosen


                            // With PhotoSize.MaxWidthHeight, the photo is scaled so its longest
                            // side is at most 600 pixels. CustomPhotoSize only applies to
                            // PhotoSize.Custom, so it has no effect here. The photo is also saved
                            // to the device album under the named directory.
                            file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                            {
                                MaxWidthHeight = 600,
                                PhotoSize = PhotoSize.MaxWidthHeight,
                                CustomPhotoSize = 50,
                                SaveToAlbum = true,
                                Directory = "EVDARIAInspecciones",
                                CompressionQuality = 92,
                            });
                            #endregion

                            #region ForAfterCameraCall


                            // A null file means the camera was closed without a photo, and the
                            // method simply returns.
                            if (file != null)
                            {
                                var url = file.Path;



                                var photo = new Foto();

                                string textoFotoBorrar = "Agregar fotos desde la Galeria";
                                string textoFotoBorrarCorto = "Agregar fotos";

                                photo.NombreGrupo = Pregunta.TipoPregunta;
                                
                                // The longer prefix is tested first because it begins with the
                                // shorter one. The test ignores case, but Replace is
                                // case-sensitive and removes every occurrence. "Agregar fotos
                                // desde la Galeria Frente" becomes " Frente", keeping the leading
                                // space.
                                if(Pregunta.Pregunta.ToUpper().StartsWith(textoFotoBorrar.ToUpper()))
                                {
                                    photo.PreguntaDescripcion = Pregunta.Pregunta.Replace(textoFotoBorrar, "");
                                }
                                else if (Pregunta.Pregunta.ToUpper().StartsWith(textoFotoBorrarCorto.ToUpper()))
                                {
                                    photo.PreguntaDescripcion = Pregunta.Pregunta.Replace(textoFotoBorrarCorto, "");
                                }
                                else
                                {
                                    photo.PreguntaDescripcion = Pregunta.Pregunta;
                                }
                                
                                // The full local file path is stored as the image name.
                                photo.NombreImagen = url;
                                photo.ReferencialRemoto = ReferencialRemoto;
                                photo.OrdenGrupo = Pregunta.OrdenGrupo;
                                photo.OrdenPregunta = Pregunta.Orden;
                                
                                Photos.Add(photo);

                                // Questions are matched by text, so every question in any group
                                // with the same wording has its colors set to White and LightGray.
                                // ToList iterates over a snapshot of each collection.
                                foreach (var item in GroupedForm.ToList())
                                {
                                    
                                    foreach(var preg in item.ToList())
                                    {
                                        if (preg.Pregunta.Equals(Pregunta.Pregunta))
                                        {
                                            preg.BackgroundColorState = "White";
                                            preg.BorderColorState = "LightGray";
                                        }
                                    }

                                    
                                }

                            }
                            else if (file == null)
                            {
                                return;
                            }
                            #endregion
                        }
                        else if (ans.Equals("Galeria"))
                        {
                            await ShowGalleryAndPickPhotos(Pregunta);
                        }
                    }

                    #endregion
                }
                else
                {
                    await PageDialogService.DisplayAlertAsync("Error", "No se han dado permisos. No se pueden tomar fotos.", "OK");
                }
            }
            catch (Exception ex)
            {

                var metodo = System.Reflection.MethodBase.GetCurrentMethod().Name;
                var clase = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name;
                new FenratoException(ex, metodo + " - " + clase);
                await PageDialogService.DisplayAlertAsync("Error accediendo a recursos de galeria", ex.Message, "OK");
            }
        }

        #endregion

        /// <summary>
        /// The page receives a new list made from Photos, so photos added after navigating do not
        /// show up there. This is an async void handler, so the caller cannot await the navigation.
        /// </summary>
        public async void FormView_Opened(object sender, EventArgs e)
        {
            var parameters = new NavigationParameters();
            parameters.Add("Fotos", Photos.ToList());
            await NavigationService.NavigateAsync("FotosInspeccionPage", parameters);
        }

        #region PopUpVideoMethod

        /// <summary>
        /// This is a plain field, so assigning it raises no change notification.
        /// </summary>
        public bool PopUpIsVisible;

        /// <summary>
        /// The photo question being answered; the gallery's result adds its photos to it.
        /// </summary>
        PreguntaFormulario PreguntaFotos;

        public async void SelectFromPopUpVideo(PreguntaFormulario PregSelected)
        {
            // The question is stored before the flow starts, so the gallery path can use it once
            // photos are picked.
            PreguntaFotos = PregSelected;
            PopUpIsVisible = false;


            await ShowPhotosAsync(PregSelected);
        }
        #endregion

        

        /// <summary>
        /// This is async void, so callers cannot await it. NombreInspector stays unchanged until
        /// the user service returns.
        /// </summary>
        public async void CargarNombreInspector()
        {
            NombreInspector = await UserService.GetNombres();
        }

        #region IGestureViewModels
        /// <summary>
        /// This lets a non-async caller start the background send without waiting for it to finish.
        /// </summary>
        public async void IniciarEnvioEnSegundoPlano()
        {
            await EnviarInspeccionEnSegundoPlano();
        }
        #endregion
    }
}
