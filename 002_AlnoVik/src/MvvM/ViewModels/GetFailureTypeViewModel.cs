/*
 * Loads the failure types for the current user's country into ListContangencyType. They come from
 * ContingencyServiceManager when online mode is set and a connection exists, or from the local
 * FailerTypeViewRepository filtered by Country_Id otherwise.
 */
using AlnoVik.MvvM.Models;
using AlnoVik.ServiceManager;
using Plugin.Connectivity;

using System;
using System.Collections.Generic;

namespace AlnoVik.MvvM.ViewModels
{
    public class GetFailureTypeViewModel : GalaSoft.MvvmLight.ViewModelBase
    {

        private List<SRFailureTYPESNAME> _ListContangencyType { get; set; }
        public List<SRFailureTYPESNAME> ListContangencyType
        {
            get
            {
                return _ListContangencyType;


            }
            set
            {
                _ListContangencyType = value;
                RaisePropertyChanged(() => ListContangencyType);
            }
        }

        public bool Is_Online_Mode { get; set; }
		/// <summary>
		/// Constructor
		/// </summary>
		public GetFailureTypeViewModel(bool Is_Online_Mode)
        {

            this.Is_Online_Mode = Is_Online_Mode;

            // Started without awaiting, so the list is still null when the constructor returns. It
            // is filled later and raises a change notification then.
            FailureType(Convert.ToInt32(ServiceManager.CurrentUser.CountryId));


        }

        public async void FailureType(int Country_Id)
        {
            try
            {

                App.ShowLoading();

                if (Is_Online_Mode)
                {

                    // In online mode with no connection, the list stays as it was and only the
                    // loading indicator is hidden.
                    if (CrossConnectivity.Current.IsConnected)
                    {

                        ListContangencyType = await ServiceManager.ContingencyServiceManager.ReadFailure_TYPES(Country_Id);
					}
				}

				else
				{
					FailerTypeViewRepository _dboperator = new FailerTypeViewRepository();
					ListContangencyType = _dboperator.searchFor(m => m.Country_Id == Country_Id);
				}
				App.HideLoading();

            }
            catch (Exception)
            {
                // Hiding the indicator here keeps it from staying on screen after a failure. The
                // exception is discarded and the list keeps its previous value.
                App.HideLoading();
            }
        }
       
    }
}
