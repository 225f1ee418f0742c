/*
 * Builds the local SQLite schema in one step with seven tables. Only Fotos and PreguntaRespuesta
 * reference another table, each through InspeccionId with cascading delete. Up creates the
 * independent tables, then those two child tables, then one index on each foreign key. Down
 * removes the children before the rest. EF Core runs Up when the database is migrated to this
 * migration and Down when it is rolled back below it.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValnoTro.Data;

namespace ValnoTro.Migrations
{
    /// <summary>
    /// Creates the schema that ValnoTroContextModelSnapshot describes.
    /// </summary>
    [DbContext(typeof(ValnoTroContext))]
    [Migration("20210201000000_Initial")]
    public partial class Initial : Migration
    {
        /// <summary>
        /// Inspecciones is created before Fotos and PreguntaRespuesta because their foreign keys
        /// name it. The other tables have no links, so their order does not matter.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every key here is INTEGER with the Sqlite:Autoincrement annotation. That makes
            // SQLite hand out ids that only grow, so the id of a deleted row is never given to a
            // new one.
            migrationBuilder.CreateTable(
                name: "CatalogosGenerales",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false).Annotation("Sqlite:Autoincrement", true),
                    Busqueda = table.Column<string>(type: "TEXT", nullable: true),
                    OpcionCodigo = table.Column<string>(type: "TEXT", nullable: true),
                    OpcionDescripcion = table.Column<string>(type: "TEXT", nullable: true),
                    TipoPregunta = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table => table.PrimaryKey("PK_CatalogosGenerales", x => x.Id));

            // TipoFormularioID is required. The order search compares it with Utility's form-type
            // ids to decide which choices to ask for before the form opens.
            migrationBuilder.CreateTable(
                name: "Formularios",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false).Annotation("Sqlite:Autoincrement", true),
                    Imagen = table.Column<string>(type: "TEXT", nullable: true),
                    NombreFormulario = table.Column<string>(type: "TEXT", nullable: true),
                    TipoFormularioID = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table => table.PrimaryKey("PK_Formularios", x => x.Id));

            // Fecha is a DateTime kept as TEXT, since SQLite has no date type. The bools, such as
            // InspeccionSincronizada, are INTEGER 0 or 1. IdEtapa is required and holds the
            // Enums.EtapaInspeccion values. IdFormulario and IdOrdenInspeccion are plain integers
            // with no foreign key, so the database neither checks them nor deletes inspections
            // along with a form or order.
            migrationBuilder.CreateTable(
                name: "Inspecciones",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false).Annotation("Sqlite:Autoincrement", true),
                    ClienteOI = table.Column<string>(type: "TEXT", nullable: true),
                    ColorState = table.Column<string>(type: "TEXT", nullable: true),
                    DescripcionInspeccion = table.Column<string>(type: "TEXT", nullable: true),
                    Estado = table.Column<string>(type: "TEXT", nullable: true),
                    Etapa = table.Column<string>(type: "TEXT", nullable: true),
                    Fecha = table.Column<DateTime>(type: "TEXT", nullable: false),
                    IdEtapa = table.Column<long>(type: "INTEGER", nullable: false),
                    IdFormulario = table.Column<long>(type: "INTEGER", nullable: false),
                    IdOrdenInspeccion = table.Column<long>(type: "INTEGER", nullable: false),
                    InspeccionSincronizada = table.Column<bool>(type: "INTEGER", nullable: false),
                    NumFotosEnviadas = table.Column<int>(type: "INTEGER", nullable: false),
                    NumeroTotalFotos = table.Column<int>(type: "INTEGER", nullable: false),
                    OI = table.Column<string>(type: "TEXT", nullable: true),
                    Producto = table.Column<string>(type: "TEXT", nullable: true),
                    ReferencialRemoto = table.Column<string>(type: "TEXT", nullable: true),
                    TipoFormulario = table.Column<string>(type: "TEXT", nullable: true),
                    TipoPresentacion = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table => table.PrimaryKey("PK_Inspecciones", x => x.Id));

            // Programado is required, and the order search filters on it when opened for scheduled
            // orders. Vacios is the only nullable bool in the schema, so it has three states:
            // null, 0 and 1. FechaGeneracion and FechaVencimiento are plain TEXT, so SQLite
            // neither checks nor sorts them as dates.
            migrationBuilder.CreateTable(
                name: "OrdenesInspeccion",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false).Annotation("Sqlite:Autoincrement", true),
                    Cliente = table.Column<string>(type: "TEXT", nullable: true),
                    Codigo = table.Column<string>(type: "TEXT", nullable: true),
                    FechaGeneracion = table.Column<string>(type: "TEXT", nullable: true),
                    FechaVencimiento = table.Column<string>(type: "TEXT", nullable: true),
                    OrdenId = table.Column<long>(type: "INTEGER", nullable: false),
                    Programado = table.Column<bool>(type: "INTEGER", nullable: false),
                    Vacios = table.Column<bool>(type: "INTEGER", nullable: true)
                },
                constraints: table => table.PrimaryKey("PK_OrdenesInspeccion", x => x.Id));

            // Questions are tied to a form only by the value in IdFormulario. With no foreign key,
            // deleting a Formularios row leaves its questions in place. Respuesta here is a
            // nullable TEXT beside the separate PreguntaRespuesta table.
            migrationBuilder.CreateTable(
                name: "PreguntaFormularios",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false).Annotation("Sqlite:Autoincrement", true),
                    BackgroundColorState = table.Column<string>(type: "TEXT", nullable: true),
                    BorderColorState = table.Column<string>(type: "TEXT", nullable: true),
                    IdFormulario = table.Column<long>(type: "INTEGER", nullable: false),
                    IdPreguntaFormulario = table.Column<long>(type: "INTEGER", nullable: false),
                    NombreGrupo = table.Column<string>(type: "TEXT", nullable: true),
                    Operacion = table.Column<string>(type: "TEXT", nullable: true),
                    Orden = table.Column<int>(type: "INTEGER", nullable: false),
                    OrdenGrupo = table.Column<int>(type: "INTEGER", nullable: false),
                    Pregunta = table.Column<string>(type: "TEXT", nullable: true),
                    PreguntaBloqueada = table.Column<bool>(type: "INTEGER", nullable: false),
                    PreguntasOperandoString = table.Column<string>(type: "TEXT", nullable: true),
                    Requerido = table.Column<bool>(type: "INTEGER", nullable: false),
                    Respuesta = table.Column<string>(type: "TEXT", nullable: true),
                    TipoPregunta = table.Column<string>(type: "TEXT", nullable: true),
                    TipoSeleccion = table.Column<string>(type: "TEXT", nullable: true),
                    Titulo = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table => table.PrimaryKey("PK_PreguntaFormularios", x => x.Id));

            // Unlike the other tables, Fotos is keyed by FotoId rather than Id, and it depends on
            // Inspecciones.
            migrationBuilder.CreateTable(
                name: "Fotos",
                columns: table => new
                {
                    FotoId = table.Column<long>(type: "INTEGER", nullable: false).Annotation("Sqlite:Autoincrement", true),
                    ColorState = table.Column<string>(type: "TEXT", nullable: true),
                    FotoSincronizada = table.Column<bool>(type: "INTEGER", nullable: false),
                    IdPregunta = table.Column<long>(type: "INTEGER", nullable: false),
                    InspeccionId = table.Column<long>(type: "INTEGER", nullable: false),
                    InspeccionSincronizada = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsBusyUploading = table.Column<bool>(type: "INTEGER", nullable: false),
                    NombreGrupo = table.Column<string>(type: "TEXT", nullable: true),
                    NombreImagen = table.Column<string>(type: "TEXT", nullable: true),
                    OrdenGrupo = table.Column<int>(type: "INTEGER", nullable: false),
                    OrdenPregunta = table.Column<int>(type: "INTEGER", nullable: false),
                    PreguntaDescripcion = table.Column<string>(type: "TEXT", nullable: true),
                    ReferencialRemoto = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Fotos", x => x.FotoId);
                    // Cascade means deleting an inspection row also deletes its photos. SQLite
                    // applies this only while foreign-key enforcement is on for the connection.
                    table.ForeignKey("FK_Fotos_Inspecciones_InspeccionId", x => x.InspeccionId, "Inspecciones", "Id", onDelete: ReferentialAction.Cascade);
                });

            // Answers per inspection, keyed by PreguntaRespuestaId. Par is a required integer, and
            // Lote and OptionalField may be null.
            migrationBuilder.CreateTable(
                name: "PreguntaRespuesta",
                columns: table => new
                {
                    PreguntaRespuestaId = table.Column<long>(type: "INTEGER", nullable: false).Annotation("Sqlite:Autoincrement", true),
                    IdPregunta = table.Column<long>(type: "INTEGER", nullable: false),
                    InspeccionId = table.Column<long>(type: "INTEGER", nullable: false),
                    Lote = table.Column<string>(type: "TEXT", nullable: true),
                    NombreGrupo = table.Column<string>(type: "TEXT", nullable: true),
                    OptionalField = table.Column<string>(type: "TEXT", nullable: true),
                    Par = table.Column<int>(type: "INTEGER", nullable: false),
                    Respuesta = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PreguntaRespuesta", x => x.PreguntaRespuestaId);
                    // As with Fotos, deleting an inspection removes its answers when foreign-key
                    // enforcement is on.
                    table.ForeignKey("FK_PreguntaRespuesta_Inspecciones_InspeccionId", x => x.InspeccionId, "Inspecciones", "Id", onDelete: ReferentialAction.Cascade);
                });

            // Indexing each foreign key lets lookups and cascades over one inspection's photos or
            // answers read only the matching rows instead of scanning the whole table.
            migrationBuilder.CreateIndex(name: "IX_Fotos_InspeccionId", table: "Fotos", column: "InspeccionId");
            migrationBuilder.CreateIndex(name: "IX_PreguntaRespuesta_InspeccionId", table: "PreguntaRespuesta", column: "InspeccionId");
        }

        /// <summary>
        /// Undoes Up by dropping all seven tables.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The two child tables go first, so Inspecciones is never dropped while rows elsewhere
            // still reference it. The remaining five have no links, so their order is free.
            migrationBuilder.DropTable(name: "Fotos");
            migrationBuilder.DropTable(name: "PreguntaRespuesta");
            migrationBuilder.DropTable(name: "CatalogosGenerales");
            migrationBuilder.DropTable(name: "Formularios");
            migrationBuilder.DropTable(name: "Inspecciones");
            migrationBuilder.DropTable(name: "OrdenesInspeccion");
            migrationBuilder.DropTable(name: "PreguntaFormularios");
        }
    }
}
