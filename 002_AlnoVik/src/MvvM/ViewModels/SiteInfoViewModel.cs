using AlnoVik.DependencyServices.Maps;
using AlnoVik.MvvM.Models;
using AlnoVik.ServiceManager;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Views;
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Linq;
using Xamarin.Forms;

namespace AlnoVik.MvvM.ViewModels
{
    /// <summary>
    /// SiteInfo , Contractor Responsible for Site view model 
    /// </summary>
    public class SiteInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// SiteInfo 
        /// </summary>
        private SiteInfoModel _siteInfo { get; set; }
        
        /// <summary>
        /// IsLoading , Used to handle any screen has a connection to Local DB or Online DB 
        /// </summary>
        private bool _isLoading { get; set; }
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
        /// SiteInfo
        /// </summary>
        public SiteInfoModel SiteInfo
        {
            get
            {
                return _siteInfo;
            }
            set
            {
                _siteInfo = value;
                RaisePropertyChanged(() => SiteInfo);
                // DisplayShowOnMap is computed from SiteInfo and has no setter, so it must be
                // re-raised here or a bound map button would keep its old visibility after the
                // site loads.
                RaisePropertyChanged(() => DisplayShowOnMap);
            }
        }
        /// <summary>
        /// SiteInfo Repository , Local Database 
        /// </summary>
        private SiteInfoRepository _SiteInfoRepository = new SiteInfoRepository();
        /// <summary>
        /// is there a Latuitdt & longitude  in this Site ? 
        /// </summary>
        private bool _DisplayShowOnMap { get; set; }
        public bool DisplayShowOnMap
        {
            get
            {
                if (this.SiteInfo != null)
                {
                    // Both coordinates must be non-empty strings; the values are passed on as text
                    // and are not parsed here, so a non-numeric value still shows the button.
                    return !string.IsNullOrEmpty(SiteInfo.Latitude) && !string.IsNullOrEmpty(SiteInfo.Longitude) ? true : false;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Show Site on map 
        /// </summary>
        public Command ShowOnMap
        {
            get
            {
                // A new Command is built on every read of the property, so each binding gets its
                // own instance.
                return new Command(()=>ShowSiteOnMapAction());
            }
        }
        /// <summary>
        /// Site info VM Constructor 
        /// </summary>
        /// <param name="Site_Id"></param>
        /// <param name="Is_Online_Mode"></param>
        public SiteInfoViewModel(int Site_Id, bool Is_Online_Mode)
        {
            // populateInfo is async void, so the constructor returns before the data arrives; the
            // view sees SiteInfo change later through RaisePropertyChanged.
            populateInfo(Site_Id, Is_Online_Mode);
        }


        /// <summary>
        /// Show site on map 
        /// </summary>
        private void ShowSiteOnMapAction()
        {
            try
            {
                
                // Reads SiteInfo without a null check; a null site or a missing platform
                // implementation ends in the catch and shows the "not available" alert.
                DependencyService.Get<ISiteMapping>().ShowOnMap(SiteInfo.Latitude, SiteInfo.Longitude);
            }
            catch (Exception ex)
            {
                App.Master.DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.NotAvailable, Resx.AppResources.OK);
            }
        }

        private async void populateInfo(int Site_Id, bool Is_Online_Mode)
        {
            try
            {
                App.ShowLoading();
                // The service is used only when the caller asks for online mode and the device
                // reports a connection; otherwise the local database is the source, and a site
                // never cached gives a null SiteInfo.
                if (Is_Online_Mode && CrossConnectivity.Current.IsConnected)
                {
                    //insert data in local db
                    SiteInfo = await SiteInfoServiceManager.GetWorkOrderSiteInfo(Site_Id);
                    SiteInfo.Site_ID = Site_Id;
                    // The site is cached only the first time it is seen; an existing local row is
                    // not updated with the fresh online data.
                    if (!_SiteInfoRepository.searchFor(st => st.Site_ID == Site_Id).Any()) 
                        await _SiteInfoRepository.insertDataAsync(SiteInfo);
                }
                else //offline
                {
                    SiteInfo = _SiteInfoRepository.searchFor(st => st.Site_ID == Site_Id).FirstOrDefault();
                }
                // Every path must hide the loading indicator, including the catch, or it stays on
                // screen.
                App.HideLoading();
            }
            catch (Exception e1 )
            {
                App.HideLoading();
            }

        }
    }
}
