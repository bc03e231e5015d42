/*
 * Backs a form for adding a miscellaneous document to a work order: it fills the type, category,
 * owner and language pickers, then submits the entry. The constructor stores the work order and
 * chooses where picker data comes from, either a server call in online mode or rows from a local
 * repository. Choosing a type through SelectDocType also sets the category, and IsVisible gates
 * the add action on the name, owner and category. AddDocument sends the entry to the server when
 * online mode is on and the device is connected. Otherwise it writes a sync log, a queued sync row
 * and a placeholder row locally, then raises the work order's document scope count by one.
 */
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.Enums;
using AlnoVik.MvvM.Models;
using AlnoVik.Resx;
using AlnoVik.ServiceManager;
using GalaSoft.MvvmLight;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace AlnoVik.MvvM.ViewModels
{
    public class AddMiscellaneousViewModel : ViewModelBase
    {
        #region properties
        /// <summary>
        /// This class never assigns Navigation, but AddMiscellanousAsync calls PopAsync on it after
        /// a successful add, so it must be set before the add command runs.
        /// </summary>
        public INavigation Navigation { get; set; }
        List<PickerDictionary> _languages;
        List<PickerDictionary> _Types;
        PickerDictionary _selectedType;
        List<PickerDictionary> _Categories;
        PickerDictionary _selectedCategory;
        PickerDictionary _selectedLanguage;
        List<PickerDictionary> _owners;



        /// <summary>
        /// Each read returns a new command; it takes the chosen type as its parameter and pairs it
        /// with a category by name. Example: with categories [Reports, SAVC], choosing the SAVC
        /// type selects the SAVC category, and any other type selects Reports, the first category
        /// not named SAVC. A parameter that is not a PickerDictionary sets selectedType to null and
        /// leaves the category unchanged.
        /// </summary>
        public Command SelectDocType
        {
            get
            {
                return new Command((Arg) => 
                {
                    selectedType = Arg as PickerDictionary;
                    if (selectedType != null){
                        if (selectedType.Name == "SAVC")
                        {
                            selectedCategory = Categories.Where(w => w.Name == "SAVC").FirstOrDefault();
                        }
                        else
                        {
                            selectedCategory = Categories.Where(w => w.Name != "SAVC").FirstOrDefault();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Assigned only after the connectivity check in the constructor, so it stays zero when
        /// that check returns early.
        /// </summary>
        public int PWOID { get; set; }
        public string PWO_Ref { get; set; }

        string _documentName { get; set; }
        public string DocumentName
        {
            get { return _documentName; }
            set
            {
                _documentName = value;
                RaisePropertyChanged(() => DocumentName);
                RaisePropertyChanged(() => IsVisible);
            }
        }

        string _documentType { get; set; }
        public string DocumentType
        {
            get { return _documentType; }
            set
            {
                _documentType = value;
                RaisePropertyChanged(() => DocumentType);
            }
        }
        public int DocumentTypeId { get; set; }

        string _documentCategory { get; set; }
        public string DocumentCategory
        {
            get { return _documentCategory; }
            set
            {
                _documentCategory = value;
                RaisePropertyChanged(() => DocumentCategory);
            }
        }
        public int DocumentCategoryId { get; set; }

        public List<PickerDictionary> Languages
        {
            get { return _languages; }
            set
            {
                _languages = value;
                RaisePropertyChanged(() => Languages);
            }
        }

        public List<PickerDictionary> Types
        {
            get { return _Types; }
            set
            {
                _Types = value;
                RaisePropertyChanged(() => Types);
            }
        }
        /// <summary>
        /// Setting this directly does not change selectedCategory; only the SelectDocType command
        /// pairs the two.
        /// </summary>
        public PickerDictionary selectedType
        {
            get { return _selectedType; }
            set
            {
                _selectedType = value;
                RaisePropertyChanged(() => selectedType);
            }
        }
      
        public List<PickerDictionary> Categories
        {
            get { return _Categories; }
            set
            {
                _Categories = value;
                RaisePropertyChanged(() => Categories);
            }
        }
        public PickerDictionary selectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                _selectedCategory = value;
                RaisePropertyChanged(() => selectedCategory);
                RaisePropertyChanged(() => IsVisible);
            }
        }
      
        /// <summary>
        /// May stay null; the add paths then send language id 0, and the offline placeholder gets
        /// the language name "N/A".
        /// </summary>
        public PickerDictionary SelectedLanguage
        {
            get { return _selectedLanguage; }
            set
            {
                _selectedLanguage = value;
                RaisePropertyChanged(() => SelectedLanguage);
            }
        }

        public List<PickerDictionary> Owners
        {
            get { return _owners; }
            set
            {
                _owners = value;
                RaisePropertyChanged(() => Owners);
            }
        }

        PickerDictionary _selectedOwner { get; set; }
        public PickerDictionary SelectedOwner
        {
            get { return _selectedOwner; }
            set
            {
                _selectedOwner = value;
                RaisePropertyChanged(() => SelectedOwner);
                RaisePropertyChanged(() => IsVisible);
            }
        }
        /// <summary>
        /// Enables the add action only when the name is non-blank, no longer than 50 characters,
        /// and an owner and a category are chosen. DocumentName, SelectedOwner and
        /// selectedCategory raise this property on change so the binding re-evaluates.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return !String.IsNullOrWhiteSpace(DocumentName) &&
                   SelectedOwner != null && selectedCategory != null &&
                   DocumentName.Length <= 50;
            }
        }
        /// <summary>
        /// Each read builds a new command whose action starts AddMiscellanousAsync without awaiting
        /// it, so the command returns while the add is still running.
        /// </summary>
        public Command AddDocument
        {
            get
            {
                return new Command(() =>
                {
                    AddMiscellanousAsync();
                });
            }
        }
        #endregion

        /// <summary>
        /// Defaults to true and is overwritten by the constructor; AddMiscellanousAsync combines it
        /// with live connectivity to choose between the server path and the local path.
        /// </summary>
        bool _Is_Online_Mode = true;
        #region ctor
        public AddMiscellaneousViewModel(int pWOID, string PWO_Ref, bool Is_Online_Mode)
        {
            this.PWO_Ref = PWO_Ref;
            _Is_Online_Mode = Is_Online_Mode;

            // In online mode without a connection, the alert is shown without being awaited and
            // the constructor returns before PWOID is set or any picker is loaded, leaving Types,
            // Categories, Owners and Languages null.
            if (Is_Online_Mode && !CrossConnectivity.Current.IsConnected)
            {
                Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage,
                                                          AppResources.NoInternetConnection,
                                                          AppResources.OK);
                return;
            }

            PWOID = pWOID;

            // Both loaders fill the same picker properties. The online one is async void and fills
            // them after the constructor has returned, while the offline one fills them before it
            // returns.
            if (Is_Online_Mode)
                GetMiscellanousAsync();
            else
                GetOfflineMiscellanousAsync();
        }
        #endregion
        /// <summary>
        /// Loads picker data from the server for the user's country. Only the first two rows are
        /// read (one when there is only one), each giving one type and one category. Owners and languages are fixed lists set
        /// even when the server returns nothing.
        /// </summary>
        async void GetMiscellanousAsync()
        {
            // CountryId is parsed from text here; a non-numeric value throws before any picker is
            // set.
            var result = await DocumentServiceManager.GetMiscellaneous(int.Parse(CurrentUser.CountryId));

            if (result != null && result.Count > 0)
            {
                // Types and Categories are built from the same rows, so index i of each list comes
                // from the same server row. Example: three rows yield two types and two
                // categories, taken from rows one and two.
                Types = result.Take(2).Select(r => new PickerDictionary{ID=r.SR_Doc_Type_Id,Name=r.SR_Doc_Type_Name}).ToList();

                Categories = result.Take(2).Select(r => new PickerDictionary{ID=r.SR_Doc_Category_Id,Name=r.SR_Doc_Category_Name}).ToList();

            }
            // These fixed IDs are what the add paths send as Owner.
            Owners = new List<PickerDictionary>{
                    new PickerDictionary{ID=1,Name="Nokia"},
                    new PickerDictionary{ID=2,Name="Customer"},
                    new PickerDictionary{ID=3,Name="Sub-Contractor"}
                };

            Languages = new List<PickerDictionary>{
                    new PickerDictionary{ID=1,Name="Arabic"},
                    new PickerDictionary{ID=2,Name="English"},
                    new PickerDictionary{ID=3,Name="French"},
                    new PickerDictionary{ID=4,Name="Russian"},
                    new PickerDictionary{ID=5,Name="German"}
                };
        }
        void GetOfflineMiscellanousAsync()
        {
            MiscellaneousOfflineRepository repo = new MiscellaneousOfflineRepository();
            // Local rows are filtered by this work order's PWOID, whereas the online call is
            // filtered by the user's country.
            var result = repo.searchFor(x => x.PWO_Id == PWOID);

            if (result != null && result.Count > 0)
            {
                // Local rows hold the ids as text, so each one is parsed to int. As on the online
                // path, only the first two rows are used.
                Types = result.Take(2).Select(r => new PickerDictionary{ID=int.Parse(r.SR_Doc_Type_Id),Name=r.SR_Doc_Type_Name}).ToList();

                Categories = result.Take(2).Select(r => new PickerDictionary{ID=int.Parse(r.SR_Doc_Category_Id),Name=r.SR_Doc_Category_Name}).ToList();

            }
            Owners = new List<PickerDictionary>{
                    new PickerDictionary{ID=1,Name="Nokia"},
                    new PickerDictionary{ID=2,Name="Customer"},
                    new PickerDictionary{ID=3,Name="Sub-Contractor"}
                };

            Languages = new List<PickerDictionary>{
                    new PickerDictionary{ID=1,Name="Arabic"},
                    new PickerDictionary{ID=2,Name="English"},
                    new PickerDictionary{ID=3,Name="French"},
                    new PickerDictionary{ID=4,Name="Russian"},
                    new PickerDictionary{ID=5,Name="German"}
                };
        }

        async void AddMiscellanousAsync()
        {
            // Each branch hides the loading indicator before showing its alert, and the method
            // hides it again at the end.
            App.ShowLoading();

            // Online mode alone is not enough: if the connection has dropped since construction,
            // the entry goes down the offline path instead.
            if (_Is_Online_Mode && CrossConnectivity.Current.IsConnected)
            {
                // Owner and language default to 0 when not chosen, while selectedCategory.ID is
                // read directly; IsVisible requires a category before the add is enabled.
                var result = await DocumentServiceManager.AddMiscellaneous(new MiscellaneousAdd
                {
                    companyId = int.Parse(CurrentUser.CompanyId),
                    accessGroup = 153,
                    creatorId = CurrentUser.UserId,
                    isMiscellaneous = true,
                    languageId = SelectedLanguage != null ? SelectedLanguage.ID : 0,
                    Owner = SelectedOwner != null ? SelectedOwner.ID : 0,
                    pWoId = PWOID.ToString(),
                    sRDocName = DocumentName,
                    sRDocCategoryId = selectedCategory.ID,
                    sRDocScopeId = 1, //work order
                    lastUpdateId = CurrentUser.UserId,
                    groupId = 48,
                    lastUpdateDate = DateTime.Now
                });

                // The server replies with text. A reply containing "not assigned" in any letter
                // case deletes the work order's offline copy, shows the TechNotAssigned alert and
                // returns without reaching the final HideLoading.
                if (result.ToLower().Contains("not assigned"))
                {
                    await OfflineDBDataManager.DeleteWorkOrderFromOffline(PWOID, 1);

                    App.HideLoading();
                    await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.TechNotAssigned, AppResources.OK);
                    return;
                }

                // Any other reply is parsed as a number: above zero is success, -1 is a duplicate
                // name, and anything else is a failure. Example: "42" clears the name and pops the
                // page, "-1" keeps the form open with the duplicate alert, and "0" shows
                // CannotAddDocument.
                int addResult = int.Parse(result);
                if (addResult > 0)
                {
                    App.HideLoading();
                    await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.DocumentAddedSuccessfully, AppResources.OK);
                    // Clearing the name also raises IsVisible, which becomes false.
                    DocumentName = string.Empty;
                    await Navigation.PopAsync();
                }
                else if (addResult == -1)
                {
                    App.HideLoading();
                    await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.DocumentNameAlreadyExist, AppResources.OK);
                }
                else
                {
                    App.HideLoading();
                    await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.CannotAddDocument, AppResources.OK);
                }
            }
            else //offline mode
            {
                // The sync log entry is written first, before the duplicate-name check below, so
                // it is saved whichever branch follows.
                await AlnoVik.Sync.SyncLogBase.SaveLog(new WOSyncLog { PWO_Id = PWOID, CurrentAction = ePWOActions.DocumentAddMiscellaneous, PWO_Ref = PWO_Ref });

                DocumentPlaceholderRepository placeHolderRepository = new DocumentPlaceholderRepository();
                // Duplicate names are checked only against this work order's placeholders, using
                // exact string equality.
                var resultPlaceHolder = placeHolderRepository.searchFor(db => db.PWO_ID == PWOID && db.SR_Doc_Name == DocumentName);
                if (resultPlaceHolder.Any())
                {
                    App.HideLoading();
                    await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.CannotAddDocumentSameName, AppResources.OK);
                }
                else
                {
                    AddMiscellaneousRepository addMiscellaneousRepository = new AddMiscellaneousRepository();

                    // Carries the same field values as the online request, plus the SavedOffline
                    // flag.
                    AddMiscellaneousSyncTable table = new AddMiscellaneousSyncTable();
                    table.companyId = int.Parse(CurrentUser.CompanyId);
                    table.accessGroup = 153;
                    table.creatorId = CurrentUser.UserId;
                    table.isMiscellaneous = true;
                    table.languageId = SelectedLanguage != null ? SelectedLanguage.ID : 0;
                    table.Owner = SelectedOwner != null ? SelectedOwner.ID : 0;
                    table.pWoId = PWOID.ToString();
                    table.sRDocName = DocumentName;
                    table.sRDocCategoryId = selectedCategory.ID;
                    table.sRDocScopeId = 1; //work order
                    table.lastUpdateId = CurrentUser.UserId;
                    table.groupId = 48;
                    table.lastUpdateDate = DateTime.Now;
                    table.SavedOffline = true;
                    // The value returned by insertData is stored on the placeholder as
                    // AddMiscellaneousRepository_ID, which links the placeholder row to this sync
                    // row.
                    var miscellaneousRepoID = addMiscellaneousRepository.insertData(table);
                    // The placeholder records the document locally under scope "Wo" with the
                    // chosen category, type and language names, and uses -1000 for both document
                    // ids.
                    placeHolderRepository.insertData(new DocumentPlaceholderModel
                    {
                        Creator_Id = CurrentUser.UserId,
                        Enable = true,
                        IsSubcoDeliverable = false,
                        Is_Applicable = true,
                        Is_Edition = false,
                        Is_Expected_From_Subco = false,
                        Is_Link = false,
                        Edition = -1,
                        FileSize = 0,
                        Group_Id = 0,
                        Is_Submitted_By_Subco = 0,
                        Language_Id = SelectedLanguage != null ? SelectedLanguage.ID : 0,
                        Language_Name = SelectedLanguage != null ? SelectedLanguage.Name : "N/A",
                        Last_Update_Id = CurrentUser.UserId,
                        PWO_ID = PWOID,
                        SR_Doc_Category_Id = selectedCategory.ID,
                        SR_Doc_Category_Name = selectedCategory.Name,
                        SR_Doc_Name = DocumentName,
                        SR_Doc_Scope_Id = 1,
                        SR_Doc_Type_Name = selectedType.Name,
                        SR_Document_Id = -1000,
                        SR_Doc_Def_Id = -1000,
                        version = 0,
                        visible = true,
                        SavedOffline = true,
                        AddMiscellaneousRepository_ID = miscellaneousRepoID,
                        Scope_Name = "Wo"
                    });



                    DocumentScopeRepository scopeRepo = new DocumentScopeRepository();
                    // Only the first "Wo" scope row for this work order is updated; when there is
                    // none, no count changes.
                    var woScope = scopeRepo.searchFor(s => s.PWO_ID == PWOID && s.Scope == "Wo").FirstOrDefault();

                    if (woScope != null)
                    {
                        // Count is stored as text, so it is parsed, incremented and written back;
                        // for example "3" becomes "4".
                        woScope.Count = (int.Parse(woScope.Count) + 1).ToString();
                        await scopeRepo.editDataAsync(woScope);
                    }

                    App.HideLoading();
                    await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.DocumentAddedSuccessfullyOffile, AppResources.OK);

                    DocumentName = string.Empty;
                    // The offline path also clears the owner and language, which the online
                    // success path leaves as they are.
                    SelectedOwner = null;
                    SelectedLanguage = null;
                    await Navigation.PopAsync();
                }
            }

            // Runs after every branch except the "not assigned" return, so the indicator is hidden
            // here even when the branch has already hidden it.
            App.HideLoading();
        }
    }
}
