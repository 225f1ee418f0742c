using ValnoTro.Data.Entities;

namespace ValnoTro.Service
{
    /// <summary>
    /// Implemented by each platform head: uploads run in a background service that Stop ends.
    /// </summary>
    public interface IUploadDataService
    {
        void SincronizarInspeccion(Inspeccion Inspeccion);
        void SincronizarFotoIndividual(Foto FotoAEnviar);
        void Stop();
    }
}
