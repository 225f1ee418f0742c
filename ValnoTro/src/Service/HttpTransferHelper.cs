/*
 * Runs background synchronization of inspections and single photos with the server.
 * SincronizarInspecciones turns an Inspeccion into the FormularioFoto request body through
 * GetDataToSendAPI and GetPreguntasForm, posts it through ApiService and, on success, uploads its
 * photos. SincronizarFotoIndividual uploads one photo and marks the stored record as synced or
 * not. Both methods run their work inside Task.Run, report the outcome through MessagingCenter
 * messages sent from this helper, and stop the IUploadDataService in their finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValnoTro.Data.Entities;
using ValnoTro.Data.Services;
using static ValnoTro.Models.Models;
using ValnoTro.Service;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ValnoTro.Service
{
    public class HttpTransferHelper
    {
        public readonly DBDataAccess<Inspeccion> DBAccessInspecciones;
        public readonly DBDataAccess<Foto> DBAccessFotos;
        public HttpTransferHelper()
        {
            DBAccessInspecciones = new DBDataAccess<Inspeccion>();
            DBAccessFotos = new DBDataAccess<Foto>();
        }

        public async Task SincronizarInspecciones(Inspeccion Inspeccion)
        {
            ApiService ApiSincronizar = new ApiService();
            await Task.Run(async () =>
            {
                try
                {

                    var SincronizacionExitosa = await ApiSincronizar.PostFormularioInspeccion(GetDataToSendAPI(Inspeccion), Inspeccion.ReferencialRemoto);
                    // Photos are uploaded only after the form post reports Exitoso, and
                    // SuccessUploadInspeccion is published before they start. The per-photo
                    // results returned by EnviarFotosInspeccionAsyncV2 are not examined here.
                    if (SincronizacionExitosa.Exitoso)
                    {

                        MessagingCenter.Send(this, "SuccessUploadInspeccion", Inspeccion);
                        if (Inspeccion.FotosInspeccion.Count != 0)
                        {
                            await ApiSincronizar.EnviarFotosInspeccionAsyncV2(Inspeccion);
                        }
                    }
                    else
                        MessagingCenter.Send(this, "ErrorUploadInspeccion", "Error");
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debugger.Break();
                    MessagingCenter.Send(this, "ErrorUploadInspeccion", "Error");
                }
                finally
                {
                    // Runs after success, a failed post or an exception alike, so the upload
                    // service is stopped once per call.
                    DependencyService.Get<IUploadDataService>().Stop();
                }

            });

        }

        #region Imagenes

        /// <summary>
        /// Método para uso de imagenes de forma individual
        /// </summary>
        /// <param name="FotoAEnviar"></param>
        /// <returns></returns>
        public async Task SincronizarFotoIndividual(Foto FotoAEnviar)
        {
            ApiService ApiSincronizar = new ApiService();
            await Task.Run(async () =>
            {
                // The stored record is fetched before the upload. This object, not FotoAEnviar,
                // receives the sync flag and color and is sent with FinishIndividualFoto.
                var FotoSearched = DBAccessFotos.GetFoto(FotoAEnviar);
                bool SuccessUploadResponse = false;

                try
                {
                    SuccessUploadResponse = await ApiSincronizar.EnviarFotosIndividualInspeccionAsync(FotoAEnviar);

                }
                catch (Exception e)
                {
                    SuccessUploadResponse = false;
                }
                finally
                {
                    DependencyService.Get<IUploadDataService>().Stop();
                    // The flag and color string are set on the fetched object and published. This
                    // method does not save them through DBAccessFotos.
                    if (SuccessUploadResponse)
                    {
                        FotoSearched.FotoSincronizada = true;
                        FotoSearched.ColorState = "#bcf5bc";
                    }
                    else
                    {
                        FotoSearched.FotoSincronizada = false;
                        FotoSearched.ColorState = "#ffff61";
                    }

                    MessagingCenter.Send(this, "FinishIndividualFoto", FotoSearched);

                }
            });
        }
        #endregion

        /// <summary>
        /// Prepara el objeto completo a enviar al servidor
        /// </summary>
        /// <param name="MiInspeccion"></param>
        /// <returns></returns>
        public FormularioFoto GetDataToSendAPI(Inspeccion MiInspeccion)
        {
            // Fecha is the device's local time at the moment the body is built, and latitude and
            // longitude are always sent as 0. Fotos is a new list built from FotosInspeccion.
            return new FormularioFoto()
            {
                Descripcion = MiInspeccion.DescripcionInspeccion,
                EtapaID = MiInspeccion.IdEtapa,
                Fecha = DateTime.Now,
                FormularioID = MiInspeccion.IdFormulario,
                Fotos = MiInspeccion.FotosInspeccion.ToList(),
                Latitud = 0,
                Longitud = 0,
                OrdenID = MiInspeccion.IdOrdenInspeccion,
                preguntas = GetPreguntasForm(MiInspeccion)
            };
        }
        /// <summary>
        /// Prepara módelo de preguntas para enviar al API
        /// </summary>
        /// <param name="MiInspeccion"></param>
        /// <returns></returns>
        public List<Pregunta> GetPreguntasForm(Inspeccion MiInspeccion)
        {
            List<Pregunta> PreguntasEnviar = new List<Pregunta>();
            MiInspeccion.PreguntaRespuestas.ForEach(p =>
            {
                // Each answer is wrapped in a one-element array. Answers to questions 3 and 5 give
                // two Pregunta entries, each with a single respuesta, in PreguntaRespuestas order.
                var PreguntaEnviar = new Pregunta
                {
                    preguntaID = p.IdPregunta,
                    respuestas = new string[] { p.Respuesta }
                };
                PreguntasEnviar.Add(PreguntaEnviar);
            });
            return PreguntasEnviar;
        }
    }
}
