/*
 * Form question as received in JSON and stored locally: JsonProperty maps keys such as
 * formulario_gkey onto the properties, and some properties hold display state (visibility, lock,
 * colors) next to the question data.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Xamarin.Essentials;

namespace ValnoTro.Data.Entities
{
    public class PreguntaFormulario
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        /// <summary>
        /// DBDataAccess.GetByIDFormulario filters on this value and sorts the result by Orden.
        /// </summary>
        [JsonProperty("formulario_gkey")]
        public long IdFormulario { get; set; }

        [JsonProperty("formulario_pregunta_gkey")]
        public long IdPreguntaFormulario { get; set; }

        [JsonProperty("pregunta_desc")]
        public string Pregunta { get; set; }

        [JsonProperty("tipoSeleccion")]
        public string TipoSeleccion { get; set; }

        [JsonProperty("respuesta_desc")]
        public string Respuesta { get; set; }

        [JsonProperty("tipo_pregunta")]
        public string TipoPregunta { get; set; }

        [JsonProperty("orden")]
        public int Orden { get; set; }

        [JsonProperty("titulo")]
        public bool Titulo { get; set; }

        [JsonProperty("requerido")]
        public bool Requerido { get; set; }

        [JsonProperty("grupo")]
        public string NombreGrupo
        {
            get; set;
        }
        /// <summary>
        /// Unlike the other keys, this JSON key keeps the property's own name.
        /// </summary>
        [JsonProperty("OrdenGrupo")]
        public int OrdenGrupo { get; set; }

        //NotMapped
        [NotMapped]
        [JsonProperty("GrupoVisible")]
        public bool IsVisible { get; set; } = true;

        //Check if question is operand
        public bool PreguntaBloqueada { get; set; }

        //Operations
        public string PreguntasOperandoString { get; set; }
        /// <summary>
        /// Both operation fields are stored as plain strings; nothing here parses them.
        /// </summary>
        public string Operacion { get; set; }

        //State
        public string BackgroundColorState { get; set; } = "White";
        /// <summary>
        /// New questions start with these color names, as strings, for background and border.
        /// </summary>
        public string BorderColorState { get; set; } = "LightGray";
    }
}
