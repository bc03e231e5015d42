namespace AlnoVik.DependencyServices.ReadFile
{
    /// <summary>
    /// Implemented per platform: the file's bytes, or null when it cannot be read.
    /// </summary>
    public interface ILoadFile
    {
        byte[] LoadFile(string filePath);
    }
}
