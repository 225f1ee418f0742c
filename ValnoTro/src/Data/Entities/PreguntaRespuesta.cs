using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValnoTro.Data.Entities
{
    /// <summary>
    /// One answer to a question within an inspection; loaded through the inspection's
    /// PreguntaRespuestas collection and removed along with it.
    /// </summary>
    public class PreguntaRespuesta
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long PreguntaRespuestaId { get; set; }
        public long IdPregunta { get; set; }
        public string Respuesta { get; set; }
        public string NombreGrupo { get; set; }  //Respuesta es solo de header, el campo de respuesta se usa la descripcion del tipo de header

        public int Par { get; set; } //Registro 

        public string Lote { get; set; }

        //Datos opcionales en el caso de Lote_desc
        public string OptionalField { get; set; }

        public virtual Inspeccion Inspeccion { get; set; }

        [ForeignKey("Inspeccion")]
        public long InspeccionId { get; set; }
    }
}
