namespace ValnoTro.Service
{
    /// <summary>
    /// Implemented by each platform head: the image at the path, compressed for upload.
    /// </summary>
    public interface ICompressImages
    {
        byte[] CompressImage(string path);
    }
}
