/*
 * Shows a work order's documents at three scopes (project, site and work order) and opens a
 * DocumentPlaceholder page for whichever scope button is tapped. The constructor unwraps the ids
 * into properties and wires the three button handlers. OnAppearing binds a new
 * DocumentTypeViewModel built from those ids. Each handler takes a tap lock, so repeated taps
 * while an alert or navigation is pending do nothing. In online mode a handler first checks
 * connectivity; in offline mode the project and site handlers only navigate when the local
 * repository holds matching placeholders. The lock is released on every path that acquired it.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using AlnoVik.MvvM.ViewModels;
using AlnoVik.ServiceManager;
using AlnoVik.Resx;
using AlnoVik.Configuration;
using AlnoVik.Extensions;
using Plugin.Connectivity;

namespace AlnoVik.MvvM.Views
{
    public partial class DocumentTypes : ContentPage, ITapLockMixin, IDisposable
    {
        /// <summary>
        /// Storage the ITapLockMixin interface requires; the handlers acquire and release the lock
        /// through this page.
        /// </summary>
        TapLockMixinVars ITapLockMixin.TapLockMixinVars { get; set; }

        public int _pwoId { get; set; }
        public int _masterMissionId { get; set; }
        public int _siteId { get; set; }
        public int _companyId { get; set; }
        public int _companyContactId { get; set; }
        public string _WoRef { get; set; }


        public string _Internal_Status { get; set; }
        public bool Is_Online_Mode { get; set; }
        /// <summary>
        /// Each nullable id except companyContactId is read with .Value, so passing null for pwoId,
        /// masterMissionId, siteId or companyId throws InvalidOperationException before the page is
        /// built.
        /// </summary>
        public DocumentTypes(int? pwoId, int? masterMissionId, int? siteId, int? companyId, int? companyContactId, string WoRef, bool Is_Online_Mode, string Internal_Status)
        {
            InitializeComponent();

            // The page title shows the work-order reference passed in.
            Title = WoRef;

            _pwoId = pwoId.Value;
            _masterMissionId = masterMissionId.Value;
            _siteId = siteId.Value;
            _companyId = companyId.Value;
            _WoRef = WoRef;
            _Internal_Status = Internal_Status;

            this.Is_Online_Mode = Is_Online_Mode;
            // All three buttons are wired here, once per page instance.
            this.workorderCount.Clicked += WorkorderCount_Clicked;
            this.SiteCount.Clicked += SiteCount_Clicked;
            this.ProjectCount.Clicked += ProjectCount_Clicked;

            // Marks Document as the current help context in AppSetting while this page is being
            // set up.
            AppSetting.CurrentHelpAction = HelpAction.Document;

            
            NavigationPage.SetBackButtonTitle(this, AppResources.BackButton);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A new view model is created on every appearance, so the bindings are rebuilt each
            // time the user comes back to this page from a pushed page.
            DocumentTypeViewModel viewModel = new DocumentTypeViewModel(_pwoId, _masterMissionId, _siteId, _companyId, null, _WoRef, Is_Online_Mode);
            BindingContext = viewModel;

        }
        /// <summary>
        /// Project scope passes null for the work-order reference and the site id, so the
        /// placeholder page is not narrowed to a site or work order.
        /// </summary>
        private async void ProjectCount_Clicked(object sender, EventArgs e)
        {
            if (this.AcquireTapLock())
            {
                // With online mode on and no connection, the handler alerts and releases the lock
                // itself, because the release at the end of the block is skipped by the return.
                if (Is_Online_Mode && CrossConnectivity.Current.IsConnected == false)
                {
                    await DisplayAlert(AppResources.ATLASMessage, AppResources.NoInternetConnection, AppResources.OK);
                    this.ReleaseTapLock();
                    return;
                }

                if (Is_Online_Mode)
                {
                    await Navigation.PushAsync(new DocumentPlaceholder(_pwoId, null,
                                                                            _masterMissionId,
                                                                            null,
                                                                            _companyId,
                                                                            null, "Project", _Internal_Status, Is_Online_Mode));
                }
                else
                {
                    // offline

                    DocumentPlaceholderRepository repository = new DocumentPlaceholderRepository();


                    // The offline lookup filters local placeholders only by this PWO id and the
                    // scope name "Project"; the master mission, site and company ids play no part
                    // in the filter.
                    var placeholders = repository.searchFor(ms => ms.PWO_ID == this._pwoId
                                        & ms.Scope_Name == "Project");


                    // Navigation happens only when at least one row matched; with zero rows the
                    // user gets the NoDataExists alert instead.
                    if (placeholders.Any())
                    {
                        await Navigation.PushAsync(new DocumentPlaceholder(_pwoId, null,
                                                                          _masterMissionId,
                                                                          null,
                                                                          _companyId,
                                                                          null, "Project", _Internal_Status, Is_Online_Mode));



                    }
                    else
                    {
                        await DisplayAlert(AppResources.ATLASMessage, AppResources.NoDataExists, AppResources.OK);
                    }
                }
                
                // The lock is released only after the awaited push or alert completes, so taps
                // made during that time are ignored.
                this.ReleaseTapLock();
            }

        }
        /// <summary>
        /// Site scope follows the same steps as the project handler but passes _siteId and the
        /// scope name "Site".
        /// </summary>
        private async void SiteCount_Clicked(object sender, EventArgs e)
        {
            if (this.AcquireTapLock())
            {
                if (Is_Online_Mode && CrossConnectivity.Current.IsConnected == false)
                {
                    await DisplayAlert(AppResources.ATLASMessage, AppResources.NoInternetConnection, AppResources.OK);
                    this.ReleaseTapLock();
                    return;
                }
                if (Is_Online_Mode)
                {
                    await Navigation.PushAsync(new DocumentPlaceholder(_pwoId, null,
                                                                            _masterMissionId,
                                                                            _siteId,
                                                                            _companyId,
                                                                            null, "Site", _Internal_Status, Is_Online_Mode));
                }
                else
                {
                    // offline

                    DocumentPlaceholderRepository repository = new DocumentPlaceholderRepository();


                    // Matches on PWO id and "Site" only; _siteId is sent to the next page but not
                    // used in this query.
                    var placeholders = repository.searchFor(ms => ms.PWO_ID == this._pwoId
                                        & ms.Scope_Name == "Site");


                    if (placeholders.Any())
                    {
                        await Navigation.PushAsync(new DocumentPlaceholder(_pwoId, null,
                                                                          _masterMissionId,
                                                                          _siteId,
                                                                          _companyId,
                                                                          null, "Site", _Internal_Status, Is_Online_Mode));



                    }
                    else
                    {
                        await DisplayAlert(AppResources.ATLASMessage, AppResources.NoDataExists, AppResources.OK);
                    }
                }
                this.ReleaseTapLock();

            }

        }
        /// <summary>
        /// Work-order scope sends _WoRef and the scope name "Wo". Unlike the other two scopes, it
        /// performs no repository check when offline, so both branches push the same page with
        /// identical arguments.
        /// </summary>
        private async void WorkorderCount_Clicked(object sender, EventArgs e)
        {
            if (this.AcquireTapLock())
            {
                // This is the same connectivity guard as the other handlers, and it releases the
                // lock before returning early.
                if (Is_Online_Mode && CrossConnectivity.Current.IsConnected == false)
                {
                    await DisplayAlert(AppResources.ATLASMessage, AppResources.NoInternetConnection, AppResources.OK);
                    this.ReleaseTapLock();
                    return;
                }

                if (Is_Online_Mode)
                {
                    await Navigation.PushAsync(new DocumentPlaceholder(_pwoId, _WoRef,
                                                                            _masterMissionId,
                                                                            _siteId,
                                                                            _companyId,
                                                                            null, "Wo", _Internal_Status, Is_Online_Mode));
                }
                else
                {
                    await Navigation.PushAsync(new DocumentPlaceholder(_pwoId, _WoRef,
                                                                            _masterMissionId,
                                                                            _siteId,
                                                                            _companyId,
                                                                            null, "Wo", _Internal_Status, Is_Online_Mode));
                }
                // The lock is released after navigation finishes on either branch.
                this.ReleaseTapLock();


            }
        }


        #region Implementation of IDisposable

        /// <summary>
        /// Dispose only suppresses finalization; nothing else is released or detached here.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        #endregion
    }

    
}
