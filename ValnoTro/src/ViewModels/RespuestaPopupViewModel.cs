/*
 * Runs a popup that edits the answer to one form question. Initialize reads the question and its
 * context from the navigation parameters, then runs SetConfigSelectedQuestionCommand, which picks
 * one input kind from the question's id or type, loads its options and turns on the matching Show
 * flag. On accept, ContestarPreguntaCommand calls GetRespuesta, which tests similar conditions to
 * read the matching response property into a string, writes it into the question and returns the
 * question to the previous page. Cancel goes back without touching the question.
 */
#region

using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using static ValnoTro.CustomAppModels.CustomModels;
using ValnoTro.Data.Entities;
using ValnoTro.Data.Services;
using ValnoTro.Infrastructure.Services;
using ValnoTro.Infrastructure.ViewModels;
using ValnoTro.Service;
using ValnoTro.Utils;
using static ValnoTro.Models.Models;
using Xamarin.Forms;

#endregion

namespace ValnoTro.ViewModels
{
    public class RespuestaPopupViewModel : ViewModelBase
    {
        #region Data Access
        /// <summary>
        /// Reads the catalogue entries that fill the picker, multi-select and autocomplete inputs,
        /// looked up by the question's TipoSeleccion.
        /// </summary>
        readonly DBDataAccess<CatalogoGeneral> DBAccessCatalogo = new DBDataAccess<CatalogoGeneral>();
        #endregion


        #region Properties

       

        /// <summary>
        /// Set in Initialize. The setup command dereferences it without a null check, so Initialize
        /// must run before that command.
        /// </summary>
        [Reactive]
        public PreguntaFormulario PreguntaSelected { get; set; }

        public ICommand ContestarPreguntaCommand { get; set; }
        public ICommand CancelarPreguntaCommand { get; set; }


        public ICommand SemaforoSelectedCommand { get; set; }

        [Reactive]
        public string Respuesta { get; set; }

        [Reactive]
        public bool ShowInput { get; set; }

        [Reactive]
        public bool ShowInputText { get; set; }

        [Reactive]
        public bool ShowInputDatePicker { get; set; }

        [Reactive]
        public bool ShowInputTimePicker { get; set; }

        /// <summary>
        /// Turned on both for defect questions and for picker questions. GetRespuesta relies on it
        /// only when none of its earlier cases matched.
        /// </summary>
        [Reactive]
        public bool ShowPickerDialog { get; set; }

        [Reactive]
        public bool ShowInputNumeric { get; set; }

        [Reactive]
        public bool ShowInputDecimal { get; set; }

        [Reactive]
        public bool ShowAutocomplete { get; set; }

        public ICommand SetConfigSelectedQuestionCommand { get; set; }

        [Reactive]
        public bool ShowAceptarButton { get; set; }

        /// <summary>
        /// Besides showing the multi-select list, it raises HeightRequest from 280 to 450.
        /// </summary>
        [Reactive]
        public bool ShowListAbreviaturasDanios { get; set; }

        public ICommand SelectionChangeCommand { get; set; }

        [Reactive]
        public string AutoCompleteTextSearch { get; set; }

        [Reactive]
        public ObservableCollection<CatalogoGeneral> AutocompleteCatalogOptions { get; set; }
        [Reactive]
        public CatalogoGeneral AutocompleteSelection { get; set; }




        [Reactive]
        public PickerData PickerCatalogoOptions { get; set; }

        /// <summary>
        /// Read by GetRespuesta for defect, picker and fallback picker answers. A null value means
        /// nothing was chosen.
        /// </summary>
        [Reactive]
        public ItemPicker PickerSelection { get; set; }


        [Reactive]
        public string ResponseText { get; set; }
        [Reactive]
        public string ResponseNumeric { get; set; }
        [Reactive]
        public string ResponseDecimal { get; set; }

        [Reactive]
        public DateTime ResponseDate { get; set; }

        /// <summary>
        /// Moved one year back only for four forms in Initialize. Otherwise it keeps its current
        /// value.
        /// </summary>
        [Reactive]
        public DateTime Today { get; set; }

        /// <summary>
        /// Filled only by InitDatePickerFecha.
        /// </summary>
        [Reactive]
        public ObservableCollection<object> StartDate { get; set; }

        [Reactive]
        public TimeSpan TimeValue { get; set; }

        

        [Reactive]
        public int HeightRequest { get; set; }


        /// <summary>
        /// Filled by PopulateAbreviaturas or PopulateOpcionesLavado. The codes of its selected
        /// items become the answer.
        /// </summary>
        [Reactive]
        public ObservableCollection<ItemMultiSelect> ListMultipleSelect { get; set; }

        /// <summary>
        /// Limits the container type options in PopulateCatalogo.
        /// </summary>
        public string ClaseDeEmpaque { get; set; }

        /// <summary>
        /// When true, GetRespuesta puts TextToConcat and " - " in front of the answer.
        /// </summary>
        [Reactive]
        public bool Concat { get; set; }
        [Reactive]
        public string TextToConcat { get; set; }

        [Reactive]
        public string ProductoSelected { get; set; }
        [Reactive]
        public string NombreClienteOI { get; set; }
        /// <summary>
        /// When not null, these strings replace the catalogue options in the multi-select branch of
        /// the setup command.
        /// </summary>
        [Reactive]
        public List<string> ListOpciones { get; set; }        

        public IPageDialogService Page;
        #endregion

        public RespuestaPopupViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ApiService apiService, LoaderService loaderService, UserService userService) :
            base(navigationService, pageDialogService, apiService, loaderService, userService)
        {
            Page = pageDialogService;

            // Shows the one input the question's type needs, tested in the order GetRespuesta
            // reads them, filled with the question's current answer.
            SetConfigSelectedQuestionCommand = new Command(async () =>
            {
                // Matching uses Contains on the lowercased type and the first matching branch
                // wins. For example, a type such as "Texto Largo" becomes "texto largo" and takes
                // the text branch.
                var Tipo = PreguntaSelected.TipoPregunta.ToLower();
                // Defect question ids are tested before the type, so they always get a 0 to 100
                // picker (101 items), whatever their type says.
                if (Utility.LISTA_PREGUNTAS_DEFECTOS.ToList().Contains(PreguntaSelected.IdPreguntaFormulario))
                {
                    PickerCatalogoOptions = new PickerData(PopulateListaRangoValores(0, 100));
                    ShowPickerDialog = true;
                }
                else if (Tipo.Contains("texto"))
                {
                    ResponseText = PreguntaSelected.Respuesta;
                    ShowInputText = true;
                }
                else if (Tipo.Contains("fecha"))
                {
                    // A null or unparsable stored answer falls back to today's date.
                    ResponseDate = DateTime.TryParse(PreguntaSelected.Respuesta, out var Fecha) ? Fecha : DateTime.Today;
                    ShowInputDatePicker = true;
                }
                else if (Tipo.Contains("hora"))
                {
                    // A null or unparsable stored answer falls back to the current time of day.
                    TimeValue = TimeSpan.TryParse(PreguntaSelected.Respuesta, out var Hora) ? Hora : DateTime.Now.TimeOfDay;
                    ShowInputTimePicker = true;
                }
                else if (Tipo.Contains("numero"))
                {
                    ResponseNumeric = PreguntaSelected.Respuesta;
                    ShowInputNumeric = true;
                }
                else if (Tipo.Contains("decimal"))
                {
                    ResponseDecimal = PreguntaSelected.Respuesta;
                    ShowInputDecimal = true;
                }
                else if (Tipo.Contains("picker"))
                {
                    // Catalogue options pass through PopulateCatalogo, which can narrow them for
                    // container type questions.
                    PickerCatalogoOptions = new PickerData(PopulateCatalogo(await DBAccessCatalogo.GetCatalogosByTipoPregunta(PreguntaSelected.TipoSeleccion)));
                    ShowPickerDialog = true;
                }
                else if (Tipo.Contains("abreviaturas") || Utility.ID_PREGUNTA_GANCHOS_LAVADO_RACIMO == PreguntaSelected.IdPreguntaFormulario || PreguntaSelected.Pregunta.Equals("Tipo Filtro"))
                {
                    // The washing products come as ListOpciones; other lists from the catalogue.
                    if (ListOpciones != null)
                        PopulateOpcionesLavado();
                    else
                        PopulateAbreviaturas(await DBAccessCatalogo.GetCatalogosByTipoPregunta(PreguntaSelected.TipoSeleccion));
                    // Besides the abbreviation type, the hooks question id and the question text
                    // "Tipo Filtro" also get the multi-select list.
                    ShowListAbreviaturasDanios = true;
                }
                else
                {
                    // Any type that matched nothing above gets an autocomplete over the full
                    // catalogue for its TipoSeleccion.
                    AutocompleteCatalogOptions = new ObservableCollection<CatalogoGeneral>(await DBAccessCatalogo.GetCatalogosByTipoPregunta(PreguntaSelected.TipoSeleccion));
                    ShowAutocomplete = true;
                }
                HeightRequest = ShowListAbreviaturasDanios ? 450 : 280;
                ShowAceptarButton = true;
            });

            // Writes the answer into the same PreguntaSelected object and hands it back under
            // "PreguntaContestada", so the caller gets the updated question.
            ContestarPreguntaCommand = new Command(async () =>
            {
                PreguntaSelected.Respuesta = GetRespuesta();
                await NavigationService.GoBackAsync(new NavigationParameters { { "PreguntaContestada", PreguntaSelected } });
            });

            // Returns with no parameters, so the previous page receives no answer and
            // PreguntaSelected keeps its old Respuesta.
            CancelarPreguntaCommand = new Command(async () => { await NavigationService.GoBackAsync(); });

            // Stores the chosen catalogue entry. GetRespuesta later answers with its
            // OpcionDescripcion.
            SelectionChangeCommand = new Command<CatalogoGeneral>((CatalogoGeneral Seleccion) => { AutocompleteSelection = Seleccion; });
        }



        #region Methods
        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // The keys must match the ones the opening page sends: PreguntaSelected, Concat,
            // TextToConcat, ProductoSelected, OI, ListOpciones and ClaseDeEmpaque.
            PreguntaSelected = parameters.GetValue<PreguntaFormulario>("PreguntaSelected");
            Concat = parameters.GetValue<bool>("Concat");
            TextToConcat = parameters.GetValue<string>("TextToConcat");
            ProductoSelected = parameters.GetValue<string>("ProductoSelected");
            NombreClienteOI = parameters.GetValue<string>("OI");
            ListOpciones = parameters.GetValue<List<string>>("ListOpciones");
            ClaseDeEmpaque = parameters.GetValue<string>("ClaseDeEmpaque");

            if (PreguntaSelected.IdFormulario == Utility.ID_FORMULARIO_VACIOS || PreguntaSelected.IdFormulario == Utility.ID_FORMULARIO_CHECKPOINT_CAMPO || PreguntaSelected.IdFormulario == Utility.ID_FORMULARIO_CHECKPOINT_FULL || PreguntaSelected.IdFormulario == Utility.ID_FORMULARIO_CHECKPOINT_VACIOS)
            {
                Today = DateTime.Now.AddYears(-1);
            }

            
            // Runs after all parameters are stored, because the setup reads ListOpciones and,
            // through PopulateCatalogo, ClaseDeEmpaque.
            SetConfigSelectedQuestionCommand.Execute(null);
        }

        /// <summary>
        /// Builds the month name cut to three letters in the current culture, the day padded to two
        /// digits, and the four-digit year. For example, day 5 gives "05" and day 12 gives "12".
        /// </summary>
        public void InitDatePickerFecha()
        {
            ObservableCollection<object> collection = new ObservableCollection<object>();
            collection.Add(CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(DateTime.Now.Date.Month).Substring(0, 3));
            if (DateTime.Now.Date.Day < 10)
                collection.Add("0" + DateTime.Now.Date.Day.ToString());
            else
                collection.Add(DateTime.Now.Date.Day.ToString());
            collection.Add(DateTime.Now.Date.Year.ToString());
            StartDate = collection;
        }

        /// <summary>
        /// Starts from an empty string and returns it when the question is null or no branch sets a
        /// value. Only the autocomplete branch can return null, when nothing was chosen.
        /// </summary>
        public string GetRespuesta()
        {
            string resultado = "";

            if (PreguntaSelected != null)
            {
                if (Utility.LISTA_PREGUNTAS_DEFECTOS.ToList().Contains(PreguntaSelected.IdPreguntaFormulario))
                {
                    // A defect question with no selection answers "0".
                    resultado = PickerSelection == null ? "0" : PickerSelection.TextoLargo;
                }
                else if (PreguntaSelected.TipoPregunta.ToLower().Contains("texto"))
                {
                    // Trims and uppercases the text, so " abc " becomes "ABC".
                    resultado = string.IsNullOrEmpty(ResponseText) ? "" : ResponseText.Trim().ToUpper();
                }
                else if (PreguntaSelected.TipoPregunta.ToLower().Contains("fecha"))
                {
                    // The short date format follows the current culture.
                    resultado = ResponseDate.Date.ToShortDateString();

                }
                else if (PreguntaSelected.TipoPregunta.ToLower().Contains("hora"))
                {
                    // TimeSpan's default format pads each part, so nine hours and five minutes
                    // becomes "09:05:00".
                    resultado = TimeValue.ToString();
                }
                else if (PreguntaSelected.TipoPregunta.ToLower().Contains("numero"))
                {
                    resultado = string.IsNullOrEmpty(ResponseNumeric) ? "" : ResponseNumeric.Trim();
                }
                else if (PreguntaSelected.TipoPregunta.ToLower().Contains("decimal"))
                {
                    // Swaps comma for dot, so "3,5" becomes "3.5".
                    resultado = string.IsNullOrEmpty(ResponseDecimal) ? "" : ResponseDecimal.Trim().Replace(",", ".");
                }
                else if (PreguntaSelected.TipoPregunta.ToLower().Contains("picker"))
                {
                    if (PickerSelection != null)
                    {
                        resultado = PickerSelection.TextoLargo.Trim().ToUpper();
                    }
                }
                else if (PreguntaSelected.TipoPregunta.ToLower().Contains("abreviaturas") || Utility.ID_PREGUNTA_GANCHOS_LAVADO_RACIMO == PreguntaSelected.IdPreguntaFormulario)
                {
                    // Joins the selected codes with "-". Choosing "A" and "B" gives "A-B", and
                    // choosing none gives "".
                    var codigosSeleccionados = ListMultipleSelect
                        .Where(x => x.IsSelected)
                        .Select(x => x.OpcionCodigo).ToList();
                    if (codigosSeleccionados != null)
                    {
                        resultado = String.Join("-", codigosSeleccionados);
                    }
                    else
                    {
                        resultado = "";
                    }
                }
                else if (PreguntaSelected.Pregunta.Equals("Tipo Filtro"))
                {
                    // Reached only when no earlier type test matched. Codes containing "TUBO" are
                    // counted apart from the rest, and at most one of each kind is accepted.
                    var codigosSeleccionados = ListMultipleSelect
                        .Where(x => x.IsSelected)
                        .Select(x => x.OpcionCodigo).ToList();

                    var OpcionesTubo = new List<string>();
                    var OtrasOpciones = new List<string>();
                    codigosSeleccionados.ForEach(x =>
                    {
                        if (x.Contains("TUBO"))
                        {
                            OpcionesTubo.Add(x);
                        }
                        else
                        {
                            OtrasOpciones.Add(x);
                        }
                    });



                    if (OpcionesTubo.Count > 1)
                    {
                        // The alert is not awaited and resultado stays empty.
                        // ContestarPreguntaCommand therefore still saves an empty answer and
                        // navigates back.
                        Page.DisplayAlertAsync("Alerta", "No se puede escoger mas de un TUBO ", "OK");
                    }
                    else if (OtrasOpciones.Count > 1)
                    {
                        Page.DisplayAlertAsync("Alerta", "Solo se puede escoger una opción", "OK");
                    }
                    else if (codigosSeleccionados != null)
                    {
                        // One tube code plus one other code joins as, for example, "TUBO X -
                        // OTRO".
                        resultado = String.Join(" - ", codigosSeleccionados);
                    }
                    else
                    {
                        resultado = "";
                    }

                }
                else if (ShowPickerDialog)
                {
                    // Catches other questions that opened a picker, such as picker inputs not
                    // caught by the type tests above.
                    resultado = PickerSelection != null ? PickerSelection.TextoLargo : "";
                }
                else if (ShowAutocomplete)
                {
                    // A missing selection gives null, not an empty string.
                    resultado = AutocompleteSelection != null ? AutocompleteSelection.OpcionDescripcion : null;
                }
            }

            if (Concat)
            {
                // With TextToConcat "LOTE" and answer "12", the result is "LOTE - 12". A null
                // answer concatenates as empty, which gives "LOTE - ".
                resultado = TextToConcat + " - " + resultado;
            }

            return resultado;
        }

        /// <summary>
        /// Both bounds are inclusive. For 0 to 100 this gives 101 items, each with the number as
        /// its id and its decimal string as both texts. When minValue is greater than maxValue, the
        /// list is empty.
        /// </summary>
        public List<ItemPicker> PopulateListaRangoValores(int minValue, int maxValue)
        {
            var RangoValores = new List<ItemPicker>();

            for (int i = minValue; i <= maxValue; i++)
            {
                ItemPicker itemPicker = new ItemPicker(i, i.ToString(), i.ToString());
                RangoValores.Add(itemPicker);
            }

            return RangoValores;
        }

        /// <summary>
        /// A null catalogue gives an empty list. Each entry becomes an item keyed by its Id, with
        /// OpcionDescripcion as both texts.
        /// </summary>
        public List<ItemPicker> PopulateCatalogo(List<CatalogoGeneral> Catalogo)
        {
            List<ItemPicker> Opciones = new List<ItemPicker>();


            // Narrowing applies only to the two container forms, and only to questions whose text
            // contains "TIPO DE CONTENEDOR". Other questions on those forms get every entry.
            if (PreguntaSelected.IdFormulario == Utility.ID_FORMULARIO_CONTENEDORES_BANANO || PreguntaSelected.IdFormulario == Utility.ID_FORMULARIO_CONTENEDORES_PLATANO)
            {
                if (PreguntaSelected.Pregunta.ToUpper().Contains("TIPO DE CONTENEDOR"))
                {
                    if (ClaseDeEmpaque != null)
                    {
                        if (ClaseDeEmpaque.Equals("AL VACIO") || ClaseDeEmpaque.Equals("VACUUM BAG"))
                        {
                            // Vacuum packing classes keep only the "ESTANDAR" entry.
                            Catalogo?.ForEach(x =>
                            {
                                if (x.OpcionDescripcion.Equals("ESTANDAR"))
                                {
                                    ItemPicker itemPicker = new ItemPicker(x.Id, x.OpcionDescripcion, x.OpcionDescripcion);
                                    Opciones.Add(itemPicker);
                                }
                            });
                        }
                        else if (ClaseDeEmpaque.Equals("CLUSTER BAG") || ClaseDeEmpaque.Contains("POLYPACK") || ClaseDeEmpaque.Contains("POLIPACK") || ClaseDeEmpaque.Contains("POLITUBO"))
                        {
                            // Cluster, polypack and politubo classes keep only the "STARCARE"
                            // entry. Any other packing class, or a null one, leaves the list
                            // empty.
                            Catalogo?.ForEach(x =>
                            {
                                if (x.OpcionDescripcion.Equals("STARCARE"))
                                {
                                    ItemPicker itemPicker = new ItemPicker(x.Id, x.OpcionDescripcion, x.OpcionDescripcion);
                                    Opciones.Add(itemPicker);
                                }
                            });
                        }
                    }
                }
                else
                {
                    Catalogo?.ForEach(x =>
                    {
                        ItemPicker itemPicker = new ItemPicker(x.Id, x.OpcionDescripcion, x.OpcionDescripcion);
                        Opciones.Add(itemPicker);
                    });
                }



            }
            else
            {
                Catalogo?.ForEach(x =>
                {
                    ItemPicker itemPicker = new ItemPicker(x.Id, x.OpcionDescripcion, x.OpcionDescripcion);
                    Opciones.Add(itemPicker);
                });
            }



            return Opciones;
        }

        /// <summary>
        /// Replaces the whole collection with one unselected item per catalogue entry, so earlier
        /// selections are dropped.
        /// </summary>
        public void PopulateAbreviaturas(List<CatalogoGeneral> Catalogo)
        {
            var Items = new List<ItemMultiSelect>();


            Catalogo.ForEach(x =>
            {
                ItemMultiSelect item = new ItemMultiSelect();
                item.OpcionCodigo = x.OpcionCodigo;
                item.OpcionDescripcion = x.OpcionDescripcion;
                item.IsSelected = false;
                Items.Add(item);
            });

            ListMultipleSelect = new ObservableCollection<ItemMultiSelect>(Items);

        }

        /// <summary>
        /// Each string serves as both code and description, so the saved answer holds the strings
        /// themselves joined by the separator.
        /// </summary>
        public void PopulateOpcionesLavado()
        {
            var Items = new List<ItemMultiSelect>();


            ListOpciones.ForEach(x =>
            {
                ItemMultiSelect item = new ItemMultiSelect();
                item.OpcionCodigo = x;
                item.OpcionDescripcion = x;
                item.IsSelected = false;
                Items.Add(item);
            });

            ListMultipleSelect = new ObservableCollection<ItemMultiSelect>(Items);

        }

        #endregion

    }
}
