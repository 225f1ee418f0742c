// Stand-in for the remote inspections server that Service/ApiService.cs calls: the data set it serves (read from datos.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace InspeccionesApi
{
    /// <summary>Contenido completo del archivo de datos (datos.json).</summary>
    public class Datos
    {
        public List<Usuario> Usuarios { get; set; } = new List<Usuario>();
        public List<Formulario> Formularios { get; set; } = new List<Formulario>();
        public List<Pregunta> Preguntas { get; set; } = new List<Pregunta>();
        public List<OrdenInspeccion> Ordenes { get; set; } = new List<OrdenInspeccion>();
        public List<Catalogo> Catalogos { get; set; } = new List<Catalogo>();
        public List<RangoPeso> RangosPeso { get; set; } = new List<RangoPeso>();

        /// <summary>Lee y deserializa el archivo de datos.</summary>
        public static Datos Cargar(string ruta)
        {
            if (!File.Exists(ruta))
                throw new FileNotFoundException("No se encontró el archivo de datos del servidor de inspecciones: " + ruta, ruta);
            return Desde(File.ReadAllText(ruta, Encoding.UTF8));
        }

        /// <summary>Deserializa un texto JSON con el formato de datos.json.</summary>
        public static Datos Desde(string json)
        {
            var datos = JsonConvert.DeserializeObject<Datos>(json) ?? new Datos();
            datos.Usuarios ??= new List<Usuario>();
            datos.Formularios ??= new List<Formulario>();
            datos.Preguntas ??= new List<Pregunta>();
            datos.Ordenes ??= new List<OrdenInspeccion>();
            datos.Catalogos ??= new List<Catalogo>();
            datos.RangosPeso ??= new List<RangoPeso>();
            return datos;
        }
    }

    public class Usuario
    {
        [JsonProperty("Usuario")]
        public string NombreUsuario { get; set; }
        public string Clave { get; set; }
        public string Nombres { get; set; }
    }

    public class Formulario
    {
        public long TipoFormularioID { get; set; }
        public string NombreFormulario { get; set; }
    }

    public class Pregunta
    {
        [JsonProperty("formulario_gkey")]
        public long FormularioGkey { get; set; }

        [JsonProperty("formulario_pregunta_gkey")]
        public long FormularioPreguntaGkey { get; set; }

        [JsonProperty("pregunta_desc")]
        public string PreguntaDesc { get; set; }

        [JsonProperty("tipoSeleccion")]
        public string TipoSeleccion { get; set; }

        [JsonProperty("respuesta_desc")]
        public string RespuestaDesc { get; set; } = "";

        [JsonProperty("tipo_pregunta")]
        public string TipoPregunta { get; set; }

        [JsonProperty("orden")]
        public int Orden { get; set; }

        [JsonProperty("titulo")]
        public bool Titulo { get; set; }

        [JsonProperty("requerido")]
        public bool Requerido { get; set; }

        [JsonProperty("grupo")]
        public string Grupo { get; set; }

        [JsonProperty("OrdenGrupo")]
        public int OrdenGrupo { get; set; }

        [JsonProperty("GrupoVisible")]
        public bool GrupoVisible { get; set; } = true;

        [JsonProperty("PreguntaBloqueada")]
        public bool PreguntaBloqueada { get; set; }

        [JsonProperty("PreguntasOperandoString")]
        public string PreguntasOperandoString { get; set; }

        [JsonProperty("Operacion")]
        public string Operacion { get; set; }
    }

    public class OrdenInspeccion
    {
        public long OrdenId { get; set; }
        public string Codigo { get; set; }
        public string Cliente { get; set; }
        /// <summary>Se guarda como texto para devolverlo tal cual está en el archivo (p. ej. "2026-12-01").</summary>
        public string FechaGeneracion { get; set; }
        public string FechaVencimiento { get; set; }
        public bool Vacios { get; set; }
        public bool Programado { get; set; }
    }

    public class Catalogo
    {
        public string TipoPregunta { get; set; }
        public string OpcionCodigo { get; set; }
        public string OpcionDesc { get; set; }
        public string Busqueda { get; set; }
    }

    public class RangoPeso
    {
        public string Exportadora { get; set; }
        public string TipoCaja { get; set; }
        public decimal Minimo { get; set; }
        public decimal Maximo { get; set; }
    }
}
