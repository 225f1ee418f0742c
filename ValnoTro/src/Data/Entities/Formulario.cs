using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValnoTro.Data.Entities
{
    public class Formulario
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        /// <summary>
        /// Lookup key used by GetFormulario, separate from the local Id.
        /// </summary>
        public long TipoFormularioID { get; set; }
        public string NombreFormulario { get; set; }
        public string Imagen { get; set; } // Nombre de la imagen en caso de que tenga
    }
}
