// Stand-in for the remote inspections server that Service/ApiService.cs calls: in-memory store (singleton).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Cryptography;

namespace InspeccionesApi
{
    /// <summary>Token emitido por POST /Token.</summary>
    public class TokenEmitido
    {
        public string Usuario { get; set; }
        public DateTime ExpiraUtc { get; set; }
    }

    /// <summary>Todo lo que el servidor conoce y recibe; vive sólo en memoria.</summary>
    public class Almacen
    {
        /// <summary>Duración de un token, en segundos (lo que se devuelve en expires_in).</summary>
        public const int SegundosToken = 86399;

        public Almacen(Datos datos)
        {
            Datos = datos ?? new Datos();
        }

        /// <summary>Datos cargados al iniciar.</summary>
        public Datos Datos { get; }

        /// <summary>token → usuario y vencimiento.</summary>
        public ConcurrentDictionary<string, TokenEmitido> Tokens { get; } = new ConcurrentDictionary<string, TokenEmitido>();

        /// <summary>syncID → cuerpo JSON recibido en registroformulariov5, tal cual llegó.</summary>
        public ConcurrentDictionary<string, string> Inspecciones { get; } = new ConcurrentDictionary<string, string>();

        /// <summary>path (valor de la query, decodificado) → bytes de la imagen.</summary>
        public ConcurrentDictionary<string, byte[]> Imagenes { get; } = new ConcurrentDictionary<string, byte[]>();

        /// <summary>path → tipoPregunta de la imagen.</summary>
        public ConcurrentDictionary<string, string> TiposImagen { get; } = new ConcurrentDictionary<string, string>();

        /// <summary>path → nombre de archivo con que llegó la imagen.</summary>
        public ConcurrentDictionary<string, string> NombresImagen { get; } = new ConcurrentDictionary<string, string>();

        /// <summary>Busca un usuario por nombre (sin distinguir mayúsculas) y clave (exacta).</summary>
        public Usuario BuscarUsuario(string nombreUsuario, string clave)
        {
            if (string.IsNullOrEmpty(nombreUsuario) || clave == null)
                return null;
            return Datos.Usuarios.FirstOrDefault(u =>
                string.Equals(u.NombreUsuario, nombreUsuario, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(u.Clave, clave, StringComparison.Ordinal));
        }

        /// <summary>Crea y recuerda un token nuevo para el usuario.</summary>
        public string EmitirToken(string nombreUsuario)
        {
            var token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(48))
                .Replace('+', '-').Replace('/', '_').TrimEnd('=');
            Tokens[token] = new TokenEmitido { Usuario = nombreUsuario, ExpiraUtc = DateTime.UtcNow.AddSeconds(SegundosToken) };
            return token;
        }

        /// <summary>Devuelve el usuario dueño de un token vigente, o null.</summary>
        public Usuario UsuarioDelToken(string token)
        {
            if (string.IsNullOrEmpty(token) || !Tokens.TryGetValue(token, out var emitido))
                return null;
            if (emitido.ExpiraUtc <= DateTime.UtcNow)
            {
                Tokens.TryRemove(token, out _);
                return null;
            }
            return Datos.Usuarios.FirstOrDefault(u => string.Equals(u.NombreUsuario, emitido.Usuario, StringComparison.OrdinalIgnoreCase));
        }
    }
}
