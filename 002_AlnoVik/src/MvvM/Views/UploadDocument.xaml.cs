/*
 * The page attaches a new document version either as a web link or as a file, and then sends it to
 * the server or queues it in the local SQLite tables. The switcher picks the mode: on shows the
 * link entry, off shows the gallery, camera and file-browser buttons. Each picker fills
 * CurrentDocumentFile, and btnUploadFile_Clicked reads it. An online link is sent through
 * DocumentServiceManager and awaited. An online file is handed to a platform IUpload service, and
 * its outcome arrives later as an "UploadVersion" message that raises a local notification.
 * Offline, one DocumentUpload_Sync row per placeholder is queued and the placeholder row is
 * updated.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using AlnoVik.ServiceManager;
using AlnoVik.Models;
using AlnoVik.MvvM.Models;
using System.IO;
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.Configuration;

namespace AlnoVik.MvvM.Views
{
    public partial class UploadDocument : ContentPage
    {
        /// <summary>
        /// The same instance is the MessagingCenter sender key for subscribing to and unsubscribing
        /// from "ChooseFile", so both calls must pass this field.
        /// </summary>
        FileSender mySender = new FileSender();
        int PWO_ID;
        int SR_Doc_Def_Id;
        int SR_Document_Id;
        int version;
        /// <summary>
        /// Numeric scope taken from the scope string in the second constructor: "Wo" or "WO" gives
        /// 3, "Project" gives 1, "Site" gives 2. Any other value, including null, leaves 0.
        /// </summary>
        int Scope;
        int _masterMissionId;
        int _companyId;
        int _companyContactId;
        int _siteId;
        /// <summary>
        /// Key that links the queued upload, queued submit and placeholder rows in offline mode.
        /// </summary>
        int _DocumentPlaceholderModel_Id;
        string _DocType;
        string _Internal_Status;
        string PWO_Ref;
        bool _SavedOffline;
        /// <summary>
        /// Decides the online path. The link branch also checks connectivity, but the file branch
        /// only reads this flag.
        /// </summary>
        bool _Is_Online_Mode;

        /// <summary>
        /// The last file picked by gallery, camera or file browser. It is null until a pick, and
        /// file uploads are refused while it is null.
        /// </summary>
        DocumentFile CurrentDocumentFile;

        /// <summary>
        /// Starts in link mode with the choose-file button hidden. No ids are set, so all numeric
        /// fields stay 0 and the strings stay null.
        /// </summary>
        public UploadDocument()
        {
            InitializeComponent();
            btnChooseFile.IsVisible = false;
            // The Toggled handler is attached only after this line, so switcher_Toggled does not
            // run for this initial value.
            switcher.IsToggled = true;
            DocumentEditionEntry.Text = "";
            DocumentDescriptionEntry.Text = "";
            Disappearing += UploadDocument_Disappearing;
            BindingContext = new ViewModels.UploadDocumentViewModel();

            switcher.Toggled += switcher_Toggled;

            MessagingCenter.Subscribe<FileSender, DocumentFile>(mySender, "ChooseFile", (ctrl, arg) =>
            {
                CurrentDocumentFile = arg;
                FileNameTxt.Text = CurrentDocumentFile.FileName;
            });
        }

        /// <summary>
        /// The nullable ids are stored as plain ints, and null becomes 0. For example, siteId null
        /// gives _siteId 0.
        /// </summary>
        public UploadDocument(int _PWO_ID,string PWO_Ref, int _SR_Doc_Def_Id, int _SR_Document_Id, int _version, string _Scope, int? masterMissionId, int? siteId, int? companyId, int? companyContactId, string Internal_Status, bool SavedOffline,int DocumentPlaceholderModel_Id, bool Is_Online_Mode)
        {
            this.PWO_Ref = PWO_Ref;
            PWO_ID = _PWO_ID;
            SR_Doc_Def_Id = _SR_Doc_Def_Id;
            SR_Document_Id = _SR_Document_Id;
            version = _version;
            _masterMissionId = masterMissionId == null ? 0 : masterMissionId.Value;
            _companyId = companyId == null ? 0 : companyId.Value;
            _companyContactId = companyContactId == null ? 0 : companyContactId.Value;
            _siteId = siteId == null ? 0 : siteId.Value;
            _DocType = _Scope;
            _Is_Online_Mode = Is_Online_Mode;
            _SavedOffline = SavedOffline;
            _DocumentPlaceholderModel_Id = DocumentPlaceholderModel_Id;

            // The match is case-sensitive, so "wo" or "site" matches no case and Scope stays 0.
            if (_Scope != null)
            {
                switch (_Scope)
                {

                    case "Wo":

                        Scope = 3;

                        break;
                    case "WO":

                        Scope = 3;
                        break;
                    case "Project":

                        Scope = 1;
                        break;
                    case "Site":
                        Scope = 2;
                        break;



                }
            }

            // The controls exist only after InitializeComponent, so every UI line must come after
            // it, while field assignments can come before.
            InitializeComponent();
            // The page starts in file mode. The link entry is hidden by hand because the Toggled
            // handler is not attached yet and would not react to the next line.
            DocumentLink.IsVisible = false;
            switcher.IsToggled = false;
            DocumentEditionEntry.Text = "";
            DocumentDescriptionEntry.Text = "";
            Disappearing += UploadDocument_Disappearing;
            BindingContext = new ViewModels.UploadDocumentViewModel();

            switcher.Toggled += switcher_Toggled;

            // The handler stays until the page disappears. The file picker's result replaces any
            // photo or camera file picked earlier.
            MessagingCenter.Subscribe<FileSender, DocumentFile>(mySender, "ChooseFile", (ctrl, arg) =>
            {
                CurrentDocumentFile = arg;
                FileNameTxt.Text = CurrentDocumentFile.FileName;
            });
            // Records the help context for this page in the shared app settings.
            AppSetting.CurrentHelpAction = HelpAction.UploadDocument;
        }

        /// <summary>
        /// Removes the "ChooseFile" handler that captures this page. Because the subscription is
        /// made only in a constructor, a page shown again after disappearing no longer receives
        /// file-browser results.
        /// </summary>
        void UploadDocument_Disappearing(object sender, EventArgs e)
        {
            MessagingCenter.Unsubscribe<FileSender, DocumentFile>(mySender, "ChooseFile");
        }

        /// <summary>
        /// Replaces CurrentDocumentFile with the picked photo. Cancelling the picker returns a null
        /// file and leaves the earlier choice untouched.
        /// </summary>
        public async void btnOpenGallery_Clicked(Object sender, EventArgs e)
        {
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await DisplayAlert("Photos Not Supported", ":( Permission not granted to photos.", "OK");
                return;
            }

            MediaFile file = await CrossMedia.Current.PickPhotoAsync();

            if (file == null)
                return;

            CurrentDocumentFile = new DocumentFile();

            CurrentDocumentFile.FullFilePath = file.Path;
            // Only the last path segment is shown and stored as the name. For example,
            // "/storage/Pictures/IMG_1.jpg" gives "IMG_1.jpg".
            string fileName = Path.GetFileName(file.Path);
            CurrentDocumentFile.FileName = fileName;
            FileNameTxt.Text = fileName;
        }

        public async void btnChooseFile_Clicked(Object sender, EventArgs e)
        {
            // The dialog returns nothing here. The chosen file arrives later through the
            // "ChooseFile" message handled in the constructor.
            DependencyServices.FileBrowser.FileBrowserBase.OpenFileDialog();
            return;
        }

        public async void btnUploadFile_Clicked(Object sender, EventArgs e)
        {
            // Each early return below hides the indicator again. The final HideLoading at the end
            // covers the online file path, which never hides it itself.
            App.ShowLoading();
            Helpers.RestClient.FileUploaderClient _RestSFFUploader = new Helpers.RestClient.FileUploaderClient("Documents/UploadDocument");
            // Toggled on means link mode. Off means a picked file must be sent.
            if (switcher.IsToggled == true)
            {
                // Only null is caught here. An empty string reaches the URI check, which rejects
                // it.
                if (DocumentLink.Text == null)
                {
                    await DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.PleaseEnterLink, Resx.AppResources.OK);
                    App.HideLoading();
                    return;
                }
                if (!Uri.IsWellFormedUriString(DocumentLink.Text, UriKind.Absolute))
                {
                    App.HideLoading();
                    await Application.Current.MainPage.DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.InvalidYUL, Resx.AppResources.OK);
                    return;
                }
                // Both online mode and a live connection are needed. Otherwise the link is queued
                // offline below.
                if(_Is_Online_Mode && Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                { 
                new Helpers.RestClient.RestClient<string>().URL = Helpers.RestClient.RestClientHelper.API_URL;
                // The model carries the link text and the numeric Scope, and sends no file name.
                ServiceManager.DocumentUploadLinkModelOnline _DocumentData = new ServiceManager.DocumentUploadLinkModelOnline(SR_Document_Id, SR_Doc_Def_Id, CurrentUser.UserId,
                  version, DocumentEditionEntry.Text, DocumentDescriptionEntry.Text, PWO_ID, "153", true, "", "",
                  DocumentLink.Text, Scope);
                App.ShowLoading();
                var DocumnetResult = await DocumentServiceManager.UploadDocument(_DocumentData);
                App.HideLoading();
                // The check is case-insensitive through ToLower. A "not assigned" reply removes
                // the work order from the offline store before the alert.
                if (DocumnetResult != null && DocumnetResult.ToLower().Contains("not assigned"))
                {
                    await OfflineDBDataManager.DeleteWorkOrderFromOffline(PWO_ID, 1);
                    await DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.TechNotAssigned, Resx.AppResources.OK);
                }
                else if (DocumnetResult != null && DocumnetResult != "Error" && int.Parse(DocumnetResult) > 0)
                {
                    // Success needs the result to parse as an integer above zero, such as "42".
                    // "0" or a negative number falls to the failure alert, and the page stays
                    // open.
                    await DisplayAlert(Resx.AppResources.ATLASMessage, string.Format(Resx.AppResources.UploadedSuccessfully, DocumentLink.Text), Resx.AppResources.OK);
                    await Navigation.PopAsync();
                }
                else
                {
                    await DisplayAlert(Resx.AppResources.ATLASMessage, string.Format(Resx.AppResources.CannotUploadFile, DocumentLink.Text), Resx.AppResources.OK);
                }
                }
                else
                {
                    // The sync log entry for this work order is saved before the queued rows are
                    // changed.
                    await AlnoVik.Sync.SyncLogBase.SaveLog(new DL.SQLite.Tables.WOSyncLog() { PWO_Id = PWO_ID, CurrentAction = Enums.ePWOActions.DocumentUpload, PWO_Ref = PWO_Ref }); 
                    DocumentUploadRepository documentUpload_Repository = new DocumentUploadRepository();
                    // An earlier queued upload for the same placeholder, and its submit row, are
                    // deleted first, so the table holds one queued version per placeholder.
                    DocumentUpload_Sync documentUpload = documentUpload_Repository.searchFor(db => db.DocumentPlaceholderModel_Id == _DocumentPlaceholderModel_Id).FirstOrDefault();

                    if (documentUpload != null)
                    {
                        await documentUpload_Repository.deleteDataAsync(documentUpload);
                        DocumentSubmitRepository  documentSubmit_Repository = new DocumentSubmitRepository();

                        DocumentSubmit_Table documentSubmit = documentSubmit_Repository.searchFor(db => db.DocumentPlaceholderModel_Id == _DocumentPlaceholderModel_Id).FirstOrDefault();
                        if (documentSubmit != null)
                        {
                            await documentSubmit_Repository.deleteDataAsync(documentSubmit);

                        }
                    }

                    // The link is queued with is_link true and an empty document name. The synced
                    // fields come from the constructor and the entry texts.
                    int result = documentUpload_Repository.insertData(new DocumentUpload_Sync()
                    {
                        sr_doc_id = SR_Document_Id,
                        sr_doc_def_id = SR_Doc_Def_Id,
                        version = version,
                        edition = DocumentEditionEntry.Text,
                        description = DocumentDescriptionEntry.Text,
                        wo_id = PWO_ID,
                        is_link = true,
                        document_name = "",
                        document_link = DocumentLink.Text,
                        Scope = Scope,
                        DocumentPlaceholderModel_Id = _DocumentPlaceholderModel_Id
                    });

                    DocumentPlaceholderRepository documentPlaceholder_Repository = new DocumentPlaceholderRepository();

                    // The placeholder row is marked with approval status 1 and Is_Link true. If no
                    // row has this id, nothing is edited.
                    var documentPlaceholder = documentPlaceholder_Repository.searchFor(db => db.Id == _DocumentPlaceholderModel_Id).FirstOrDefault();
                    if (documentPlaceholder != null)
                    {
                        documentPlaceholder.SR_Document_Approval_Status_Id = 1;
                        documentPlaceholder.Is_Link = true;

                       await documentPlaceholder_Repository.editDataAsync(documentPlaceholder);
                    }

                    App.HideLoading();
                    await DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.DocumentVersionAddedOffline, Resx.AppResources.OK);
                    await Navigation.PopAsync();
                    documentUpload_Repository = null;
                }
            }
            else
            {
                // FullFilePath is checked as well, because a DocumentFile without a path cannot be
                // read below.
                if (CurrentDocumentFile == null || CurrentDocumentFile.FullFilePath == null)
                {
                    App.HideLoading();
                    await DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.PleaseChooseFile, Resx.AppResources.OK);
                    App.HideLoading();
                    return;
                }

                byte[] fileByte;

                // Android always reads from the path. On iOS the marker path "icloud" means the
                // bytes are already held in FileBytes. Other platforms get an empty array, which
                // the next check rejects.
                if (Device.OS == TargetPlatform.Android)
                {
                    fileByte = DependencyService.Get<DependencyServices.ReadFile.ILoadFile>().LoadFile(CurrentDocumentFile.FullFilePath);
                }
                else if (Device.OS == TargetPlatform.iOS)
                {
                    if (CurrentDocumentFile.FullFilePath != "icloud")
                        fileByte = DependencyService.Get<DependencyServices.ReadFile.ILoadFile>().LoadFile(CurrentDocumentFile.FullFilePath);
                    else
                        fileByte = CurrentDocumentFile.FileBytes;
                }
                else
                    fileByte = new byte[0];

                if (fileByte == null || fileByte.Length == 0)
                {
                    App.HideLoading();
                    await DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.EmptyFile, Resx.AppResources.OK);
                    return;
                }

                // The size is measured in MB, and the limit is exclusive. For example, 5,242,880
                // bytes / 1024 / 1024 = 5.0, which is refused when MaxUploadDocumentSize is 5. The
                // check runs on the uncompressed bytes.
                if (AppSetting.MaxUploadDocumentSize <= fileByte.Length / 1024f / 1024f)
                {
                    App.HideLoading();
                    await DisplayAlert(Resx.AppResources.ATLASMessage, AppSetting.MaxUploadDocumentSize + Resx.AppResources.MaxUploadSize, Resx.AppResources.OK);
                    return;
                }
                else
                {
                    // The indicator is hidden before the yes/no prompt so it does not cover the
                    // dialog. The offline branch hides it again after its database work.
                    App.HideLoading();
                    bool UseCompress = await DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.QuestionUseCompress, Resx.AppResources.Yes, Resx.AppResources.No);
                    // With Yes, the compressed bytes replace fileByte for both the online upload
                    // and the offline queue.
                    if (UseCompress)
                        fileByte = Helpers.CompressStreamHelper.Compress(fileByte);
                    if (_Is_Online_Mode)
                    {
                        var showResult = false;
                        new Helpers.RestClient.RestClient<string>().URL = Helpers.RestClient.RestClientHelper.API_URL;
                        Random random = new Random();
                        // A number from 0 to 999 is passed as the id of the starting notification
                        // and of the result notification for this upload.
                        int NotifyNum = random.Next(1000);
                        DependencyService.Get<DependencyServices.Notification.INotification>().LocalNotification(Resx.AppResources.Uploading, CurrentDocumentFile.FileName, NotifyNum, showResult);
                        // The handler listens for the "UploadDocument" message from the
                        // "UploadVersion" sender and removes itself after the first message, so it
                        // handles one result per upload.
                        MessagingCenter.Subscribe<string, string>("UploadVersion", "UploadDocument", (DocumentSender, _Result) =>
                            {
                                if (_Result != null && _Result.ToLower().Contains("not assigned"))
                                {
                                    // Same "not assigned" rule as the link path, but the result is
                                    // reported as a notification, because the page has already
                                    // been popped.
                                    var task = OfflineDBDataManager.DeleteWorkOrderFromOffline(this.PWO_ID, 1);
                                    DependencyService.Get<DependencyServices.Notification.INotification>().LocalNotification(string.Format(Resx.AppResources.CannotUploadFile, CurrentDocumentFile.FileName), Resx.AppResources.TechNotAssigned,NotifyNum, showResult);
                                }
                                else if (_Result != null && (_Result == "Error" || _Result == "NoStreamFound"))
                                {
                                    // "Error" and "NoStreamFound" are reported as failures. A null
                                    // result raises no notification.
                                    DependencyService.Get<DependencyServices.Notification.INotification>().LocalNotification(string.Format(Resx.AppResources.CannotUploadFile, CurrentDocumentFile.FileName), CurrentDocumentFile.FileName, NotifyNum, showResult);
                                }
                                else if (_Result != null && _Result != "Error" && int.Parse(_Result) > 0)
                                {
                                    // A positive integer result, such as "42", counts as success.
                                    DependencyService.Get<DependencyServices.Notification.INotification>().LocalNotification(string.Format(Resx.AppResources.UploadedSuccessfully, CurrentDocumentFile.FileName), CurrentDocumentFile.FileName, NotifyNum, showResult);
                                }
                                // Unsubscribes in every branch, including results that match none
                                // of them.
                                MessagingCenter.Unsubscribe<string, string>("UploadVersion", "UploadDocument");
                            });


                        // Starts the platform upload with the possibly compressed bytes. Its
                        // result comes only through the message subscribed above.
                        DependencyService.Get<DependencyServices.Upload.IUpload>().UploadFile(SR_Document_Id, SR_Doc_Def_Id, CurrentUser.UserId, version, DocumentEditionEntry.Text, DocumentDescriptionEntry.Text, PWO_ID
                               , CurrentDocumentFile.FileName, CurrentDocumentFile.FullFilePath, fileByte, Scope);
                        // The page closes right after the upload starts, without waiting for the
                        // result.
                        await Navigation.PopAsync();
                    }
                    else
                    {
                        // Offline file queueing follows the same replace-then-insert order as the
                        // link path, after the sync log entry.
                        await AlnoVik.Sync.SyncLogBase.SaveLog(new DL.SQLite.Tables.WOSyncLog() { PWO_Id = PWO_ID, CurrentAction = Enums.ePWOActions.DocumentUpload, PWO_Ref = PWO_Ref });
                        DocumentUploadRepository documentUpload_Repository = new DocumentUploadRepository();
                        DocumentUpload_Sync documentUpload = documentUpload_Repository.searchFor(db => db.DocumentPlaceholderModel_Id == _DocumentPlaceholderModel_Id).FirstOrDefault();
                        if (documentUpload != null)
                        {
                            await documentUpload_Repository.deleteDataAsync(documentUpload); 
                            DocumentSubmitRepository documentSubmit_Repository = new DocumentSubmitRepository();
                            DocumentSubmit_Table documentSubmit = documentSubmit_Repository.searchFor(db => db.DocumentPlaceholderModel_Id == _DocumentPlaceholderModel_Id).FirstOrDefault();
                            if (documentSubmit != null)
                            {
                                await documentSubmit_Repository.deleteDataAsync(documentSubmit);

                            }
                        }

                        // The row keeps the file bytes as well as the path, so the queued version
                        // does not depend on the file still being readable later.
                        int result = documentUpload_Repository.insertData(new DocumentUpload_Sync()
                        {
                            sr_doc_id = SR_Document_Id,
                            sr_doc_def_id = SR_Doc_Def_Id,
                            version = version,
                            edition = DocumentEditionEntry.Text,
                            description = DocumentDescriptionEntry.Text,
                            wo_id = PWO_ID,
                            is_link = false,
                            document_name = CurrentDocumentFile.FileName,
                            document_link = "",
                            Scope = Scope,
                            FilePath = CurrentDocumentFile.FullFilePath,
                            DocumentPlaceholderModel_Id = _DocumentPlaceholderModel_Id,
                            FileBytes = fileByte,
                        });

                        DocumentPlaceholderRepository documentPlaceholder_Repository = new DocumentPlaceholderRepository();

                        var documentPlaceholder = documentPlaceholder_Repository.searchFor(db => db.Id == _DocumentPlaceholderModel_Id).FirstOrDefault();
                        if (documentPlaceholder != null)
                        {
                            // Unlike the link path, the file path also resets
                            // Is_Submitted_By_Subco to 0.
                            documentPlaceholder.SR_Document_Approval_Status_Id = 1;
                            documentPlaceholder.Is_Submitted_By_Subco = 0;
                            documentPlaceholder.Is_Link = false;

                            await documentPlaceholder_Repository.editDataAsync(documentPlaceholder);
                        }

                        App.HideLoading();
                        await DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.DocumentVersionAddedOffline, Resx.AppResources.OK);
                        await Navigation.PopAsync();
                        documentUpload_Repository = null;

                    }
                }
            }
            // Hides the indicator for paths that did not hide it and return early, mainly the
            // online file upload.
            App.HideLoading();
        }

        /// <summary>
        /// Both camera availability and photo-taking support are needed. Otherwise an alert is
        /// shown and nothing changes.
        /// </summary>
        public async void btnOpenCamera_Clicked(Object sender, EventArgs e)
        {
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.NoCameraAvilable, Resx.AppResources.OK);

                return;
            }
            Random random = new Random();

            // The random number from 0 to 9999 keeps camera shots from reusing the same name in
            // the "AlnoVikImage" folder.
            string FileName = "AlnoVikImage" + random.Next(10000).ToString() + ".JPG";

            // The photo is stored in the "AlnoVikImage" directory under the generated name.
            // Cancelling returns null and keeps the earlier choice.
            MediaFile file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                Directory = "AlnoVikImage",
                Name = FileName,
            });

            if (file == null)
                return;

            await btnOpenCamera_ClickedExtracted(FileName, file);
        }

        /// <summary>
        /// Replaces CurrentDocumentFile with the camera photo and always returns true.
        /// </summary>
        async Task<bool> btnOpenCamera_ClickedExtracted(string FileName, MediaFile file)
        {

            CurrentDocumentFile = new DocumentFile();


            CurrentDocumentFile.FullFilePath = file.Path;
            // The generated name is stored, not the last segment of file.Path as the gallery does.
            CurrentDocumentFile.FileName = FileName;

            FileNameTxt.Text = FileName;

            
            return true;
        }

        /// <summary>
        /// Link mode shows only the link entry. File mode shows the name label, the name text and
        /// the three picker buttons, including btnChooseFile, which the parameterless constructor
        /// hides until the first toggle.
        /// </summary>
        void switcher_Toggled(object sender, ToggledEventArgs e)
        {
            if (e.Value)
            {
                FileNameLbl.IsVisible = false;
                FileNameTxt.IsVisible = false;
                btnChooseFile.IsVisible = false;
                btnOpenCamera.IsVisible = false;
                btnOpenGallery.IsVisible = false;
                DocumentLink.IsVisible = true;
            }
            else
            {
                FileNameLbl.IsVisible = true;
                FileNameTxt.IsVisible = true;
                btnChooseFile.IsVisible = true;
                btnOpenCamera.IsVisible = true;
                btnOpenGallery.IsVisible = true;
                DocumentLink.IsVisible = false;
            }
        }
    }
}
