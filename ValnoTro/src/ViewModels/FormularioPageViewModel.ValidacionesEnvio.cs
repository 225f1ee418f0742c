/*
 * Checks the form's question rows before it is sent, in a final mode and a preliminary mode, and
 * returns a dictionary holding one verdict with its message. The final check makes several passes
 * over RawPreguntas (required answers, photos, the filter count, weekly groups), painting each row
 * red, neutral or green. It keeps the outcome in PuedeGuardar and Mensaje, then runs numeric
 * checks chosen by FormSelected.TipoFormularioID. Both methods share the view model's
 * RawPreguntas, Photos, GroupedForm, FormSelected and ProductoSelected, and they change the rows'
 * Requerido, PreguntaBloqueada and color properties, so the page shows the result. The preliminary
 * check looks only at required rows of DATOS GENERALES.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValnoTro.Infrastructure.ViewModels;
using ValnoTro.Models;
using static ValnoTro.CustomAppModels.CustomModels;
using Prism.Navigation;
using ValnoTro.Data.Entities;
using System.Threading.Tasks;
using ValnoTro.CustomAppModels;
using Xamarin.Forms;
using Xamarin.Essentials;
using ValnoTro.Utils;
using Prism.Services;
using Microsoft.AppCenter.Crashes;
using Plugin.LocalNotification;
using Prism.AppModel;

namespace ValnoTro.ViewModels
{
	public partial class FormularioPageViewModel : ViewModelBase, IPageLifecycleAware
	{
		/// <summary>
		/// Returns a dictionary with a false key and a message when a check fails; otherwise it
		/// returns either a true key with an empty message or an empty dictionary, depending on the
		/// branch taken. It has no await, so it runs to the end on the caller's thread and returns
		/// a task that is already complete. Any exception becomes a false result in the catch block
		/// at the end.
		/// </summary>
		public async Task<Dictionary<bool, string>> ValidarFormularioPrevioEnvioVersionFinalAsync()
		{
            // A bool key can appear only once, so every write below calls Clear before Add to
            // avoid an ArgumentException for a duplicate key.
            Dictionary<bool, string> Response = new Dictionary<bool, string>();
			try {
				bool PuedeGuardar = true;
				string Mensaje = "";
				int i = 0;
				// Holds every row whose group name contains "SEMANA", so its count is the number
				// of week rows, not the number of week groups. The weekly loop below runs once per
				// row.
				var PreguntasSemanasV = RawPreguntas.Where(x => x.NombreGrupo.ToUpper().Contains("SEMANA")).ToList();
				List<PreguntaFormulario> prguntasSemanas = new List<PreguntaFormulario>();
				// Set when a partly filled week is found; it stops the weekly loop at that week.
				bool semanaIncompleta = false;
				int requeridasVacias = 0;
				// Starts true and turns false once an "O/C" row answered "NO" has been passed. It
				// affects only DESTINO rows that come after that row in RawPreguntas.
				bool SinO = true;
				// First pass: marks required empty rows and photo rows. A blank required non-photo
				// answer ends the method right after this loop.
				foreach (var item in RawPreguntas)
				{
                    // This runs on every iteration, so the transportista group's Requerido and
                    // PreguntaBloqueada flags are set before the first item is checked. With "SI"
                    // the group becomes required and editable; any other answer makes it optional
                    // and locked.
                    var TransportistaGroup = GetGroupPreguntasByName("DATOS TRANSPORTISTAS");
                    var AplicaDatosTransportista = GetPreguntasByNameV2("APLICA DATOS TRANSPORTISTA",TransportistaGroup);
                    if(TransportistaGroup != null && AplicaDatosTransportista != null)
                        {
                            TransportistaGroup.ForEach(a => {
                                if(AplicaDatosTransportista.Respuesta.Equals("SI"))
                                {
                                    a.Requerido = true;
                                    a.PreguntaBloqueada = false;
                                }
                                else
                                {
                                    a.Requerido = false;
                                    a.PreguntaBloqueada = true;
                                }
                            }); 
                        }
					// Matching ignores case, so "no" and "No" also count. A null Respuesta here
					// throws, and the catch block reports it.
					if (item.Pregunta.ToUpper().Equals("O/C") && item.Respuesta.ToUpper().Equals("NO")) {
						SinO = false;
					}
					// DESTINO stays required unless an O/C "NO" came earlier. In that case it is
					// reset to neutral, and continue skips every other check for that row.
					if (item.Pregunta.ToUpper().Equals("DESTINO")) {
						if (SinO) {
							item.Requerido = true;
						} else {
							item.BackgroundColorState = "White";
							item.BorderColorState = "LightGray";
							item.Requerido = false;
							continue;
						}
					}
					// Photo questions are left out here because their answer lives in Photos, not
					// in Respuesta.
					if (item.Requerido && string.IsNullOrEmpty(item.Respuesta) && !item.Pregunta.ToUpper().Contains("AGREGAR FOTOS") && !item.Pregunta.ToUpper().Contains("AGREGAR FOTOGRAFIAS"))
					{
						// requeridasVacias counts only required answers that are empty. Photo rows are counted
						// separately below and do not add to requeridasVacias.
						requeridasVacias++;
						item.BackgroundColorState = "#ffe2e1";
						item.BorderColorState = "Red";
						PuedeGuardar = false;
						Mensaje = "Complete todos los campos obligatorios, para proceder al guardado .";
					}
					// Clears an earlier red state from rows that are no longer required, such as
					// transportista rows locked above.
					if (!item.Requerido) {
						item.BackgroundColorState = "White";
						item.BorderColorState = "LightGray";
						item.Requerido = false;
					}
					// A photo row counts as answered when any photo's PreguntaDescripcion occurs
					// in the question text, ignoring case. For example, the question "AGREGAR
					// FOTOS CARGA" matches a photo described as "carga".
					if (item.Pregunta.ToUpper().Contains("AGREGAR FOTOS") || item.Pregunta.ToUpper().Contains("AGREGAR FOTOGRAFIAS")) {
						if (item.Requerido)
						{
							
							var auxPhotos = Photos.Where(p => item.Pregunta.ToUpper().Contains(p.PreguntaDescripcion.ToUpper())).ToList();
							if (auxPhotos.Count == 0)
							{
								item.BackgroundColorState = "#ffe2e1";
								item.BorderColorState = "Red";
								PuedeGuardar = false;
								Mensaje = "Complete todos los campos obligatorios, para proceder al guardado .";
							} else {
								item.BackgroundColorState = "White";
								item.BorderColorState = "LightGray";
							}
						}
					} else if (!item.Requerido && string.IsNullOrEmpty(item.Respuesta) && !item.PreguntaBloqueada) {
						item.BackgroundColorState = "White";
						item.BorderColorState = "LightGray";
					}
				}
				
				// Only blank required non-photo answers return early. Photo failures go on to the
				// later passes, which may replace Mensaje.
				if (requeridasVacias > 0)
				{
					Response.Clear();
					Response.Add(false, Mensaje);
					return Response;
				}
				// Second pass, reached only when the first pass counted no blank required answers.
				foreach (var item in RawPreguntas)
				{
					// The comparison is exact and case-sensitive. The flag stays on the row for
					// later calls as well.
					if(item.Pregunta.Equals("Hora Ins. Término"))
					{
						item.Requerido = true;
					}

					// Rows made required only in this pass, such as "Hora Ins. Término", were not
					// counted earlier. If one of them belongs to DATOS GENERALES and is blank, it
					// is marked here and blocks saving, but Mensaje keeps whatever value it
					// already had.
					if (item.NombreGrupo.Equals("DATOS GENERALES") && item.Requerido && !item.Pregunta.ToUpper().Contains("AGREGAR FOTOS") && !item.Pregunta.ToUpper().Contains("AGREGAR FOTOGRAFIAS"))
					{
						if (string.IsNullOrEmpty(item.Respuesta))
						{
							item.BackgroundColorState = "#ffe2e1";
							item.BorderColorState = "Red";
							PuedeGuardar = false;
						}						
					}
					if (item.Pregunta.ToUpper().Contains("AGREGAR FOTOS") || item.Pregunta.ToUpper().Contains("AGREGAR FOTOGRAFIAS"))
					{
						if (item.Requerido)
						{
							// Repeats the photo match from the first pass, this time with a
							// message that names the section.
							PuedeGuardar = Photos.Where(p => item.Pregunta.ToUpper().Contains(p.PreguntaDescripcion.ToUpper())).ToList().Count != 0;
							if (!PuedeGuardar)
							{
								
								item.BackgroundColorState = "#ffe2e1";
								item.BorderColorState = "Red";
								Mensaje = "Debe agregar almenos una foto en la sección "+item.NombreGrupo;
							} else {
								item.BackgroundColorState = "White";
								item.BorderColorState = "LightGray";
							}
						}
					}
				}
				// The question name is compared trimmed and without regard to case.
				string key = "Cantidad de Filtros";
				foreach (var item in GroupedForm.ToList())
				{
					if (item.Key.Name.ToUpper().Equals("TERMÓGRAFOS Y FILTROS"))
					{
						foreach (var k in item.ToList())
						{
							if (k.Pregunta.Trim().ToLower().Equals(key.Trim().ToLower()) && k.Requerido)
							{
								// Any answer that starts with "0" counts as zero, so "0" and "05"
								// are both marked. This pass only paints the row and sets Mensaje;
								// it does not touch PuedeGuardar, so blocking comes from
								// ValidarCantidadDeFiltro in the per-form checks.
								if((k.Respuesta.StartsWith("0")) || (string.IsNullOrEmpty(k.Respuesta)))
								{
									k.BackgroundColorState = "#ffe2e1";
									k.BorderColorState = "Red";
									Mensaje = "La cantidad de filtros debe ser diferente de 0 ";
								}
							}
						}
					}
				}
				// i builds the names "SEMANA 0", "SEMANA 1" and so on, up to one less than the
				// week-row count. For example, with 3 week groups of 4 rows each, the loop runs 12
				// times. Names that match no group are skipped.
				foreach (var item in PreguntasSemanasV)
				{
					prguntasSemanas = RawPreguntas.Where(x => x.NombreGrupo.ToUpper().Equals(string.Format("SEMANA {0}", i))).ToList();
					if (prguntasSemanas.Count > 0 )
					{
						// The inner foreach always runs its body once and then breaks, or repeats
						// the same whole-group work for every member. preguntaSemana only supplies the group
						// name used in the message.
						foreach (var preguntaSemana in prguntasSemanas)
						{
							prguntasSemanas.ForEach(x =>
							{
								// Answered, non-zero, unlocked rows are shown as accepted whatever
								// the week's overall result turns out to be.
								if (!string.IsNullOrEmpty(x.Respuesta) && !x.Respuesta.StartsWith("0") && !x.PreguntaBloqueada)
								{
									x.BackgroundColorState = "#f6fef6";
									x.BorderColorState = "Green";
								}
							});
							// A week where every answer is empty or starts with "0" counts as
							// unused and does not fail. Its unlocked rows are shown green.
							if (prguntasSemanas.TrueForAll(x => x.Respuesta.StartsWith("0") || string.IsNullOrEmpty(x.Respuesta)))
							{
								prguntasSemanas.ForEach(x => {
									if (!x.PreguntaBloqueada) {
										x.BackgroundColorState = "#f6fef6";
										x.BorderColorState = "Green";
									}
								});
								
							} 
							else {
								// In a week that is only partly filled, each empty row fails, and
								// so does each unlocked row whose answer starts with "0".
								foreach (var x in prguntasSemanas)
								{
									// A non-empty "RECHAZADOS" answer is shown green, even when it
									// starts with "0"; it clears no failure of another row.
									if (x.Pregunta.ToUpper().Contains("RECHAZADOS") && !string.IsNullOrEmpty(x.Respuesta)){
										x.BackgroundColorState = "#f6fef6";
										x.BorderColorState = "Green";
									} else if(string.IsNullOrEmpty(x.Respuesta) || (x.Respuesta.StartsWith("0") && !x.PreguntaBloqueada)) {
										x.BackgroundColorState = "#ffe2e1";
										x.BorderColorState = "Red";
										semanaIncompleta = true;
										PuedeGuardar = false;
									}
								}
								// Set whenever a week reaches this branch, even if no row in it
								// failed. It only surfaces if PuedeGuardar is false.
								Mensaje = "Debe llenar los campos de la "+preguntaSemana.NombreGrupo;
								break;
							}
						}
					}
					//Si encuentra alguna pregunta sin respuesta, sale del ciclo y deja la pregunta resaltada en rojo.
					if (semanaIncompleta) {
						break;
					}
					i++;
				}
				// The form counts as acopio when a row in a group containing "acopio" asks about
				// "clase de contenedor" and has an answer containing "acopio". The ?. and == true
				// keep a null answer from throwing. For acopio forms, the per-form numeric checks
				// below are skipped.
				var esAcopio = RawPreguntas.Any(x => x.NombreGrupo.ToLower().Contains("acopio") 
				&& x.Pregunta.ToLower().Contains("clase de contenedor") && x.Respuesta?.ToLower().Contains("acopio") == true
				);
				if(!esAcopio)
				{
					if(!PuedeGuardar)
					{
						Response.Clear();
						Response.Add(false, Mensaje);
					}
					else
					{
						// Each form type reads its values first and checks them afterwards. An
						// empty or non-numeric answer therefore throws on Parse before any check
						// runs, and the catch block turns it into an error message. double.Parse
						// uses the current culture's decimal separator.
						if(FormSelected.TipoFormularioID == Utility.ID_FORMULARIO_CONTENEDORES_BANANO)
						{
							PreguntaFormulario Total_Defectos_BananoPQ = GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_BANANO_TOTAL_DEFECTOS);
							int Caja_Procesadas__Despachadas_Banano = int.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_BANANO_CAJAS_PROCESADAS_DESPACHADAS).Respuesta);
							double Peso_Neto = double.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_BANANO_PESO_NETO_FRUTA).Respuesta);
							double Peso_Bruto = double.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_BANANO_PESO_BRUTO).Respuesta);
							double Peso_Bruto_Promedio = double.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_BANANO_PESO_BRUTO_PROM).Respuesta);
							double PH_Promedio = double.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_BANANO_PH_PROM).Respuesta);
							double Calibracion_Promedio = double.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_BANANO_CALIBRACION_PROM).Respuesta); //Hasta Calibración Promedio
							int Cajas_auditadas_Banano = int.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_BANANO_CAJAS_AUDITADAS).Respuesta);
							int Unids_Inspac_Cajas_Auditadas_Banano = int.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_BANANO_UNIDADES_INSPECCIONADAS).Respuesta); //Unids. Inspecc. de Cajas Auditadas
							double Calidad_Banano = double.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_BANANO_CALIDAD).Respuesta);
							double Calidad_Banano_Manual = double.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_BANANO_CALIDAD_MANUAL).Respuesta);
							
							// The checks form an else-if chain, so only the first failure is
							// reported. The order of the branches is the order the user sees the
							// problems.
							if(!ValidarCantidadDeFiltro())
							{
								Response.Clear();
								Response.Add(false, "Cant. de Fitros, debe ser distinto de 0.");
							}
							else if(Caja_Procesadas__Despachadas_Banano <= 0)
							{
								Response.Clear();
								Response.Add(false, "Cajas procesadas despachadas, debe ser distinto de 0.");
							}
							else if(Peso_Neto <= 0)
							{
								Response.Clear();
								Response.Add(false, "Peso Neto, debe ser distinto de 0.");
							}
							else if(Peso_Bruto <= 0)
							{
								Response.Clear();
								Response.Add(false, "Peso Bruto, debe ser distinto de 0.");
							}
							else if(Peso_Bruto_Promedio <= 0)
							{
								Response.Clear();
								Response.Add(false, "Peso Bruto Promedio, debe ser distinto de 0.");
							}
							else if(PH_Promedio <= 0)
							{
								Response.Clear();
								Response.Add(false, "PH  Promedio, debe ser distinto de 0.");
							}
							else if(Cajas_auditadas_Banano == 0)
							{
								Response.Clear();
								Response.Add(false, "Cajas Auditadas, debe ser distinto de 0.");
							}
							else if(Unids_Inspac_Cajas_Auditadas_Banano == 0)
							{
								Response.Clear();
								Response.Add(false, "Unids. Inspecc. de Cajas Auditadas, debe ser distinto de 0.");
							}
							else if(Calibracion_Promedio <= 0)
							{
								Response.Clear();
								Response.Add(false, "Calibracion Promedio, debe ser distinto de 0.");
							}
							else if(int.Parse(Total_Defectos_BananoPQ.Respuesta) == 0)
							{
								Response.Clear();
								Response.Add(false, "Total defectos, debe ser distinto de 0.");
							}
							else if(Utility.ValidarValoresDiferentesDeCero(Utility.LIST_PESOS_CONTENEDOR_BANANO, RawPreguntas))
							{
								Response.Clear();
								Response.Add(false, "Los valores de pesos, deben ser todos distintos de 0.");
							}
							else if(Utility.ValidarValoresDiferentesDeCero(Utility.LIST_PH_CONTENEDOR_BANANO, RawPreguntas))
							{
								Response.Clear();
								Response.Add(false, "Los valores de PH, deben ser todos distintos de 0.");
							}
							else if(Utility.ValidarValoresDiferentesDeCero(Utility.LIST_CALIBRACIONES_BANANO, RawPreguntas))
							{
								Response.Clear();
								Response.Add(false, "Los valores de Calibraciones, deben ser todos distintos de 0.");
							}
							else if(!ValidateDatosDeCalidad())
							{
								Response.Clear();
								Response.Add(false, "Los valores de la(s) preguntas de la seccion DATOS DE CALIDAD, deben ser todos > de 0.");
							}
							else if(!ValidateDistribucionCajaDeManos())
							{
								Response.Clear();
								Response.Add(false, "Los valores de la(s) preguntas de la seccion DISTRIBUCIÓN CAJAS EN MANOS, deben ser todos > de 0.");
							}
							else if(Calidad_Banano != Calidad_Banano_Manual)
							{
								Response.Clear();
								Response.Add(false, "Los valores de calidad % y calidad % (Manual) , deben ser iguales");
							}
						}
						else if(FormSelected.TipoFormularioID == Utility.ID_FORMULARIO_CONTENEDORES_PLATANO)
						{
							PreguntaFormulario Total_Defectos_PlatanoPQ = GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_TOTAL_DEFECTOS);
							int Caja_Procesadas__Despachadas_Platano = int.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_CAJAS_PROCESADAS_DESPACHADAS).Respuesta);
							double Peso_Neto = double.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_PESO_NETO_FRUTA).Respuesta);
							double Peso_Bruto = double.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_PESO_BRUTO).Respuesta);
							double Peso_Bruto_Promedio = double.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_PESO_BRUTO_PROM).Respuesta);
							double PH_Promedio = double.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_PH_PROM).Respuesta);
							double Calibracion_Promedio = double.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_CALIBRACION_PROM).Respuesta); //Hasta Calibración Promedio
							int Cajas_auditadas_Platano = int.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_CAJAS_AUDITADAS).Respuesta);
							int Unids_Inspac_Cajas_Auditadas_Platano = int.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_UNIDADES_INSPECCIONADAS).Respuesta); //Unids. Inspecc. de Cajas Auditadas
							double Calidad_Platano = double.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_CALIDAD).Respuesta);
							double Calidad_Platano_Manual = double.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_CONTENEDOR_PLATANO_CALIDAD_MANUAL).Respuesta);
					
							if(!ValidarCantidadDeFiltro())
							{
								// Response is always empty when this line is reached, so Add
								// cannot collide with an existing key.
								Response.Add(false, "Cant. de Fitros, debe ser distinto de 0.");
							}
							else if(Caja_Procesadas__Despachadas_Platano <= 0)
							{
								Response.Clear();
								Response.Add(false, "Cajas procesadas despachadas, debe ser distinto de 0.");
							}
							else if(Peso_Neto <= 0)
							{
								Response.Clear();
								Response.Add(false, "Peso Neto, debe ser distinto de 0.");
							}
							else if(Peso_Bruto <= 0)
							{
								Response.Clear();
								Response.Add(false, "Peso Bruto , debe ser distinto de 0.");
							}
							else if(Peso_Bruto_Promedio <= 0)
							{
								Response.Clear();
								Response.Add(false, "Peso Bruto Promedio, debe ser distinto de 0.");
							}
							else if(PH_Promedio <= 0)
							{
								Response.Clear();
								Response.Add(false, "PH Promedio, debe ser distinto de 0.");
							}
							else if(Cajas_auditadas_Platano == 0)
							{
								Response.Clear();
								Response.Add(false, "Cajas Auditadas, debe ser distinto de 0.");
							}
							else if(Unids_Inspac_Cajas_Auditadas_Platano == 0)
							{
								Response.Clear();
								Response.Add(false, "Unids. Inspecc. de Cajas Auditadas, debe ser distinto de 0.");
							}
							else if(Calibracion_Promedio <= 0)
							{
								Response.Clear();
								Response.Add(false, "Calibracion Promedio, debe ser distinto de 0.");
							}
							else if(int.Parse(Total_Defectos_PlatanoPQ.Respuesta) == 0)
							{
								Response.Clear();
								Response.Add(false, "Total defectos, debe ser distinto de 0.");
							}
							else if(Utility.ValidarValoresDiferentesDeCero(Utility.LIST_PESOS_CONTENEDOR_PLATANO, RawPreguntas))
							{
								Response.Clear();
								Response.Add(false, "Los valores de pesos, deben ser todos distintos de 0.");
							}
							else if(Utility.ValidarValoresDiferentesDeCero(Utility.LIST_PH_CONTENEDOR_PLATANO, RawPreguntas))
							{
								Response.Clear();
								Response.Add(false, "Los valores de PH, deben ser todos distintos de 0.");
							}
							else if(Utility.ValidarValoresDiferentesDeCero(Utility.LIST_CALIBRACIONES_PLATANO, RawPreguntas))
							{
								Response.Clear();
								Response.Add(false, "Los valores de Calibraciones, deben ser todos distintos de 0.");
							}
							else if(!ValidateDatosDeCalidad())
							{
								Response.Clear();
								Response.Add(false, "Los valores de la(s) preguntas de la seccion DATOS DE CALIDAD, deben ser todos > de 0.");
							}
							else if(Calidad_Platano != Calidad_Platano_Manual)
							{
								Response.Clear();
								Response.Add(false, "Los valores de calidad % y calidad % (Manual) , deben ser iguales");
							}
						}
						else if(FormSelected.TipoFormularioID == Utility.ID_FORMULARIO_GANCHOS)
						{
							PreguntaFormulario Total_defectos_Banano_GanchovoPQ = GetPreguntasByID(Utility.ID_PREGUNTA_GANCHOS_TOTAL_DEFECTOS);							
							PreguntaFormulario Caja_Procesadas_Banano_Gancho = GetPreguntasByID(Utility.ID_PREGUNTA_GANCHOS_CAJAS_PROCESADAS);
							
							if(int.Parse(Total_defectos_Banano_GanchovoPQ.Respuesta) == 0)
							{
								Response.Clear();
								Response.Add(false, "Total defectos, debe ser distinto de 0.");
							}
							else if(int.Parse(Caja_Procesadas_Banano_Gancho.Respuesta) == 0)
							{
								Response.Clear();
								Response.Add(false, "Cajas procesadas, debe ser distinto de 0.");
							}							
							else if(Utility.ValidarValoresDiferentesDeCero(Utility.LIST_GANCHOS_PREGUNTAS_DIF_DE_CERO, RawPreguntas))
							{
								Response.Clear();
								Response.Add(false, "Revisar los valores de las preguntas: Cortados TOTAL, Procesados TOTAL y Calibración Prom TOTAL , ya que estos deben ser distintos de 0");
							}
							else
							{
								bool Find = false;
								// TryParse skips empty and non-numeric answers instead of
								// throwing. Only a parsed value below zero fails. If none is
								// found, Response stays empty.
								RawPreguntas.ForEach(x => {
									// Find keeps only the first negative "Procesados" row. An
									// empty answer, as in an unused week, is not negative.
									if(!Find && x.NombreGrupo.Contains("SEMANA") && x.Pregunta.Contains("Procesados") && int.TryParse(x.Respuesta, out var Procesados) && Procesados < 0)
									{
										Find = true;
										Response.Clear();
										Response.Add(false, x.Pregunta+", no puede ser negativa");
									}
								});
							}
						}
						else if(FormSelected.TipoFormularioID == Utility.ID_FORMULARIO_EMBARQUE_BANANO)
						{
							PreguntaFormulario Total_defectos_EmbarquePQ = GetPreguntasByID(Utility.ID_PREGUNTA_EMBARQUE_TOTAL_DEFECTOS);    
							PreguntaFormulario Cajas_auditadas_Embarque = GetPreguntasByID(Utility.ID_PREGUNTA_EMBARQUE_CAJAS_AUDITADAS);
							PreguntaFormulario Unids_Inspecc_Embarque = GetPreguntasByID(Utility.ID_PREGUNTA_EMBARQUE_UNIDADES_INSPECCIONADAS); //Unids. Inspecc. de Cajas Auditadas
							int Caja_Procesadas__Despachadas_Embarque = int.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_EMBARQUE_CAJAS_PROCESADAS_DESPACHADAS).Respuesta);
							double Peso_Neto = double.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_EMBARQUE_PESO_NETO_FRUTA).Respuesta);
							double Peso_Bruto = double.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_EMBARQUE_PESO_BRUTO).Respuesta);
							double Peso_Bruto_Promedio = double.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_EMBARQUE_PESO_BRUTO_PROM).Respuesta);
							double PH_Promedio = double.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_EMBARQUE_PH_PROM).Respuesta);
							double Calibracion_Promedio = double.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_EMBARQUE_CALIBRACION_PROM).Respuesta); //Hasta Calibración Promedio
							PreguntaFormulario Dedos_Totales_Cajas_Auditadas = GetPreguntasByID(Utility.ID_PREGUNTA_EMBARQUE_DEDOS_TOTALES_CAJAS_AUDITADAS);
							double Calidad_Embarque = double.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_EMBARQUE_CALIDAD).Respuesta);
							double Calidad_Embarque_Manual = double.Parse(GetPreguntasByID(Utility.ID_PREGUNTA_EMBARQUE_CALIDAD_MANUAL).Respuesta);
					
							if(Caja_Procesadas__Despachadas_Embarque <= 0)
							{
								Response.Clear();
								Response.Add(false, "Cajas procesadas despachadas, debe ser distinto de 0.");
							}
							else if(Peso_Neto <= 0)
							{
								Response.Clear();
								Response.Add(false, "Peso Neto, debe ser distinto de 0.");
							}
							else if(Peso_Bruto <= 0)
							{
								Response.Clear();
								Response.Add(false, "Peso Bruto, debe ser distinto de 0.");
							}
							else if(Peso_Bruto_Promedio <= 0)
							{
								Response.Clear();
								Response.Add(false, "Peso Bruto Promedio, debe ser distinto de 0.");
							}
							else if(PH_Promedio <= 0)
							{
								Response.Clear();
								Response.Add(false, "PH Promedio, debe ser distinto de 0.");
							}
							else if(int.Parse(Cajas_auditadas_Embarque.Respuesta) == 0)
							{
								Response.Clear();
								Response.Add(false, "Cajas auditadas, debe ser distinto de 0.");
							}
							else if(ProductoSelected.Contains("BANANO") && int.Parse(Unids_Inspecc_Embarque.Respuesta) == 0)
							{
								Response.Clear();
								Response.Add(false, "Unids. Inspecc., debe ser distinto de 0.");
							}
							else if(ProductoSelected.Contains("PLATANO") && int.Parse(Dedos_Totales_Cajas_Auditadas.Respuesta) == 0)
							{
								Response.Clear();
								Response.Add(false, "Dedos Totales de Cajas Auditadas, debe ser distinto de 0.");
							}
							else if(Calibracion_Promedio <= 0)
							{
								Response.Clear();
								Response.Add(false, "Calibracion Promedio, debe ser distinto de 0.");
							}
							else if(int.Parse(Total_defectos_EmbarquePQ.Respuesta) == 0)
							{
								Response.Clear();
								Response.Add(false, "Total defectos, debe ser distinto de 0.");
							}
							else if(Utility.ValidarValoresDiferentesDeCero(Utility.LIST_PH_EMBARQUE, RawPreguntas))
							{
								Response.Clear();
								Response.Add(false, "Los valores de PH, deben ser distintos de 0.");
							}
							else if(Utility.ValidarValoresDiferentesDeCero(Utility.LIST_PESOS_EMBARQUE, RawPreguntas))
							{
								Response.Clear();
								Response.Add(false, "Los valores de Peso Neto y Pesos Brutos (1-5), deben ser distintos de 0.");
							}
							else if(Utility.ValidarValoresDiferentesDeCero(Utility.LIST_CALIBRACIONES_EMBARQUE, RawPreguntas))
							{
								Response.Clear();
								Response.Add(false, "Los valores de Calibracion (1-5), deben ser distintos de 0.");
							}
							else if(!ValidateDatosDeCalidad())
							{
								Response.Clear();
								Response.Add(false, "Los valores de la(s) preguntas de la seccion DATOS DE CALIDAD, deben ser todos > de 0.");
							}
							else if(!ValidateDistribucionCajaDeManos())
							{
								Response.Clear();
								Response.Add(false, "Los valores de la(s) preguntas de la seccion DISTRIBUCIÓN CAJAS EN MANOS, deben ser todos > de 0.");
							}
							else if(Calidad_Embarque != Calidad_Embarque_Manual)
							{
								Response.Clear();
								Response.Add(false, "Los valores de calidad % y calidad % (Manual) , deben ser iguales");
							}
						}
						else
						{
							Response.Clear();
							Response.Add(true, "");
						}
					}			
				}
				else  if (!PuedeGuardar)
				{
					Response.Clear();
					Response.Add(false, Mensaje);
				}
				else
				{
					Response.Clear();
					Response.Add(true, "");
				}
				}
				catch (Exception ex) {
					Response.Clear();
					Response.Add(false, "Ocurrío un error "+ex.Message);
				}
            return Response;
            }

		/// <summary>
		/// Checks only required non-photo rows of DATOS GENERALES and marks blank ones red. It
		/// returns an empty dictionary when all of them are filled, or one false entry otherwise.
		/// </summary>
		public Dictionary<bool, string> ValidarFormularioPrevioEnvioVersionPreliminar()
		{
			Dictionary<bool, string> Response = new Dictionary<bool, string>();
			bool PuedeGuardar = true;
			RawPreguntas.ForEach(x =>
			{
				if (x.NombreGrupo.Equals("DATOS GENERALES") && x.Requerido && !x.Pregunta.ToUpper().Contains("AGREGAR FOTOS") && !x.Pregunta.ToUpper().Contains("AGREGAR FOTOGRAFIAS"))
				{
					if(x.NombreGrupo.Equals("DATOS TRANSPORTISTAS"))
					{
						var AplicaDatosTransportista = GetPreguntasByName("APLICA DATOS TRANSPORTISTAS");
						if(AplicaDatosTransportista != null && AplicaDatosTransportista.Respuesta.ToUpper().Contains("SI"))
						{
							if(string.IsNullOrEmpty(x.Respuesta))
							{
								x.BackgroundColorState = "#ffe2e1";
								x.BorderColorState = "Red";
								PuedeGuardar = false;
							}
						}
					}else if(string.IsNullOrEmpty(x.Respuesta))
					{
						x.BackgroundColorState = "#ffe2e1";
						x.BorderColorState = "Red";
						PuedeGuardar = false;
					}
				}
			});
			// The message is fixed and does not name the blank rows; the red marking shows the
			// user which ones they are.
			if (!PuedeGuardar)
			{
				Response.Add(false, "Complete todos los campos de DATOS GENERALES, para proceder al guardado PRELIMINAR.");
			}
			return Response;
		}
	}
}
