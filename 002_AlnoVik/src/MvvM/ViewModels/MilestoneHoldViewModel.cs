using System;
using AlnoVik.DL.SQLite.Tables;
namespace AlnoVik.MvvM.ViewModels
{
	/// <summary>
	/// Milestone hold list ViewModel.
	/// </summary>
	public class MilestoneHoldViewModel : GalaSoft.MvvmLight.ViewModelBase
	{
		#region Properties

		private System.Collections.Generic.List<Models.MilestoneHoldModel> _milestonesHold { get; set; }
		/// <summary>
		/// Gets or sets the milestone holds.
		/// </summary>
		/// <value>The milestone holds.</value>
		public System.Collections.Generic.List<Models.MilestoneHoldModel> MilestonesHold
		{
			get { return _milestonesHold; }
			set
			{
				_milestonesHold = value;
				RaisePropertyChanged(() => this.MilestonesHold);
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
        /// Initializes a new instance of the <see cref="MilestoneHoldViewModel"/> class.
        /// </summary>
        /// <param name="SR_WO_Milestone_Id">The work order milestone id.</param>
        public MilestoneHoldViewModel(int SR_WO_Milestone_Id)
        {
			// The load is not awaited, so the constructor returns first. MilestonesHold and
			// EmptyValues fill in later and raise change notifications.
			populateInfo(SR_WO_Milestone_Id);
        }

        /// <summary>
        /// Populates the info.
        /// </summary>
        /// <param name="SR_WO_Milestone_Id">The work order milestone id.</param>
        async void populateInfo(int SR_WO_Milestone_Id)
        {
            try
            {
                App.ShowLoading();
				MilestonesHold = await ServiceManager.MilestonesServiceManager.ReadWOMilestoneHold(SR_WO_Milestone_Id);
               
				// A null list and an empty list both show the empty state.
				if (MilestonesHold == null || MilestonesHold.Count == 0)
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
                // Any failure shows the empty state and clears the spinner, so the page never
                // stays blocked.
                EmptyValues = true;
                App.HideLoading();
            }
        }
    }

}
