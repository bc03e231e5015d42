/*
 * Lets the user pick a contingency service from a searchable list. The view model is rebuilt from
 * the online flag each time the page appears. After confirmation the choice is copied into a
 * SelectService and stored on the add-contingency view model from App.Locator, then the page pops.
 * The search box filters the view model's full list.
 */
using System;
using System.Linq;
using Xamarin.Forms;

using AlnoVik.MvvM.ViewModels;
using AlnoVik.MvvM.Models;
using AlnoVik.Resx;
using System.Collections.Generic;
using AlnoVik.Extensions;

namespace AlnoVik.MvvM.Views
{
	public partial class ServiceSelectContingency : ContentPage, ITapLockMixin, IDisposable
	{
		/// <summary>
		/// Holds the current view model so the search filter can read its full list; it is replaced
		/// on every appearance.
		/// </summary>
		GetSelectServiceViewModel vm;

		TapLockMixinVars ITapLockMixin.TapLockMixinVars { get; set; }

		public ServiceSelectContingency(bool Is_Online_Mode)
		{
            InitializeComponent();
            this.Is_Online_Mode = Is_Online_Mode;

            NavigationPage.SetHasNavigationBar(this, true);

			this.Title = AppResources.Requested_Additional_Service;

            this.Appearing += WorkOrderServices_Appearing;
		}
        public bool Is_Online_Mode { get; set; }
		private void WorkOrderServices_Appearing(object sender, EventArgs e)
		{
			ReloadServices();
		}

		void ReloadServices()
		{
			vm = new GetSelectServiceViewModel(Is_Online_Mode);
			this.BindingContext = vm;
		}

        public async void ServiceListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (this.AcquireTapLock())
			{
				if (((ListView)sender).SelectedItem == null)
				{
					return;
				}
				var service = e.SelectedItem as GetAllService;

				var msg = String.Format(AppResources.SureSelectService, service.Service_Code);

				var confirm = await DisplayAlert(AppResources.ATLASMessage, msg, AppResources.Yes, AppResources.No);
				if (!confirm)
				{
					((ListView)sender).SelectedItem = null;
					this.ReleaseTapLock();
					return;
				}
                SelectService SelectService = new SelectService()
                {
                    Service_ID = service.Service_ID,
                    Service_Name = service.Service_Name,
                    Service_Code = service.Service_Code,
                    Country_Id = service.Country_Id
				};
                // Hands the choice over through the shared view model rather than a return value,
                // then pops this page.
                App.Locator.AddContingencyVM.SelectPickerDataGetAllServices = SelectService;
                await Navigation.PopAsync();
				this.ReleaseTapLock();
			}
		}

		public void OnTextChanged(object sender, TextChangedEventArgs e)
		{
			if (!string.IsNullOrEmpty(txtSearch.Text))
			{
				var searchQuery = txtSearch.Text.ToLower();

				// Code matches take priority, and names are searched only when no code contains
				// the query. Example: service X has code "AB1" and name "Cleaning", and service Y
				// has code "C2" and name "Lab". The query "ab" matches X's code, so the list shows
				// only X, even though Y's name also contains "ab".
				if (vm.ListAllServices.Count > 0)
				{
					List<GetAllService> servicesFound = vm.ListAllServices.Where(p => ((p.Service_Code.ToLower().Contains(searchQuery)))).ToList();

					if (servicesFound.Count == 0)
					{
						servicesFound = vm.ListAllServices.Where(p => ((p.Service_Name.ToLower().Contains(searchQuery)))).ToList();
					}

					ServicesListView.ItemsSource = servicesFound;
				}
			}
			else
			{
				ServicesListView.ItemsSource = vm.ListAllServices;
			}
		}

		#region IDisposable implementation
		public void Dispose ()
		{
			GC.SuppressFinalize (this);
		}
		#endregion
    }
}
