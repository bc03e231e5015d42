/*
 * Shows the document list for a work order, project or site and runs the action the user picks for
 * a document: view info, upload, submit, download, open a link or acknowledge. Each appearance
 * builds a fresh DocumentPlaceholderViewModel from the ids held on the page. Selecting a row
 * builds a menu from that document's fields with DocumentOptions, then sends the chosen label to a
 * handler. In online mode with a connection, handlers call DocumentServiceManager or the download
 * service; otherwise they write a WOSyncLog entry and a queued row to local SQLite repositories.
 * Downloads finish through a MessagingCenter message that saves the file, records it locally and
 * posts a notification.
 */
using AlnoVik.DependencyServices.FileBrowser;
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.Enums;
using AlnoVik.Helpers;
using AlnoVik.MvvM.Models;
using AlnoVik.MvvM.ViewModels;
using AlnoVik.ServiceManager;
using AlnoVik.Sync;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Net.Http;
using Xamarin.Forms;
using Plugin.Connectivity;
using AlnoVik.Resx;
using AlnoVik.Configuration;
using Xamarin.Forms.Xaml;
using Plugin.Media.Abstractions;
using System.IO;
using System.Linq;

namespace AlnoVik.MvvM.Views
{
    public partial class DocumentPlaceholder : ContentPage
    {
        #region Observable Parameters
        /// <summary>
        /// The constructors turn every null id into 0, so 0 means "absent" for these values;
        /// OnAppearing passes a zero contact id to the view model as null.
        /// </summary>
        public int Pwo { get; set; }
        public string PWO_Ref { get; set; }
        public int _masterMissionId { get; set; }
        public int _siteId { get; set; }
        public int _companyId { get; set; }
        public int _companyContactId { get; set; }
        /// <summary>
        /// Holds the DocType text; "Wo", "Project" and "Site" pick the title, and only "Wo" shows
        /// the add button.
        /// </summary>
        public string _Type { get; set; }
        /// <summary>
        /// Compared with eSubcoInternalStatus values; Assigned or RejectedByTech blocks adding and
        /// uploading documents.
        /// </summary>
        public string _Internal_Status { get; set; }

        #endregion
        /// <summary>
        /// Of the two constructors, only this one takes the online flag from the caller and sets
        /// the help context and PWO_Ref.
        /// </summary>
        public DocumentPlaceholder(int? pwoId, string PWO_Ref, int? masterMissionId, int? siteId, int? companyId, int? companyContactId, string DocType, string Internal_Status, Boolean Is_Online_Mode)
        {
            _Is_Online_Mode = true;
            AppSetting.CurrentHelpAction = HelpAction.DocumentWOLevel;

            NavigationPage.SetBackButtonTitle(this, AppResources.BackButton);
            this.PWO_Ref = PWO_Ref;
            _Is_Online_Mode = Is_Online_Mode;
            _Type = DocType;
            _masterMissionId = masterMissionId == null ? 0 : masterMissionId.Value;
            _companyId = companyId == null ? 0 : companyId.Value;
            _companyContactId = companyContactId == null ? 0 : companyContactId.Value;
            _siteId = siteId == null ? 0 : siteId.Value;
            Pwo = pwoId == null ? 0 : pwoId.Value;
            _Internal_Status = Internal_Status;
            // Must run before the title switch and the DocumentList and btnAddDocument wiring,
            // because those XAML-named controls are created here.
            InitializeComponent();
            if (DocType != null)
            {
                switch (DocType)
                {
                    case "Wo":
                        Title = AppResources.WO_Documents;
                        break;

                    case "Project":
                        Title = AppResources.Project_Documents;
                        break;

                    case "Site":
                        Title = AppResources.Site_Documents;
                        break;

                    default:
                        break;
                }
            }

            // These flags gate the Display*Button helpers only; DocumentOptions, which builds the
            // row menu, does not read the upload and submit flags.
            ShowACKButton = false;
            ShowSubmitButton = false;
            ShowUploadButton = false;
            DocumentList.ItemSelected += DocumentList_ItemSelected;
            btnAddDocument.Clicked += BtnAddDocument_Clicked;

            // Subscribes once: the first "UploadDocumentRefresh" message reloads the list through
            // OnAppearing and then removes the subscription, so later messages are ignored unless
            // the page subscribes again.
            MessagingCenter.Subscribe<string, string>(this, "UploadDocumentRefresh", (DocumentSender, _Result) =>
            {
                OnAppearing();
                MessagingCenter.Unsubscribe<string, string>(this, "UploadDocumentRefresh");
            });              
      
        }


        /// <summary>
        /// Chosen at construction and passed on to the view model and to every page opened from
        /// here; when false, submit is queued locally and download only opens files saved earlier.
        /// </summary>
        public bool _Is_Online_Mode;
        /// <summary>
        /// Reloads by calling OnAppearing. Because OnAppearing posts the BindingContext change to
        /// the main thread, IsRefreshing can go back to false before the new view model is bound.
        /// </summary>
        public void DocumentList_Refreshing(object sender, EventArgs e)
        {
            DocumentList.IsRefreshing = true;

            OnAppearing();
            DocumentList.IsRefreshing = false;
        }

        /// <summary>
        /// Always starts in online mode. PWO_Ref is not assigned here, so it stays null for pages
        /// built this way, and the help context is left as it was.
        /// </summary>
        public DocumentPlaceholder(int? pwoId, string PWO_Ref, int? masterMissionId, int? siteId, int? companyId, int? companyContactId, string DocType, string Internal_Status)
        {
            _Is_Online_Mode = true;
            _Type = DocType;
            _masterMissionId = masterMissionId == null ? 0 : masterMissionId.Value;
            _companyId = companyId == null ? 0 : companyId.Value;
            _companyContactId = companyContactId == null ? 0 : companyContactId.Value;
            _siteId = siteId == null ? 0 : siteId.Value;
            Pwo = pwoId == null ? 0 : pwoId.Value;
            _Internal_Status = Internal_Status;
            InitializeComponent();
            if (DocType != null)
            {
                switch (DocType)
                {
                    case "Wo":
                        Title = AppResources.WO_Documents;
                        break;

                    case "Project":
                        Title = AppResources.Project_Documents;
                        break;

                    case "Site":
                        Title = AppResources.Site_Documents;
                        break;

                    default:
                        break;
                }
            }
            ShowACKButton = false;
            ShowSubmitButton = false;
            ShowUploadButton = false;
            DocumentList.ItemSelected += DocumentList_ItemSelected;
            btnAddDocument.Clicked += BtnAddDocument_Clicked;
            NavigationPage.SetBackButtonTitle(this, AppResources.BackButton);
            // Same one-shot refresh subscription as the other constructor: the first message
            // reloads and then unsubscribes.
            MessagingCenter.Subscribe<string, string>(this, "UploadDocumentRefresh", (DocumentSender, _Result) =>
            {
                OnAppearing();
                MessagingCenter.Unsubscribe<string, string>(this, "UploadDocumentRefresh");
            });
        }



        /// <summary>
        /// Runs on every appearance, including calls from the refresh handler and the upload
        /// message, so the list is rebuilt from the view model each time rather than updated in
        /// place.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            DocumentPlaceholderViewModel vm;
            if (_companyContactId == 0)
                vm = new DocumentPlaceholderViewModel(Pwo, _masterMissionId, _siteId, _companyId, null, _Is_Online_Mode, _Type);
            else
                vm = new DocumentPlaceholderViewModel(Pwo, _masterMissionId, _siteId, _companyId, _companyContactId, _Is_Online_Mode
                    , _Type);

            // Posted to the main thread because OnAppearing is also called from the
            // MessagingCenter callback.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => BindingContext = vm);

            // Adding a document goes to AddMiscellaneous with the work order id, so the button is
            // offered only on work-order lists.
            if (_Type == "Wo")
                btnAddDocument.IsVisible = true;
            else
                btnAddDocument.IsVisible = false;
        }


        #region UI Events
        /// <summary>
        /// Same status gate as the upload action: a work order still Assigned or RejectedByTech
        /// gets an alert instead of the add page.
        /// </summary>
        private async void BtnAddDocument_Clicked(object sender, EventArgs e)
        {
            if (_Internal_Status == eSubcoInternalStatus.Assigned || _Internal_Status == eSubcoInternalStatus.RejectedByTech)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.WO_NotAccepted, AppResources.OK);
            }
            else
            {
                await Navigation.PushAsync(new AddMiscellaneous(Pwo, PWO_Ref, _Is_Online_Mode));
            }
        }
        public  bool ShowUploadButton { get; set; }
        public  bool ShowSubmitButton { get; set; }
        public  bool ShowACKButton { get; set; }

        private async void DocumentList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {        
            // Clearing SelectedItem at the end of this handler raises ItemSelected again with
            // null; this return stops that second call from running.
            if (((ListView)sender).SelectedItem == null)
                return;
            var DocumentSelected = e.SelectedItem as DocumentPlaceholderModel;
            // The menu is built from this document's own field values, so each row can offer a
            // different set of actions.
            var ActionsAvailable = DocumentOptions(DocumentSelected.Enable, DocumentSelected.SR_Document_Approval_Status_Id, DocumentSelected.Is_Submitted_By_Subco,
                DocumentSelected.Is_Link, DocumentSelected.version, DocumentSelected.ACK_Date, DocumentSelected.SR_Document_Version_ID,
                DocumentSelected.Group_Id);

            // Returns the tapped label, the Cancel label, or null if the sheet is dismissed; only
            // labels found in the dictionary below do anything.
            string action = await DisplayActionSheet(AppResources.DocumentOperations, AppResources.Cancel, null, ActionsAvailable);

            if (action != null)
            {
                // Keys are the same localized strings DocumentOptions put in the sheet, so a label
                // maps to its handler only while both use the same AppResources values.
                var actions = new Dictionary<string, Action>()
                {
                    {AppResources.OpenLink , () => OpenLinkAsync( DocumentSelected.Document_Path,DocumentSelected.SR_Document_Version_ID) },
                    {AppResources.SubmitToNokia, () => SubmitToNokiaAsync(DocumentSelected)},
                    {AppResources.Info, () =>  NavigateToInfoAsync(DocumentSelected.SR_Document_Id)},
                    {AppResources.Upload, () => NavigateToUploadDocumentAsync(DocumentSelected)},
                    {AppResources.Acknowledge, () => AcknowledgeAsync(DocumentSelected) },
                    {AppResources.Download, () => DownloadAsync(DocumentSelected) }
                };

                if (actions.TryGetValue(action, out Action actionHandler))
                {
                    // Each handler is async void, so this starts the action and continues without
                    // waiting; the selection is cleared while the action may still be running.
                    actionHandler.Invoke();
                }
            }

            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// Forwards the version, id, size and name that DownLoadDocument uses both to match a
        /// cached copy and to fill the new download row.
        /// </summary>
        private void DownloadAsync(DocumentPlaceholderModel DocumentSelected)
        {            
           DownLoadDocument(DocumentSelected.SR_Document_Version_ID, DocumentSelected.SR_Document_Id, DocumentSelected.version, DocumentSelected.FileSize, DocumentSelected.Document_Name);
        }

        /// <summary>
        /// With no connection, the acknowledgement is kept locally as a sync-log entry plus a
        /// DocumentAcknowldgeModel row keyed by document, subco document and work order. With a
        /// connection it goes straight to the service using the current user's ids.
        /// </summary>
        private async void AcknowledgeAsync(DocumentPlaceholderModel DocumentSelected)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                var syncLog = new WOSyncLog()
                {
                    PWO_Id = Pwo,
                    CurrentAction = ePWOActions.DocumentAcknowldge,
                    PWO_Ref = PWO_Ref
                };
                // The sync log is saved before the queued row is inserted, and both use the page's
                // work order id and reference.
                await SyncLogBase.SaveLog(syncLog);
                var _DocumentAcknowldgeRepository = new DocumentAcknowldgeRepository();
                _DocumentAcknowldgeRepository.insertData(new DocumentAcknowldgeModel()
                {
                    SrDocumentId = DocumentSelected.SR_Document_Id,
                    Sr_Doc_Subco_Id = DocumentSelected.Sr_Doc_Subco_Id,
                    Pwo_id = DocumentSelected.PWO_ID
                });
            }
            else
            {
                AcknowledgeDocument(CurrentUser.UserId,
                     DocumentSelected.Sr_Doc_Subco_Id,
                     Convert.ToInt32(CurrentUser.CompanyId));
            }
        }

        /// <summary>
        /// Sends the submission only when the page is in online mode and a connection exists; in
        /// every other case the submission is queued locally.
        /// </summary>
        private async void SubmitToNokiaAsync(DocumentPlaceholderModel DocumentSelected)
        {          

            if (_Is_Online_Mode && CrossConnectivity.Current.IsConnected)
            {
                SubmitDocument(DocumentSelected.SR_Document_Version_ID);
            }
            else
            {
                var syncLog = new WOSyncLog()
                {
                    PWO_Id = Pwo,
                    CurrentAction = ePWOActions.DocumentSubmit,
                    PWO_Ref = PWO_Ref
                };
                await SyncLogBase.SaveLog(syncLog);
                var _DocumentSubmitRepository = new DocumentSubmitRepository();
                // Deletes any queued submit row for this placeholder before inserting the new one,
                // so this path keeps at most one pending submission per placeholder.
                var doc = _DocumentSubmitRepository.searchFor(db => db.DocumentPlaceholderModel_Id == DocumentSelected.Id).FirstOrDefault();
                if (doc != null)
                {
                    await _DocumentSubmitRepository.deleteDataAsync(doc);
                }
                _DocumentSubmitRepository.insertData(new DocumentSubmit_Table()
                {
                    SR_Document_Version_ID = DocumentSelected.SR_Document_Version_ID,
                    DocumentPlaceholderModel_Id = DocumentSelected.Id,
                    PWO_ID = Pwo
                });
                var _DocumentPlaceholderRepository = new DocumentPlaceholderRepository();
                var docPlaceHolder = _DocumentPlaceholderRepository.searchFor(db => db.Id == DocumentSelected.Id).FirstOrDefault();
                if (docPlaceHolder != null)
                {
                    // Sets the local placeholder to approval status 1 with Is_Submitted_By_Subco
                    // 1; DocumentOptions offers submit only when that flag is not "1", so the
                    // rebuilt list drops the submit action for this document.
                    docPlaceHolder.SR_Document_Approval_Status_Id = 1;
                    docPlaceHolder.Is_Submitted_By_Subco = 1;
                    await _DocumentPlaceholderRepository.editDataAsync(docPlaceHolder);
                }
                // Rebinds directly instead of through OnAppearing, so the add button visibility is
                // not recomputed here.
                if (_companyContactId == 0)
                    BindingContext = new DocumentPlaceholderViewModel(Pwo, _masterMissionId, _siteId, _companyId, null, _Is_Online_Mode, _Type);
                else
                    BindingContext = new DocumentPlaceholderViewModel(Pwo, _masterMissionId, _siteId, _companyId, _companyContactId, _Is_Online_Mode, _Type);

            }
        }

        /// <summary>
        /// Needs an absolute, well-formed URI and a non-zero version id; otherwise the user is told
        /// the link is invalid.
        /// </summary>
        private async void OpenLinkAsync(string Path, int SR_Document_Version_ID)
        {
            if (Uri.IsWellFormedUriString(Path, UriKind.Absolute) && SR_Document_Version_ID != 0)
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    // With a connection, the service call for this version is awaited first; the
                    // link is then opened whether or not the device is connected.
                    await DocumentServiceManager.DownloadDocument(SR_Document_Version_ID);
                }
                Device.OpenUri(new Uri(Path));
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.InvalidYUL, AppResources.OK);
            }

        }

        /// <summary>
        /// Opens UploadDocument with the page ids and the selected document's definition, id,
        /// version, offline flag and local row id, unless the work order's status blocks changes.
        /// </summary>
        private async void NavigateToUploadDocumentAsync(DocumentPlaceholderModel DocumentSelected)
        {
            if (_Internal_Status == eSubcoInternalStatus.Assigned || _Internal_Status == eSubcoInternalStatus.RejectedByTech)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.WO_NotAccepted, AppResources.OK);
            }
            else
            {
                await Navigation.PushAsync(new UploadDocument(Pwo,
                   PWO_Ref,
                   DocumentSelected.SR_Doc_Def_Id,
                   DocumentSelected.SR_Document_Id,
                   DocumentSelected.version,
                   _Type,
                   _masterMissionId,
                   _siteId,
                   _companyId,
                   _companyContactId,
                   _Internal_Status,
                   DocumentSelected.SavedOffline,
                   DocumentSelected.Id,
                   _Is_Online_Mode));
            }
        }
        /// <summary>
        /// Opens the info list for one document id and passes the page's online flag through.
        /// </summary>
        private async void NavigateToInfoAsync(int sR_Document_Id)
        {
            await Navigation.PushAsync(new DocumentInfoList(sR_Document_Id, _Is_Online_Mode));
        }
        #endregion
        #region WS Call
        /// <summary>
        /// submit the document version
        /// </summary>
        private async void SubmitDocument(int documentVersionId)
        {
            // The service reply is a string; it is tested for "not assigned" text before being
            // treated as a number.
            var isSubmitted = await DocumentServiceManager.SubmitDocument(documentVersionId, Pwo);
            if (isSubmitted.ToLower().Contains("not assigned"))
            {
                // A "not assigned" reply removes this work order from the offline store before the
                // user is told the technician is not assigned.
                await OfflineDBDataManager.DeleteWorkOrderFromOffline(Pwo, 1);
                App.HideLoading();
                await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.TechNotAssigned, AppResources.OK);
            }
            else if (Int32.Parse(isSubmitted) > 0)
            {
                // A positive number means success: the list is rebound so the document's new state
                // is shown.
                if (_companyContactId == 0)
                    BindingContext = new DocumentPlaceholderViewModel(Pwo, _masterMissionId, _siteId, _companyId, null, _Is_Online_Mode, _Type);
                else
                    BindingContext = new DocumentPlaceholderViewModel(Pwo, _masterMissionId, _siteId, _companyId, _companyContactId, _Is_Online_Mode, _Type);

                App.HideLoading();
                await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.SubmittedSuccessfully, AppResources.OK);
            }
            else
            {
                App.HideLoading();
                await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.CannotSubmitDocument, AppResources.OK);
            }
        }
        #endregion
        #region Conditions And Top Actions for List
        /// <summary>
        /// check if the document is enabled and document status is not Applied to show upload Button
        /// </summary>
        public string DisplayUploadButton(object Enable, object DocStatus)
        {
            // Only "0" or "false" in any letter case counts as disabled; any other text, including
            // an empty string, counts as enabled.
            var enable = Convert.ToString(Enable) == "0" || Convert.ToString(Enable).ToLower() == "false" ? false : true;
            // Upload is hidden when the status id text is "5".
            var isapplyed = DocStatus.ToString() != 5.ToString();
            if (enable && isapplyed && ShowUploadButton)
            {
                return "Upload";
            }
            return null;
        }
        /// <summary>
        /// check if is-Submit in Subco table is false and document status is Assigned to show submit Button
        /// </summary>
        public string DisplaySubmitButton(object Is_Submitted_By_Subco, object DocStatus)
        {

            bool isSubmitted = false;
            // bool.TryParse accepts only "True" or "False" text in any case; any other value, such
            // as "1", leaves isSubmitted false.
            bool.TryParse(Is_Submitted_By_Subco.ToString(), out isSubmitted);
            // Submit is shown only for status id "1", when the document is not submitted and
            // ShowSubmitButton is set.
            var isAssigned = DocStatus.ToString() == 1.ToString();
           
            if (!isSubmitted && isAssigned && ShowSubmitButton)
            {
                return "Submit";
            }
            return null;
        }

        public string DisplayDownloadButton(object isLink, object Version)
        {
            // Download is for non-link documents whose version text is not "0"; for example isLink
            // false and version 3 gives "Download", while version 0 gives null.
            if (!Convert.ToBoolean(isLink) && Convert.ToString(Version).ToLower() != "0")
            {
                return "Download";
            }
            return null;
        }
        public string DisplayOpenLinkButton(object isLink, object Version)
        {
            // The mirror of the download check: link documents with a non-"0" version get "Open
            // Link", so at most one of the two labels is returned.
            if (Convert.ToBoolean(isLink) && Convert.ToString(Version).ToLower() != "0")
            {
                return "Open Link";
            }
            return null;
        }

        /// <summary>
        /// check if Ack Date is null and Sr-Document-Version_Id not equal to zero and 
        /// group_id not equals to 125 to show acknowledge Button
        /// </summary>
        public string DisplayAckButton(object ACK_Date, object SR_Document_Version_ID, object group_id)
        {
            var isDateExist = false;
            // Writes the shared ShowACKButton property on every call, so its value reflects the
            // last document checked.
            ShowACKButton = false; //To avoid  Exceptional empty ack state cases
            if (ACK_Date != null)
            {
                isDateExist = ShowACKButton = true;
            }

            
            var srDocumentVersionId = SR_Document_Version_ID.ToString();
            var groupId = "125";
            // Acknowledge needs no ack date, a version id whose text is neither empty nor "0", and
            // a group id other than 125; other cases return an empty string rather than null.
            if (!isDateExist && !string.IsNullOrEmpty(srDocumentVersionId) && srDocumentVersionId != "0" && !ShowACKButton && groupId != group_id.ToString())
            {
                return "Acknowledge";
            }
            return "";
        }
        /// <summary>
        /// Info always comes first, then Upload, the submit action, Download or Open Link, and
        /// Acknowledge, in that fixed order. Example: Enable 1, status 1, submitted 0, isLink
        /// false, version 2, ACK_Date null, version id 40, group 7 gives Info, Upload, submit,
        /// Download, Acknowledge.
        /// </summary>
        public string[] DocumentOptions(object Enable, object SrDocApprovalStatusId, object Is_Submitted_By_Subco, object isLink, object Version, object ACK_Date, object SR_Document_Version_ID, object group_id)
        {

            var actions = new List<string>();
            actions.Add(AppResources.Info);
            //check if the document is enabled and document status is not Applied to show upload Button
            var enable = Convert.ToString(Enable) == "0" || Convert.ToString(Enable).ToLower() == "false" ? false : true;
            // Status id 5 removes Upload; status id 1 together with a submitted flag other than
            // "1" adds the submit action, so a status-1 document that is still enabled gets both.
            var isapplyed = SrDocApprovalStatusId.ToString() != 5.ToString();
            if (enable && isapplyed)
            {
                actions.Add(AppResources.Upload);
            }

            //check if is-Submit in Subco table is false and document status is Assigned to show submit Button
            int isSubmitted_Int = Is_Submitted_By_Subco.ToString() == "1" ? 1 : 0;
            var isAssigned = SrDocApprovalStatusId.ToString() == 1.ToString();
            if (isSubmitted_Int == 0 && isAssigned)
            {
                actions.Add(AppResources.SubmitToNokia);
            }

            // isLink decides between Download and Open Link, and both also need a version whose
            // text is not "0".
            if (!Convert.ToBoolean(isLink) && Convert.ToString(Version).ToLower()!= "0")
            {
                actions.Add(AppResources.Download);
            }
            if (Convert.ToBoolean(isLink) && Convert.ToString(Version).ToLower() != "0")
            {
                actions.Add(AppResources.OpenLink);
            }

            // check if Ack Date is null and Sr-Document-Version_Id not equal to zero and 
            // group_id not equals to 125 to show acknowledge Button
            var isDateExist = false;
            // Same acknowledgement rule as DisplayAckButton, and it also overwrites ShowACKButton
            // for the page.
            ShowACKButton = false; //To avoid  Exceptional empty ack state cases
            if (ACK_Date != null)
            {
                isDateExist = ShowACKButton = true;
            }

            var srDocumentVersionId = SR_Document_Version_ID.ToString();
            var groupId = "125";
            if (!isDateExist && !string.IsNullOrEmpty(srDocumentVersionId) && srDocumentVersionId != "0" && !ShowACKButton && groupId != group_id.ToString())
            {
                actions.Add(AppResources.Acknowledge);
            }

            return actions.ToArray();
        }

        /// <summary>
        /// In online mode, a cached copy that matches version, document id, version id and name is
        /// opened at once; otherwise the user confirms the size and the file is fetched. In offline
        /// mode, only a copy saved earlier for that version id and document id can be opened.
        /// </summary>
        private async void DownLoadDocument(int SR_Document_Version_ID, int SR_Document_Id, int version, double FileSize, string Document_Name)
        {
            if (_Is_Online_Mode)
            {
                // Online mode without a connection only shows an alert, even when a cached copy
                // exists.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.NoInternetConnection, AppResources.OK);
                }
                else
                {
                    var _DocumentDwonloadTableRepository = new DocumentDwonloadTableRepository();
                    DocumentDwonloadTable _DocumentDwonloadOBJ;
                    _DocumentDwonloadOBJ = _DocumentDwonloadTableRepository.searchFor(st => st.version == version && st.SR_Document_Id == SR_Document_Id && st.SR_Document_Version_ID == SR_Document_Version_ID && st.Document_Name == Document_Name).FirstOrDefault();

                    if (_DocumentDwonloadOBJ != null && _DocumentDwonloadOBJ.FilePath != null)
                    {
                        FileBrowserBase.Openfile(_DocumentDwonloadOBJ.FilePath);
                    }
                    else
                    {
                        App.HideLoading();
                        // FileSize is formatted for the prompt, which shows the document name and
                        // size before anything is downloaded.
                        var size = DocumentHelper.FormatBytes(FileSize);

                        var answer = await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.DownloadAlertMsg + Document_Name + " ( " + size + ") ?", AppResources.Yes, AppResources.Cancel);
                        if (answer)
                        {
                            App.ShowLoading();
                            // Looks the row up again by name and document id only, so an earlier
                            // download of another version with the same name is also found; it is
                            // captured by the handler below.
                            _DocumentDwonloadOBJ = _DocumentDwonloadTableRepository.searchFor(st => st.Document_Name == Document_Name && st.SR_Document_Id == SR_Document_Id).FirstOrDefault();
                            var NotifyNum = new Random();
                            // A random id from 0 to 999 is shared by the "downloading"
                            // notification and the result notification for this file.
                            int num = NotifyNum.Next(1000);
                            // Subscribed before DownloadFile is called, so the completion message
                            // for this version id cannot arrive before the handler is in place.
                            MessagingCenter.Subscribe<string, DownloadDocumentObj>("Doc", "DownloadDocument" + SR_Document_Version_ID.ToString(), (sender, document) =>
                            {
                                if (document != null)
                                {
                                    string filePath;
                                    if (_DocumentDwonloadOBJ != null && _DocumentDwonloadOBJ.FilePath != null)
                                    {
                                        string FileName = document.file_name;
                                        string FileExtension = string.Empty;
                                        // Splits at the first dot only when it is not the first
                                        // character. Example: "report.v2.pdf" with PWO_Ref "W12"
                                        // becomes "report_W12.v2.pdf"; a name without a dot
                                        // becomes "name_W12" with no extension.
                                        if (document.file_name.IndexOf(".") > 0)
                                        {
                                            FileName = document.file_name.Substring(0, document.file_name.IndexOf("."));
                                            FileExtension = document.file_name.Substring(document.file_name.IndexOf("."));
                                        }

                                        FileName = FileName + "_" + PWO_Ref;

                                        // SaveFile also receives the work order reference and
                                        // document type, and the call blocks on its Result inside
                                        // the message handler.
                                        filePath = DependencyService.Get<AlnoVik.DependencyServices.Download.IDownload>().SaveFile(FileName + FileExtension, document.document_stream, PWO_Ref, _Type).Result;
                                    }
                                    else
                                    {
                                        string FileName = document.file_name;
                                        string FileExtension = string.Empty;
                                        if (document.file_name.IndexOf(".") > 0)
                                        {
                                            FileName = document.file_name.Substring(0, document.file_name.IndexOf("."));
                                            FileExtension = document.file_name.Substring(document.file_name.IndexOf("."));
                                        }

                                        FileName = FileName + "_" + PWO_Ref;

                                        filePath = DependencyService.Get<AlnoVik.DependencyServices.Download.IDownload>().SaveFile(FileName + FileExtension, document.document_stream, PWO_Ref, _Type).Result;

                                    }

                                    // SaveFile reports failure with the literal text "failure";
                                    // any other value is treated as the saved path and is stored
                                    // for later opening, online or offline.
                                    if (filePath != "failure")
                                    {
                                        // Adds a new row with the requested version, id, size and
                                        // name, so the exact-match lookup at the top of this
                                        // method finds it next time.
                                        _DocumentDwonloadTableRepository.insertData(new DocumentDwonloadTable()
                                        {
                                            SR_Document_Id = SR_Document_Id,
                                            SR_Document_Version_ID = SR_Document_Version_ID,
                                            FilePath = filePath,
                                            version = version,
                                            FileSize = FileSize,
                                            Document_Name = Document_Name
                                        });
                                        // The success notification carries the file path and is
                                        // posted on the main thread; the failure notification
                                        // passes false instead of a path.
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            ///////Notify in status Bar
                                            DependencyService.Get<AlnoVik.DependencyServices.Notification.INotification>().LocalNotification(AppResources.AttachmentDownloadedSuccess, Document_Name, num, filePath);
                                        });
                                    }
                                    else
                                    {
                                        DependencyService.Get<AlnoVik.DependencyServices.Notification.INotification>().LocalNotification(AppResources.AttachmentDownloadedFailuer, Document_Name, num, false);
                                    }
                                }

                                // Unsubscribes after the first message for this version, including
                                // a null document, so each download request handles one reply.
                                MessagingCenter.Unsubscribe<string, DownloadDocumentObj>("Doc", "DownloadDocument" + SR_Document_Version_ID.ToString());
                            });
                            DependencyService.Get<AlnoVik.DependencyServices.Notification.INotification>().LocalNotification(AppResources.downloading, Document_Name, num, true);

                            // Starts the download and then continues to the closing HideLoading,
                            // which runs after this call rather than when the completion message
                            // arrives.
                            DependencyService.Get<AlnoVik.DependencyServices.Download.IDownload>().DownloadFile(SR_Document_Version_ID);

                        }
                    }
                }
            }
            else
            {
                var _DocumentDwonloadTableRepository = new DocumentDwonloadTableRepository();
                // Offline lookup matches on version id and document id only, not on name or
                // version number.
                var document = _DocumentDwonloadTableRepository.searchFor(db => db.SR_Document_Version_ID == SR_Document_Version_ID && db.SR_Document_Id == SR_Document_Id).FirstOrDefault();
                if (document != null && document.FilePath != null)
                {
                    FileBrowserBase.Openfile(document.FilePath);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.AttachmentNotOffline, AppResources.OK);
                }
            }
            // Reached on every path, including the alert paths, so the loading indicator shown
            // before the download is hidden here.
            App.HideLoading();
        }
        /// <summary>
        /// With Pwo 0 the service is never called, the reply stays null and the user sees the
        /// failure alert.
        /// </summary>
        private async void AcknowledgeDocument(int loginId, int docSubcoId, int companyId)
        {
            string isAcknowledged = null;
            if (Pwo != 0)
                isAcknowledged = await DocumentServiceManager.AcknowledgeDocument(loginId, docSubcoId, companyId, Pwo);
            // A "not assigned" reply removes the work order from the offline store, the same as a
            // submit.
            if (isAcknowledged != null && isAcknowledged.ToLower().Contains("not assigned"))
            {
                await OfflineDBDataManager.DeleteWorkOrderFromOffline(Pwo, 1);
                await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.TechNotAssigned, AppResources.OK);
            }
            else if (isAcknowledged != null && isAcknowledged.Contains("1"))
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.DocumentAcknowledgeSuccessfully, AppResources.OK);
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.DocumentAcknowledgeFailed, AppResources.OK);
            }
        }
        #endregion
    }
}
