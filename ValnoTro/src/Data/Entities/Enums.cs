namespace ValnoTro.Data.Entities
{
    public static class Enums
    {
        /// <summary>
        /// Stage ids stored in Inspeccion.IdEtapa; an offline save keeps 0.
        /// </summary>
        public enum EtapaInspeccion : long
        {
            Progreso = 3,
            Final = 4
        }
    }
}
