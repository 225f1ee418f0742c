/*
 * Photo record linked to one inspection through InspeccionId, with its question and group data,
 * ordering, and sync flags.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ValnoTro.Data.Entities;
using Xamarin.Forms;

namespace ValnoTro.Data.Entities
{
    public class Foto
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long FotoId { get; set; }
        public long IdPregunta { get; set; }

        /// <summary>
        /// The JSON keys nombre and grupo fill NombreImagen and NombreGrupo.
        /// </summary>
        [JsonProperty("nombre")]
        public string NombreImagen { get; set; }

        [JsonProperty("grupo")]
        public string NombreGrupo { get; set; }
        public string PreguntaDescripcion { get; set; }
        public string ReferencialRemoto { get; set; }
        public bool FotoSincronizada { get; set; }
        public bool InspeccionSincronizada { get; set; }
        public int OrdenGrupo { get; set; }
        public int OrdenPregunta { get; set; }
        public bool IsBusyUploading { get; set; }
        /// <summary>
        /// New photos start with this color string.
        /// </summary>
        public string ColorState { get; set; } = "#ffff61";
  
        public virtual Inspeccion Inspeccion { get; set; }

        /// <summary>
        /// Names the Inspeccion navigation, making InspeccionId its foreign key column.
        /// </summary>
        [ForeignKey("Inspeccion")]
        public long InspeccionId { get; set; }
    }
}
