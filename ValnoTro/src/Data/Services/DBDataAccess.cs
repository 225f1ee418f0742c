/*
 * Generic data access over one ValnoTroContext per instance: the constructor creates and migrates
 * the context, the CRUD methods work on the set for T and save at once, and the custom queries use
 * fixed sets whatever T is. The context tracks what it loads, so entities returned by GetByID,
 * GetInspeccion or the other custom queries stay attached and a later SaveChangesAsync on this
 * instance also writes their edits. GetAll is the only read that uses AsNoTracking.
 */
using Microsoft.EntityFrameworkCore;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValnoTro.Data.Entities;

namespace ValnoTro.Data.Services
{
    public class DBDataAccess<T> where T : class
    {
        private readonly ValnoTroContext _context;
        readonly DatabaseHelper<ValnoTroContext> _dbHelper = new DatabaseHelper<ValnoTroContext>();

        public DBDataAccess()
        {
            // Each new instance builds its own context and runs Migrate again.
            _context = _dbHelper.CreateContext();
        }

        //BASIC CRUD

        public virtual async Task<int> Count() => await _context.Set<T>().CountAsync();

        /// <summary>
        /// Rows as stored now: other contexts may have changed rows this one read before.
        /// </summary>
        public virtual async Task<List<T>> GetAll() => await _context.Set<T>().AsNoTracking().ToListAsync();

        /// <summary>
        /// FindAsync returns an entity this context already tracks before querying the database.
        /// </summary>
        public virtual async Task<T> GetByID(long id) => await _context.Set<T>().FindAsync(id);

        public virtual async Task<T> Add(T data)
        {
            // Once saved, the database-generated key is written back into data, which is then
            // returned.
            await _context.Set<T>().AddAsync(data);
            await _context.SaveChangesAsync();
            return data;
        }

        public virtual async Task<T> Update(T data)
        {
            // Update attaches data and the entities it reaches, marking keyed ones as modified, so
            // every column of them is written.
            _context.Set<T>().Update(data);
            await _context.SaveChangesAsync();
            return data;
        }
        

        public virtual async Task<bool> Delete(long id)
        {
            // A missing id returns false without calling SaveChangesAsync.
            var item = await GetByID(id);
            if (item == null)
                return false;
            _context.Set<T>().Remove(item);

            await _context.SaveChangesAsync();
            return true;
        }

        public virtual async Task<bool> DeleteAll()
        {
            // Loads every row before removing it; an empty table still returns true.
            var items = await _context.Set<T>().ToListAsync();
            _context.Set<T>().RemoveRange(items);

            await _context.SaveChangesAsync();
            return true;
        }

        public virtual async Task<bool> AddAll(IEnumerable<T> Collection)
        {
            // An empty collection saves nothing and still returns true.
            _context.Set<T>().AddRange(Collection);
            await _context.SaveChangesAsync();
            return true;
        }

        //VALNOTRO CUSTOM 
        public virtual async Task<List<PreguntaFormulario>> GetByIDFormulario(long IdFormulario) => await _context.PreguntaFormularios.Where(x => x.IdFormulario == IdFormulario).OrderBy(x=>x.Orden).ToListAsync();
        /// <summary>
        /// Matches on TipoFormularioID, not Id, and returns null when no form matches.
        /// </summary>
        public virtual Formulario GetFormulario(long IdFormulario) => _context.Formularios.FirstOrDefault(x => x.TipoFormularioID == IdFormulario);

        public List<Foto> GetFotosByInspeccion(long IdInspeccion) => _context.Fotos.Where(x => x.InspeccionId == IdInspeccion).ToList();

        /// <summary>
        /// Only Inspeccion.Id is read from the argument; answers and photos are loaded with it.
        /// </summary>
        public async Task<Inspeccion> GetInspeccion(Inspeccion Inspeccion) => await _context.Inspecciones.Where(y => y.Id == Inspeccion.Id).Include(m => m.PreguntaRespuestas).Include(x=>x.FotosInspeccion).FirstOrDefaultAsync();

        public async Task<bool> EliminarInspeccion(Inspeccion Inspeccion)
        {
            // Loading the answers and photos first lets EF Core delete those tracked children
            // along with the inspection under its cascade rule for required foreign keys.
            var insInDb = await GetInspeccion(Inspeccion);

            _context.Inspecciones.Remove(insInDb);
            await _context.SaveChangesAsync();
            return true;
        }

        /// <summary>
        /// Inspections with InspeccionSincronizada false, with their answers and photos.
        /// </summary>
        public async Task<List<Inspeccion>> GetInspeccionSinSincronizar() => await _context.Inspecciones.Where(y => !y.InspeccionSincronizada).Include(m => m.PreguntaRespuestas).Include(x => x.FotosInspeccion).ToListAsync();

        /// <summary>
        /// Both sides are lowered before comparing, so "Color" matches a stored "COLOR"; rows with
        /// a null or empty TipoPregunta are left out, and the result is sorted by
        /// OpcionDescripcion.
        /// </summary>
        public virtual async Task<List<CatalogoGeneral>> GetCatalogosByTipoPregunta(string NombreTipoPregunta) => await _context.CatalogosGenerales.Where(x => !string.IsNullOrEmpty(x.TipoPregunta) && x.TipoPregunta.ToLower().Equals(NombreTipoPregunta.ToLower()))?.OrderBy(z => z.OpcionDescripcion).ToListAsync();


        /// <summary>
        /// Only f.FotoId is used; returns null when no photo has it.
        /// </summary>
        public virtual Foto GetFoto(Foto f) => _context.Fotos.FirstOrDefault(x => x.FotoId == f.FotoId);

     
    }
}
