/*
 * Shows one document's metadata in labels and opens its link in the system browser when the user
 * taps it. The full constructor fills every label, and RedirctToLink later reads the Link property
 * set there.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AlnoVik.Resx;
using AlnoVik.Helpers;
using AlnoVik.Enums;

namespace AlnoVik.MvvM.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentInfo : ContentPage, IDisposable
    {
        /// <summary>
        /// Builds only the UI; DocumentId is not used and no label is filled.
        /// </summary>
        public DocumentInfo(int DocumentId)
        {
            InitializeComponent();
        }

        public DocumentInfo(int DocumentId, string _FileName, string _DocumentLink, int _Version, int _Edition, string _UploadBy, string _UploadDate, string _SendBy, string _SendDate, bool _Is_Link, string _SendTo, double _FileSize)
        {
            App.ShowLoading();
            InitializeComponent();
            // The link label is hidden for non-link documents, but Link is still stored below.
            if (!_Is_Link)
            {
                DocumentLink.IsVisible = false;
            }
            FileName.Text = _FileName;
            DocumentLink.Text = "Click here";
            Version.Text = _Version.ToString();
            // An edition of -1 becomes "N/A" ("-1".Replace gives "N/A"); any other number shows as
            // is.
            Edition.Text = (_Edition == -1) ? (_Edition.ToString().Replace("-1", "N/A")) : _Edition.ToString();
            
            UploadBy.Text = _UploadBy;
            UploadDate.Text = _UploadDate;

            SendBy.Text = _SendBy;
            // _SendDate must not be null because its Length is read; an empty string shows the
            // not-sent text.
            SendDate.Text = (_SendDate.Length > 0) ? _SendDate : AppResources.NotSentYet;
            SendTo.Text = _SendTo;
            Link = _DocumentLink;
            
            FileSizeLbl.Text = DocumentHelper.FormatBytes(_FileSize);
            
            App.HideLoading();
            AlnoVik.Configuration.AppSetting.CurrentHelpAction = HelpAction.Documentinfo;
        }

        public async void RedirctToLink(object sender, EventArgs e)
        {
            // Only absolute, well-formed URIs are opened; a relative value such as "docs/a.pdf"
            // fails and shows the invalid-link alert.
            bool IsValid = Uri.IsWellFormedUriString(Link, UriKind.Absolute);
            if (IsValid)
            {
                Device.OpenUri(new Uri(Link));
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.InvalidYUL, AppResources.OK);
            }
        }

        public string Link { get; set; }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
