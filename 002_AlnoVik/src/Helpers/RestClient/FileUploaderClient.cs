namespace AlnoVik.Helpers.RestClient
{
    /// <summary>
    /// Uploader for file versions through the given server method.
    /// </summary>
    public class FileUploaderClient
    {
        public FileUploaderClient(string callBackMethod)
        {
            CallBackMethod = callBackMethod;
        }

        public string CallBackMethod { get; }
    }
}
