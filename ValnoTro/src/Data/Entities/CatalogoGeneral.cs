/*
 * Catalog row of answer options for a question type; JsonProperty attributes map incoming JSON
 * keys, and Id is generated by the database.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValnoTro.Data.Entities
{
    public class CatalogoGeneral
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        [JsonProperty("TipoPregunta")]
        public string TipoPregunta { get; set; }

        [JsonProperty("OpcionCodigo")]
        public string OpcionCodigo { get; set; }

        /// <summary>
        /// JSON key OpcionDesc fills OpcionDescripcion.
        /// </summary>
        [JsonProperty("OpcionDesc")]
        public string OpcionDescripcion { get; set; }

        [JsonProperty("Busqueda")]
        public string Busqueda { get; set; }
    }
}
