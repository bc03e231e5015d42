using System;
using AlnoVik.DL.SQLite.Tables;
namespace AlnoVik.MvvM.ViewModels
{
    /// <summary>
    /// Work order items ViewModel.
    /// </summary>
    public class WOItemsViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        #region Properties

        private System.Collections.Generic.List<Models.WOItemModel> _woItems { get; set; }
        /// <summary>
        /// Gets or sets the work order items.
        /// </summary>
        /// <value>The work order items.</value>
        public System.Collections.Generic.List<Models.WOItemModel> WOItems
        {
            get { return _woItems; }
            set
            {
                _woItems = value;
                RaisePropertyChanged(() => this.WOItems);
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
		/// Field initializers run before the constructor body, so this repository already exists
		/// when populateInfo takes the offline branch.
		/// </summary>
		AlnoVik.ServiceManager.WorkOrderItemsRepository _WorkOrderItemsRepository = new ServiceManager.WorkOrderItemsRepository();
        /// <summary>
        /// Initializes a new instance of the <see cref="WOItemsViewModel"/> class.
        /// </summary>
        /// <param name="PWO_Id">The work order id.</param>
        /// <param name="Is_Online_Mode">If set to <c>true</c> is online mode.</param>
        public WOItemsViewModel(int PWO_Id, bool Is_Online_Mode)
        {
            // The load is not awaited. WOItems and EmptyValues are set later through their
            // notifying setters.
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
				// The service is called only when online mode is requested and a connection is
				// present. Otherwise items come from the local repository, filtered by PWO_Id.
				if (Is_Online_Mode && Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
				{
					WOItems = await ServiceManager.WorkOrderServiceManager.ReadWorkOrderItems(PWO_Id);
				}
				else {
					WOItems = _WorkOrderItemsRepository.searchFor(it => it.PWO_Id == PWO_Id);
				}
                // A null list and an empty list both set EmptyValues.
                if (WOItems == null || WOItems.Count == 0)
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
                // On failure only the spinner is hidden, and EmptyValues keeps its previous value,
                // false on a fresh instance.
                App.HideLoading();
            }
        }
    }

}
