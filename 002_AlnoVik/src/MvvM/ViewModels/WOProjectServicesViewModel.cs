using System;
using AlnoVik.DL.SQLite.Tables;
namespace AlnoVik.MvvM.ViewModels
{
    /// <summary>
    /// Work order project services ViewModel.
    /// </summary>
    public class WOProjectServicesViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        #region Properties

        private System.Collections.Generic.List<Models.ProjectServiceModel> _projectServices { get; set; }
        /// <summary>
        /// Gets or sets the project services.
        /// </summary>
        /// <value>The project services.</value>
        public System.Collections.Generic.List<Models.ProjectServiceModel> ProjectServices
        {
            get { return _projectServices; }
            set
            {
                _projectServices = value;
                RaisePropertyChanged(() => this.ProjectServices);
            }
        }

        private bool _EmptyValues { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is empty values.
        /// </summary>
        /// <value><c>true</c> if this instance is empty values; otherwise, <c>false</c>.</value>
        public bool EmptyValues
        {
            get { return _EmptyValues; }
            set
            {
                _EmptyValues = value;
                RaisePropertyChanged(() => this.EmptyValues);
            }
        }

        #endregion

        /// <summary>
        /// This is created by a field initializer, so it is ready before populateInfo runs from the
        /// constructor.
        /// </summary>
        AlnoVik.ServiceManager.WOServiceActivityRepository woServicesRepo = new ServiceManager.WOServiceActivityRepository();

        /// <summary>
        /// Initializes a new instance of the <see cref="WOProjectServicesViewModel"/> class.
        /// </summary>
        /// <param name="PWO_Id">The work order id.</param>
        /// <param name="Is_Online_Mode">If set to <c>true</c> is online mode.</param>
        public WOProjectServicesViewModel(int PWO_Id, bool Is_Online_Mode)
        {
            // The constructor returns before loading finishes. ProjectServices and EmptyValues
            // update later through change notifications.
            populateInfo(PWO_Id, Is_Online_Mode);
        }

        /// <summary>
        /// Populates the info.
        /// </summary>
        /// <param name="PWO_Id">The work order id.</param>
        /// <param name="Is_Online_Mode">If set to <c>true</c> is online mode.</param>
        async void populateInfo(int PWO_Id, bool Is_Online_Mode)
        {
            try
            {
                App.ShowLoading();
				// Both the online-mode flag and a live connection are needed to call the service.
				// Otherwise local records matching PWO_Id are used.
				if (Is_Online_Mode && Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
				{
					ProjectServices = await ServiceManager.WOProjectServices_ServiceManager.ReadWorkOrderProjectServices(PWO_Id);
				}
				else {
					ProjectServices = woServicesRepo.searchFor(sr => sr.PWO_Id == PWO_Id);
				}

                // The empty state covers both a null result and a list with no entries.
                if (ProjectServices == null || ProjectServices.Count == 0)
                {
                    EmptyValues = true;
                }
                else {
                    EmptyValues = false;
                }
                App.HideLoading();
            }
            catch (Exception ex)
            {
                // Only the spinner is cleared on failure, and EmptyValues stays as it was, false
                // on a fresh instance.
                App.HideLoading();
            }
        }
    }

}
