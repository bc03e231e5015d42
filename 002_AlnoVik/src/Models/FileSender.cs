namespace AlnoVik.Models
{
    /// <summary>
    /// Sender type of the "ChooseFile" message that the platform file browser sends.
    /// </summary>
    public class FileSender
    {
    }
}
