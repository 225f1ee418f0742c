/*
 * Describes to Entity Framework Core the SQLite-style schema that ValnoTroContext maps to: seven
 * tables for catalogs, forms, form questions, inspection orders, inspections, photos and answers.
 * Entities are named by string rather than by CLR type, so the snapshot keeps describing the model
 * even if entity classes are renamed or moved. The first pass declares each entity's columns, keys
 * and indexes. A second pass wires Foto and PreguntaRespuesta to their parent Inspeccion and names
 * the navigations on both ends. When a new migration is added, the current model is diffed against
 * this description.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using ValnoTro.Data;

namespace ValnoTro.Migrations
{
    /// <summary>
    /// Binds the snapshot to ValnoTroContext, so migrations tooling uses it only for that context.
    /// </summary>
    [DbContext(typeof(ValnoTroContext))]
    class ValnoTroContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// Rebuilds the model on the supplied builder. All entities are declared before any
        /// relationship refers to them.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Records the model-level annotation for the EF Core version in use; it is not a
            // database column.
            modelBuilder.HasAnnotation("ProductVersion", "5.0.2");

            // Lookup rows for answer options. The options are keyed by TipoPregunta and carry a
            // Busqueda text, with nothing linking them to the other tables.
            modelBuilder.Entity("ValnoTro.Data.Entities.CatalogoGeneral", b =>
                {
                    // ValueGeneratedOnAdd on a long key stored as INTEGER means the database
                    // assigns the Id on insert, so new rows should leave it at zero.
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Busqueda")
                        .HasColumnType("TEXT");

                    b.Property<string>("OpcionCodigo")
                        .HasColumnType("TEXT");

                    b.Property<string>("OpcionDescripcion")
                        .HasColumnType("TEXT");

                    b.Property<string>("TipoPregunta")
                        .HasColumnType("TEXT");

                    // No HasMaxLength or IsRequired appears on any string here, so each TEXT
                    // column is nullable and unbounded.
                    b.HasKey("Id");

                    b.ToTable("CatalogosGenerales");
                });

            modelBuilder.Entity("ValnoTro.Data.Entities.Formulario", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Imagen")
                        .HasColumnType("TEXT");

                    b.Property<string>("NombreFormulario")
                        .HasColumnType("TEXT");

                    // A plain column with no relationship configured, so no foreign-key constraint
                    // checks the value.
                    b.Property<long>("TipoFormularioID")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("Formularios");
                });

            // Photo record for one question of one inspection, with flags tracking its upload and
            // sync state.
            modelBuilder.Entity("ValnoTro.Data.Entities.Foto", b =>
                {
                    // The key is FotoId rather than Id, so lookups by key must use this name.
                    b.Property<long>("FotoId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("ColorState")
                        .HasColumnType("TEXT");

                    // Booleans have no native SQLite type and are stored as INTEGER, typically 0
                    // or 1.
                    b.Property<bool>("FotoSincronizada")
                        .HasColumnType("INTEGER");

                    // IdPregunta is not configured as a foreign key, so it is not checked against
                    // PreguntaFormulario.
                    b.Property<long>("IdPregunta")
                        .HasColumnType("INTEGER");

                    b.Property<long>("InspeccionId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("InspeccionSincronizada")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsBusyUploading")
                        .HasColumnType("INTEGER");

                    b.Property<string>("NombreGrupo")
                        .HasColumnType("TEXT");

                    b.Property<string>("NombreImagen")
                        .HasColumnType("TEXT");

                    b.Property<int>("OrdenGrupo")
                        .HasColumnType("INTEGER");

                    b.Property<int>("OrdenPregunta")
                        .HasColumnType("INTEGER");

                    b.Property<string>("PreguntaDescripcion")
                        .HasColumnType("TEXT");

                    b.Property<string>("ReferencialRemoto")
                        .HasColumnType("TEXT");

                    b.HasKey("FotoId");

                    // Indexes the foreign key to Inspeccion, so loading the photos of one
                    // inspection does not scan the whole table.
                    b.HasIndex("InspeccionId");

                    b.ToTable("Fotos");
                });

            // Central inspection row. Fotos and PreguntaRespuesta point to it, while its own Id*
            // columns are unconstrained values.
            modelBuilder.Entity("ValnoTro.Data.Entities.Inspeccion", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("ClienteOI")
                        .HasColumnType("TEXT");

                    b.Property<string>("ColorState")
                        .HasColumnType("TEXT");

                    b.Property<string>("DescripcionInspeccion")
                        .HasColumnType("TEXT");

                    b.Property<string>("Estado")
                        .HasColumnType("TEXT");

                    b.Property<string>("Etapa")
                        .HasColumnType("TEXT");

                    // A DateTime stored as TEXT. Sorting and comparing in SQL then depend on the
                    // provider's text format.
                    b.Property<DateTime>("Fecha")
                        .HasColumnType("TEXT");

                    b.Property<long>("IdEtapa")
                        .HasColumnType("INTEGER");

                    b.Property<long>("IdFormulario")
                        .HasColumnType("INTEGER");

                    b.Property<long>("IdOrdenInspeccion")
                        .HasColumnType("INTEGER");

                    // NumFotosEnviadas and NumeroTotalFotos are separate stored counts. Nothing in
                    // the schema ties them to the actual number of Fotos rows.
                    b.Property<bool>("InspeccionSincronizada")
                        .HasColumnType("INTEGER");

                    b.Property<int>("NumFotosEnviadas")
                        .HasColumnType("INTEGER");

                    b.Property<int>("NumeroTotalFotos")
                        .HasColumnType("INTEGER");

                    b.Property<string>("OI")
                        .HasColumnType("TEXT");

                    b.Property<string>("Producto")
                        .HasColumnType("TEXT");

                    b.Property<string>("ReferencialRemoto")
                        .HasColumnType("TEXT");

                    b.Property<string>("TipoFormulario")
                        .HasColumnType("TEXT");

                    b.Property<string>("TipoPresentacion")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Inspecciones");
                });

            // OrdenInspeccion has no relationship to Inspeccion, even though Inspeccion carries an
            // IdOrdenInspeccion column.
            modelBuilder.Entity("ValnoTro.Data.Entities.OrdenInspeccion", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Cliente")
                        .HasColumnType("TEXT");

                    b.Property<string>("Codigo")
                        .HasColumnType("TEXT");

                    // Unlike Inspeccion.Fecha, these dates are declared as strings, so the model
                    // does no date conversion on them.
                    b.Property<string>("FechaGeneracion")
                        .HasColumnType("TEXT");

                    b.Property<string>("FechaVencimiento")
                        .HasColumnType("TEXT");

                    b.Property<long>("OrdenId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Programado")
                        .HasColumnType("INTEGER");

                    // The only nullable value-type column in the model. A bool? allows NULL,
                    // whereas every other bool, int and long here is non-nullable.
                    b.Property<bool?>("Vacios")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("OrdenesInspeccion");
                });

            // Form questions. PreguntasOperandoString keeps related question references as a
            // single TEXT value rather than as a relationship.
            modelBuilder.Entity("ValnoTro.Data.Entities.PreguntaFormulario", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("BackgroundColorState")
                        .HasColumnType("TEXT");

                    b.Property<string>("BorderColorState")
                        .HasColumnType("TEXT");

                    b.Property<long>("IdFormulario")
                        .HasColumnType("INTEGER");

                    // A second long identifier beside the generated Id, with no key or index on
                    // it. Both identifiers must be kept distinct when matching questions.
                    b.Property<long>("IdPreguntaFormulario")
                        .HasColumnType("INTEGER");

                    b.Property<string>("NombreGrupo")
                        .HasColumnType("TEXT");

                    b.Property<string>("Operacion")
                        .HasColumnType("TEXT");

                    b.Property<int>("Orden")
                        .HasColumnType("INTEGER");

                    b.Property<int>("OrdenGrupo")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Pregunta")
                        .HasColumnType("TEXT");

                    b.Property<bool>("PreguntaBloqueada")
                        .HasColumnType("INTEGER");

                    b.Property<string>("PreguntasOperandoString")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Requerido")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Respuesta")
                        .HasColumnType("TEXT");

                    b.Property<string>("TipoPregunta")
                        .HasColumnType("TEXT");

                    b.Property<string>("TipoSeleccion")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Titulo")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("PreguntaFormularios");
                });

            // One answer to one question within an inspection. It is keyed by its own generated
            // PreguntaRespuestaId.
            modelBuilder.Entity("ValnoTro.Data.Entities.PreguntaRespuesta", b =>
                {
                    b.Property<long>("PreguntaRespuestaId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<long>("IdPregunta")
                        .HasColumnType("INTEGER");

                    b.Property<long>("InspeccionId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Lote")
                        .HasColumnType("TEXT");

                    b.Property<string>("NombreGrupo")
                        .HasColumnType("TEXT");

                    b.Property<string>("OptionalField")
                        .HasColumnType("TEXT");

                    b.Property<int>("Par")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Respuesta")
                        .HasColumnType("TEXT");

                    b.HasKey("PreguntaRespuestaId");

                    b.HasIndex("InspeccionId");

                    // Maps to a table with the same singular name as the entity, unlike the plural
                    // names used elsewhere.
                    b.ToTable("PreguntaRespuesta");
                });

            // The second pass adds relationships now that Inspeccion is declared. Calling Entity
            // again on the same name extends the existing entity rather than redefining it.
            modelBuilder.Entity("ValnoTro.Data.Entities.Foto", b =>
                {
                    // IsRequired makes InspeccionId non-optional. Cascade means deleting an
                    // Inspeccion also deletes its Fotos rows, so photos cannot outlive their
                    // inspection.
                    b.HasOne("ValnoTro.Data.Entities.Inspeccion", "Inspeccion")
                        .WithMany("FotosInspeccion")
                        .HasForeignKey("InspeccionId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Names the reference navigation from Foto back to its Inspeccion, matching
                    // the relationship declared above.
                    b.Navigation("Inspeccion");
                });

            modelBuilder.Entity("ValnoTro.Data.Entities.PreguntaRespuesta", b =>
                {
                    // Same rule as for Fotos: each answer must belong to an inspection, and
                    // deleting the inspection removes its answers.
                    b.HasOne("ValnoTro.Data.Entities.Inspeccion", "Inspeccion")
                        .WithMany("PreguntaRespuestas")
                        .HasForeignKey("InspeccionId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Inspeccion");
                });

            // Declares the two collection navigations on Inspeccion that the WithMany calls above
            // point to, one for photos and one for answers.
            modelBuilder.Entity("ValnoTro.Data.Entities.Inspeccion", b =>
                {
                    b.Navigation("FotosInspeccion");

                    b.Navigation("PreguntaRespuestas");
                });
#pragma warning restore 612, 618
        }
    }
}
