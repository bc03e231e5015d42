namespace AlnoVik.MvvM.ViewModels
{
    /// <summary>
    /// Document upload ViewModel.
    /// </summary>
    public class UploadDocumentViewModel : GalaSoft.MvvmLight.ViewModelBase
    {

        private string _documentEdition { get; set; }
        /// <summary>
        /// Gets or sets the document edition.
        /// </summary>
        /// <value>The document edition.</value>
        public string DocumentEdition
        {
            get { return _documentEdition; }
            set
            {
                _documentEdition = value;
                // IsVisible is derived from DocumentEdition, so its change is raised here.
                RaisePropertyChanged(() => this.IsVisible);
            }
        }

        private string _documentDescription { get; set; }
        /// <summary>
        /// Gets or sets the document description.
        /// </summary>
        /// <value>The document description.</value>
        public string DocumentDescription
        {
            get { return _documentDescription; }
            set
            {
                // Raises no change notification, so bindings only see values set before they read
                // it.
                _documentDescription = value;
            }
        }


        private byte[] _fileBytes { get; set; }
        /// <summary>
        /// Gets or sets the file bytes.
        /// </summary>
        /// <value>The file bytes.</value>
        public byte[] FileBytes
        {
            get { return _fileBytes; }
            set
            {
                _fileBytes = value;
            }
        }

        private bool _isFile { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether a file is selected.
        /// </summary>
        /// <value><c>true</c> if a file is selected; otherwise, <c>false</c>.</value>
        public bool IsFile
        {
            get { return _isFile; }
            set
            {
                _isFile = value;
            }
        }

        private int PWO_ID { get; set; }
        private int SR_Doc_Def_Id { get; set; }
        private int SR_Document_Id { get; set; }
        private int version { get; set; }

        public Xamarin.Forms.Command UploadDocument
        {
            get
            {
                return new Xamarin.Forms.Command(() =>
                {
                });
            }
        }

        public bool IsVisible
        {
            get
            {
                int docNo = 0;
                // This is true only when the edition parses as an int. For example, "3" and " 3 "
                // give true, while "3a", "", null and "2147483648" give false.
                return int.TryParse(DocumentEdition, out docNo);
            }
        }


        public UploadDocumentViewModel()
        {

        }

    }

}
