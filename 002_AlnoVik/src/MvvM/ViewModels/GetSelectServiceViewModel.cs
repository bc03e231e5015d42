/*
 * Loads the services for the current user's country into ListAllServices and holds the chosen item
 * in SelectPickerDataGetAllServices. The constructor starts AllServices without awaiting it. That
 * method reads from ContingencyServiceManager in online mode when a connection exists, and
 * otherwise from the local AllServicesRepository filtered by Country_Id.
 */
using AlnoVik.MvvM.Models;
using AlnoVik.ServiceManager;
using Plugin.Connectivity;

using System;
using System.Collections.Generic;

namespace AlnoVik.MvvM.ViewModels
{
    public class GetSelectServiceViewModel: GalaSoft.MvvmLight.ViewModelBase
    {

        private List<GetAllService> _ListAllServices { get; set; }
        public List<GetAllService> ListAllServices
        {
            get
            {
                return _ListAllServices;


            }
            set
            {
                _ListAllServices = value;
                RaisePropertyChanged(() => ListAllServices);
            }
        }

        /// <summary>
        /// Nothing in this class sets it. It carries whatever item a bound picker assigns, with a
        /// change notification on each set.
        /// </summary>
        private GetAllService _SelectPickerDataGetAllServices { get; set; }
        public GetAllService SelectPickerDataGetAllServices
        {
            get
            {
                return _SelectPickerDataGetAllServices;


            }
            set
            {
                _SelectPickerDataGetAllServices = value;
                RaisePropertyChanged(() => SelectPickerDataGetAllServices);
            }
        }

        public bool Is_Online_Mode { get; set; }
		/// <summary>
		/// Constructor
		/// </summary>
		public GetSelectServiceViewModel(bool Is_Online_Mode)
        {
            this.Is_Online_Mode = Is_Online_Mode;
            AllServices(Convert.ToInt32(ServiceManager.CurrentUser.CountryId));
        }

        /// <summary>
        /// Callers cannot await this method or observe its exceptions. The result reaches the view
        /// through the ListAllServices setter once the load ends.
        /// </summary>
        public async void AllServices(int Country_Id)
        {
            try
            {

                App.ShowLoading();

                if (Is_Online_Mode)
                {

                    // In online mode with no connection, nothing is loaded, so ListAllServices
                    // stays unchanged and is null right after construction.
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        
                        ListAllServices = await ContingencyServiceManager.ReadAllServices(Country_Id);
                    }
                }

                else
                {
                    AllServicesRepository _dboperator = new AllServicesRepository();
                    ListAllServices = _dboperator.searchFor(m => m.Country_Id == Country_Id);
                }

                App.HideLoading();

            }
            catch (Exception)
            {
                // Calling HideLoading here as well as after the load hides the indicator on both
                // the success and failure paths. The error itself is discarded.
                App.HideLoading();
            }
        }

       

    }
}
