/*
 * Data-carrying classes nested inside Models: a photo form submission with its answers, an API
 * result summary, a selectable option, a pairing of an inspection with a photo, and a weight-field
 * validation record. FormularioFoto holds its answers as a list of Pregunta, each carrying several
 * answer strings. Required attributes only take effect when a DataAnnotations validator is run
 * over an instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValnoTro.Models
{
    public class Models
    {
        public Models()
        {
        }
        public class FormularioFoto
        {
          /// <summary>
          /// Required on a value type such as long never fails, since it cannot be null; an ID of
          /// zero still passes validation.
          /// </summary>
          [Required]
          public long FormularioID { get; set; }


          [Required]
          public long OrdenID { get; set; }

          public string Descripcion { get; set; }

          [Required]
          public decimal Latitud { get; set; }

          [Required]
          public decimal Longitud { get; set; }

          [Required]
          public long EtapaID { get; set; }

          /// <summary>
          /// Required only rejects a null list, so an empty list of questions passes.
          /// </summary>
          [Required]
          public List<Pregunta> preguntas { get; set; }

          [Required]
          public DateTime Fecha { get; set; }

          public List<Data.Entities.Foto> Fotos { get; set; }

          public bool ErrorValidacion { get; set; } = false;
        }

    public class Pregunta
    {
      [Required]
      public long preguntaID { get; set; }

      [Required]
      public string[] respuestas { get; set; }

      public bool ErrorValidacion { get; set; } = false;
    }


  public class APIResponse
  {
    public bool Exitoso { get; set; } = false;
    public string Resultado { get; set; }
    public long TiempoProcesamiento { get; set; } = 0;
    public int Errores { get; set; } = 0;
    public int Correctos { get; set; } = 0;

  }

  public class ItemMultiSelect : ReactiveUI.ReactiveObject
  {
    /// <summary>
    /// The Reactive attribute has Fody weave change notification into this setter, so subscribers
    /// see each change.
    /// </summary>
    [ReactiveUI.Fody.Helpers.Reactive]
    public string Id { get; set; }

    [ReactiveUI.Fody.Helpers.Reactive]
    public string OpcionCodigo { get; set; }

    [ReactiveUI.Fody.Helpers.Reactive]
    public string OpcionDescripcion { get; set; }

    [ReactiveUI.Fody.Helpers.Reactive]
    public bool IsSelected { get; set; }
  }

  public class InspeccionFotoActualizado
  {
    public Data.Entities.Inspeccion Inspeccion { get; set; }
    public Data.Entities.Foto Foto { get; set; }

    public InspeccionFotoActualizado(Data.Entities.Inspeccion Inspeccion, Data.Entities.Foto Foto)
    {
      this.Inspeccion = Inspeccion;
      this.Foto = Foto;
    }
  }

  public class ValidacionCampoPeso
  {
    public long IdFormularioPregunta { get; set; }

    public string ExportadoraCliente { get; set; }

    public string TipoCaja { get; set; }

    public string ValorCampo { get; set; }
  }

  }
}
