/*
 * Loads the document list for one scope and exposes it to a bound view. The constructor stores the
 * mode and the scope type, then starts populateDocuments without awaiting it. That method shows
 * the app-wide loading indicator and fills DocumentsPlaceholder, from DocumentServiceManager when
 * online and connected or from the local DocumentPlaceholderRepository when offline, then hides
 * the indicator. The list setter raises a property change, so the view refreshes when the list is
 * replaced.
 */
using AlnoVik.MvvM.Models;
using AlnoVik.ServiceManager;
using GalaSoft.MvvmLight;
using Plugin.Connectivity;
using System.Collections.Generic;
using Xamarin.Forms;

namespace AlnoVik.MvvM.ViewModels
{
    public class DocumentPlaceholderViewModel:ViewModelBase
    {

        public int PWo { get; set; }
        public bool _Is_Online_Mode { get; set; }
        List<DocumentPlaceholderModel> _DocumentsPlaceholder { get; set; }
        public List<DocumentPlaceholderModel> DocumentsPlaceholder
        {
            get
            {
                return _DocumentsPlaceholder;
            }

            set
            {
                _DocumentsPlaceholder = value;
                RaisePropertyChanged(() => DocumentsPlaceholder);
            }
        }

        public string _Type;
          bool _isLoading;
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }

            set
            {
                _isLoading = value;
                RaisePropertyChanged(() => IsLoading);
            }
        }

        /// <summary>
        /// Each read creates a new Command that wraps NavigateToAddDocumentAsync.
        /// </summary>
        public Command RedirctToAddDocument
        {
            get => new Command(() => { NavigateToAddDocumentAsync(); });
        }

        private async void NavigateToAddDocumentAsync()
        {
        }

        /// <summary>
        /// Returns before an online load completes, because populateDocuments is async void;
        /// bindings receive the result through the DocumentsPlaceholder change notification.
        /// </summary>
        public DocumentPlaceholderViewModel(int? pwoId, int? masterMissionId, int? siteId, int? companyId, int? companyContactId , bool  Is_Online_Mode, string Type)
        {
            _Type = Type;
            _Is_Online_Mode = Is_Online_Mode;
            populateDocuments(pwoId, masterMissionId,siteId, companyId, companyContactId);

        }

        async void populateDocuments(int? pwoId, int? masterMissionId, int? siteId, int? companyId, int? companyContactId)
        {
            App.ShowLoading();
            var documentRep = new DocumentPlaceholderRepository();
            if (_Is_Online_Mode)
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    // With no connection the user is alerted and DocumentsPlaceholder keeps its
                    // previous value, which is null on the first load; the loading indicator is
                    // still hidden below.
                    await Application.Current.MainPage.DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.NoInternetConnection, Resx.AppResources.OK);
                }
                else
                {
                    // Only the "Wo" scope filters by work order; any other type sends 0 as the
                    // work order id, e.g. _Type "Site" passes 0 while the other ids pass
                    // unchanged.
                    DocumentsPlaceholder = await DocumentServiceManager.GetWoDocuments(_Type == "Wo" ? pwoId : 0, masterMissionId, siteId, companyId, companyContactId);
                }
            }
            else
            {

                if (DocumentsPlaceholder == null)
                    DocumentsPlaceholder = new List<DocumentPlaceholderModel>();

                // Offline rows must match both the work order id and a Scope_Name equal to _Type.
                DocumentsPlaceholder = documentRep.searchFor(x => x.PWO_ID == pwoId && x.Scope_Name == _Type);

            }
            App.HideLoading();
        }
    }
}
