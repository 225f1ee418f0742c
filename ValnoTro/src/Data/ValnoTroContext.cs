/*
 * EF Core context over a local SQLite file: six entity sets and a connection set in OnConfiguring.
 * Because the path is built there, every instance made with the parameterless constructor, as
 * DatabaseHelper does, opens the same file under the MyDocuments special folder.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.IO;
using ValnoTro.Data.Entities;

namespace ValnoTro.Data
{
    public class ValnoTroContext : DbContext
    {
        /// <summary>
        /// Changing this name points the app to a different file, which Migrate would then create
        /// empty.
        /// </summary>
        const string databaseName = "evdaria_v2.db";

        public DbSet<Formulario> Formularios { get; set; }
        public DbSet<PreguntaFormulario> PreguntaFormularios { get; set; }
        public DbSet<OrdenInspeccion> OrdenesInspeccion { get; set; }
        public DbSet<Inspeccion> Inspecciones { get; set; }
        public DbSet<Foto> Fotos { get; set; }
        public DbSet<CatalogoGeneral> CatalogosGenerales { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            var databasePath = "";
            databasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), databaseName);
            optionsBuilder.UseSqlite($"Filename={databasePath}");
        }
    }
}
