/*
 * Inspection record holding form, order and stage references, status, date and photo counts, plus
 * the answers and photos linked to it through their InspeccionId foreign keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValnoTro.Data.Entities
{
    public class Inspeccion
    {

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        public long IdFormulario { get; set; }
        public string TipoFormulario { get; set; }
        public string ReferencialRemoto { get; set; }
        public string OI { get; set; }
        public long IdOrdenInspeccion { get; set; }
        public string ClienteOI { get; set; }
        public string Estado { get; set; }
        public string DescripcionInspeccion { get; set; }
        public DateTime Fecha { get; set; }
        public bool InspeccionSincronizada { get; set; }
        public long IdEtapa { get; set; }
        public string Etapa { get; set; }
        public string TipoPresentacion { get; set; }
        /// <summary>
        /// These collections are empty or null on a plain query unless loaded with Include, as
        /// DBDataAccess.GetInspeccion and GetInspeccionSinSincronizar do.
        /// </summary>
        public ICollection<PreguntaRespuesta> PreguntaRespuestas { get; set; }
        public ICollection<Foto> FotosInspeccion { get; set; }
        public string ColorState { get; set; }
        public int NumeroTotalFotos { get; set; }
        public int NumFotosEnviadas { get; set; }
        public string Producto { get; set; }
        /// <summary>
        /// Not stored, so each loaded instance starts true whatever InspeccionSincronizada holds.
        /// </summary>
        [NotMapped]
        public bool isNotSync { get; set; } = true;
    }
}
