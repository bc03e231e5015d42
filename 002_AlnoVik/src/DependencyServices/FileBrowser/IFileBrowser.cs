namespace AlnoVik.DependencyServices.FileBrowser
{
    /// <summary>
    /// Implemented per platform. OpenDialog answers with the message "ChooseFile"; Openfile
    /// throws when the file cannot be shown.
    /// </summary>
    public interface IFileBrowser
    {
        void OpenDialog();
        void Openfile(string filePath);
    }
}
