/*
 * Inspection order row; the generation and expiry dates are kept as strings, and Vacios is
 * nullable, so it may be left unset.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValnoTro.Data.Entities
{
    public class OrdenInspeccion
    {
        /// <summary>
        /// Id is generated by the database; OrdenId is a separate value set by the caller.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long OrdenId { get; set; }
        public string Codigo { get; set; }
        public string Cliente { get; set; }
        public string FechaGeneracion { get; set; }
        public string FechaVencimiento { get; set; }
        public bool? Vacios { get; set; }
        public bool Programado { get; set; }
    }
}
