/*
 * Shows the work-order list and lets the user filter it by search text, re-sort it by start or
 * assigned date, pull to refresh it, open an order, and accept or reject an order on the server.
 * ReloadWorkOrders replaces the view model in vm and points both BindingContext and WoListView at
 * it. Search, sort and accept/reject all read vm.WorkOrders, so each constructor loads the view
 * model before it attaches any handler. A tap lock stops repeated taps from opening several pages,
 * and Action decides whether the back button leaves the page or asks to exit the app.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using AlnoVik.ServiceManager;
using System.Collections.Generic;
using AlnoVik.Configuration;
using AlnoVik.Extensions;
using AlnoVik.MvvM.Models;
using AlnoVik.MvvM.ViewModels;

namespace AlnoVik.MvvM.Views
{
	public partial class WorkOrderListPage : ContentPage, ITapLockMixin, IDisposable
	{
		/// <summary>
		/// Replaced on every reload, so handlers always work on the latest loaded orders.
		/// </summary>
		WOListViewModel vm;
        /// <summary>
        /// Starts as start date descending and is handed to each new view model, so a refresh is
        /// built with the last chosen sort.
        /// </summary>
        string CurrentSortBy = Resx.AppResources.Start_Date_Desc;
		/// <summary>
		/// Empty when the page is the root list; OnBackButtonPressed then asks to exit instead of
		/// going back.
		/// </summary>
		string Action;

		/// <summary>
		/// Holds the lock state used by AcquireTapLock and ReleaseTapLock.
		/// </summary>
		TapLockMixinVars ITapLockMixin.TapLockMixinVars { get; set; }

		public WorkOrderListPage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, true);
            AppSetting.CurrentHelpAction = HelpAction.WorkOrders;
            
			NavigationPage.SetBackButtonTitle(this, Resx.AppResources.BackButton);
			MessagingCenter.Send("App", "ConnectionStatusText", Resx.AppResources.TryToConnect);
			App.ShowLoading();
            ReloadWorkOrders();
			WoListView.ItemSelected += WoListView_ItemSelected;
			txtSearch.TextChanged += OnTextChanged;
			WoListView.Refreshing += WoListView_Refreshing;

		}

		/// <summary>
		/// Unlike the parameterless constructor, this one sets no back button title and sends no
		/// connection status message. A call with no arguments binds to the parameterless
		/// constructor, because C# prefers the overload that needs no default arguments.
		/// </summary>
		public WorkOrderListPage(string Action = "")
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, true);
            AppSetting.CurrentHelpAction = HelpAction.WorkOrders;

			this.Action = Action;
			App.ShowLoading();
			ReloadWorkOrders();
			WoListView.ItemSelected += WoListView_ItemSelected;
			txtSearch.TextChanged += OnTextChanged;
			WoListView.Refreshing += WoListView_Refreshing;
		}

		public async void WoListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// While a tap holds the lock, further selections are ignored until the pushed page has
			// been awaited.
			if (this.AcquireTapLock())
			{
				if (((ListView)sender).SelectedItem == null)
					return;
				var item = e.SelectedItem as WorkOrderModel;
				((ListView)sender).SelectedItem = null; // clear previous highlighted selection  
				await Navigation.PushAsync(new WOHome(item));
				this.ReleaseTapLock();
			}
		}

		public void OnTextChanged(object sender, TextChangedEventArgs e)
		{
			// Fields are tried in a fixed order, and the first field with any match decides the
			// whole result. For example, "12" matching one WO_Ref hides every order whose only
			// match is a date containing "12". Date strings are compared without lowercasing.
			if (!String.IsNullOrEmpty(txtSearch.Text))
			{
				var searchQuery = txtSearch.Text.ToLower();
				var filterListing = new List<WorkOrderModel>();
				filterListing = vm.WorkOrders.Where(p => p.WO_Ref.ToLower().Contains(searchQuery)).ToList();
				if (filterListing.Count == 0)
					filterListing = vm.WorkOrders.Where(p => p.Project_Name.ToLower().Contains(searchQuery)).ToList();
				if (filterListing.Count == 0)
					filterListing = vm.WorkOrders.Where(p => p.Customer_Name.ToLower().Contains(searchQuery)).ToList();
				if (filterListing.Count == 0)
					filterListing = vm.WorkOrders.Where(p => p.Internal_Status.ToLower().Contains(searchQuery)).ToList();
				if (filterListing.Count == 0)
					filterListing = vm.WorkOrders.Where(p => p.Site_A != null && p.Site_A.ToLower().Contains(searchQuery)).ToList();
				if (filterListing.Count == 0)
					filterListing = vm.WorkOrders.Where(p => p.Site_B != null && p.Site_B.ToLower().Contains(searchQuery)).ToList();
				if (filterListing.Count == 0)
					filterListing = vm.WorkOrders.Where(p => p.Start_Date_DT != null && p.Start_Date_DT.Contains(searchQuery)).ToList();
				if (filterListing.Count == 0)
					filterListing = vm.WorkOrders.Where(p => p.End_Date_DT != null && p.End_Date_DT.Contains(searchQuery)).ToList();
				if (filterListing.Count == 0)
					filterListing = vm.WorkOrders.Where(p => p.Acceptance_Date != null && p.Acceptance_Date.Contains(searchQuery)).ToList();
				if (filterListing.Count == 0)
					filterListing = vm.WorkOrders.Where(p => p.Received_Date != null && p.Received_Date.Contains(searchQuery)).ToList();
				// The filtered list keeps the order of vm.WorkOrders, not a sort chosen in
				// btnOrderBy_Tapped.
				WoListView.ItemsSource = filterListing;
			}
			else
			{

				WoListView.ItemsSource = vm.WorkOrders;
			}
		}

		public async void btnAcceptWO_Tapped(object sender, EventArgs e)
		{
			await Accept_RejectWOAction("accept", sender);
		}
		public async void btnRejectWO_Tapped(object sender, EventArgs e)
		{
			await Accept_RejectWOAction("reject", sender);
		}

		public async void btnOrderBy_Tapped(object sender, EventArgs e)
		{
			// When the sheet is dismissed, DisplayActionSheet returns the Cancel text or null;
			// CurrentSortBy then keeps the sort chosen before.
			var sortBy = await DisplayActionSheet(Resx.AppResources.Sort_By + "( " + CurrentSortBy + " )", Resx.AppResources.Cancel, null, Resx.AppResources.Start_Date_Asc, Resx.AppResources.Start_Date_Desc, Resx.AppResources.Assigned_Date_Asc, Resx.AppResources.Assigned_Date_Desc);
			if (sortBy != null && sortBy != Resx.AppResources.Cancel)
				CurrentSortBy = sortBy;

            // ascending
            if (CurrentSortBy == Resx.AppResources.Start_Date_Asc )
            {
                // Ordering by Date and then by TimeOfDay gives the same order as the full
                // DateTime: 2 May 23:00, then 3 May 09:00, then 3 May 14:00.
                WoListView.ItemsSource = vm.WorkOrders.OrderBy(wo =>  wo.Start_Date_DT_2.Value.Date).ThenBy(wo => wo.Start_Date_DT_2.Value.TimeOfDay).ToList(); 
            }
            // descending
            else if (CurrentSortBy == Resx.AppResources.Start_Date_Desc)
            {
                WoListView.ItemsSource = vm.WorkOrders.OrderByDescending(wo => wo.Start_Date_DT_2.Value.Date).ThenByDescending(wo => wo.Start_Date_DT_2.Value.TimeOfDay).ToList();
            }
            // ascending
            else if (CurrentSortBy == Resx.AppResources.Assigned_Date_Asc)
            {
                WoListView.ItemsSource = vm.WorkOrders.OrderBy(wo =>  wo.Assigned_Date_DT_2.Value.Date).ThenBy(wo => wo.Assigned_Date_DT_2.Value.TimeOfDay).ToList();
            }
            // descending
            else if (CurrentSortBy == Resx.AppResources.Assigned_Date_Desc)
            {
                WoListView.ItemsSource = vm.WorkOrders.OrderByDescending(wo => wo.Assigned_Date_DT_2.Value.Date).ThenByDescending(wo => wo.Assigned_Date_DT_2.Value.TimeOfDay).ToList();
            }
		}
		public void WoListView_Refreshing(object sender, EventArgs e)
		{
			// Clearing the text raises TextChanged, which shows the current full list before the
			// reload replaces it.
			txtSearch.Text = "";
			// The reload runs synchronously, so the spinner is switched off as soon as the new
			// view model is bound.
			WoListView.IsRefreshing = true;
			ReloadWorkOrders();
			WoListView.IsRefreshing = false;
		}

		/// <summary>
		/// The sender is the tapped Image, and its first gesture recognizer carries the
		/// WorkOrderModel as CommandParameter. The server's reply text decides the outcome:
		/// "success" reloads the list, "not assigned" removes the order from the device, and any
		/// other text is shown as is. Any exception shows a server connection failure instead.
		/// </summary>
		public async Task Accept_RejectWOAction(string action, object sender)
		{
			try
			{
				var tapObject = (sender as Image).GestureRecognizers[0] as TapGestureRecognizer;
				if (CrossConnectivity.Current.IsConnected)
				{
					var title = action == "accept" ? Resx.AppResources.DialogAcceptWO : Resx.AppResources.DialogRejectWO;
					var SuccessMessage = action == "accept" ? Resx.AppResources.SuccessAcceptWO : Resx.AppResources.SuccessRejectWO;
					var answer = await DisplayAlert(Resx.AppResources.ATLASMessage, title, Resx.AppResources.OK, Resx.AppResources.Cancel);
					if (answer)
					{
						App.ShowLoading();
						WorkOrderModel selectedWO = tapObject.CommandParameter as WorkOrderModel;
						string result = "";
						if (action == "accept")
						{
							// An accept sends an empty comment.
							result = await WorkOrderServiceManager.AcceptRejectWorkOrder(selectedWO.PWO_Id, action, "");
						}
						else
						{
							// The loader is hidden before the prompt appears and is not shown
							// again while the rejection is sent.
							App.HideLoading();
							var inputDialog = new Acr.UserDialogs.PromptConfig();
							inputDialog.CancelText = Resx.AppResources.Cancel;
							inputDialog.OkText = Resx.AppResources.OK;
							inputDialog.Title = Resx.AppResources.RejectionComment_Msg;
							var rejectInput = await Acr.UserDialogs.UserDialogs.Instance.PromptAsync(inputDialog);

							if (rejectInput.Ok)
							{
								result = await WorkOrderServiceManager.AcceptRejectWorkOrder(selectedWO.PWO_Id, action, rejectInput.Text);
							}
							else
							{
								App.HideLoading();
								// Cancelling the comment prompt ends the action without calling
								// the server.
								return;
							}
						}
						// The reply is matched case-insensitively, so "Success" and "SUCCESS" both
						// count.
						if (result.ToLower().Contains("success"))
						{
							// The existing view model is refreshed in place rather than replaced,
							// then rebound to the list.
							vm.populateInfo();
							WoListView.ItemsSource = vm.WorkOrders;
							App.HideLoading();
							await DisplayAlert(Resx.AppResources.ATLASMessage, SuccessMessage, Resx.AppResources.OK);
						}
						else if (result.ToLower().Contains("not assigned"))
						{
							// Removes the order and its offline copy from the device. The list on
							// screen is not reloaded here.
							await OfflineDBDataManager.clearDataFromDB(selectedWO.PWO_Id, true);
							App.HideLoading();
							await DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.TechNotAssigned, Resx.AppResources.OK);
						}
						else
						{
							App.HideLoading();
							await DisplayAlert(Resx.AppResources.ATLASMessage, result, Resx.AppResources.OK);
						}
						App.HideLoading();
						return;
					}
				}
				else
				{
					await DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.NoInternetConnection, Resx.AppResources.OK);
				}
			}
			catch (Exception)
			{
				App.HideLoading();
				await DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.AtlasServerConnectionFailed, Resx.AppResources.OK);
			}
		}

		/// <summary>
		/// Both constructors and pull-to-refresh come here.
		/// </summary>
		private void ReloadWorkOrders()
		{
			vm = new WOListViewModel(Action, this.CurrentSortBy);
			BindingContext = vm;
			WoListView.ItemsSource = vm.WorkOrders;
		}

		protected override bool OnBackButtonPressed()
		{
			// A page opened with an Action goes back normally.
			if (!String.IsNullOrEmpty(Action))
			{
				return base.OnBackButtonPressed();
			}
			else
			{
				// The confirm dialog is async, so the answer arrives after this method has
				// returned true and the default back navigation has already been cancelled.
				Device.BeginInvokeOnMainThread(
					async () =>
					{
						var result = await DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.ExitApp_Confirm, Resx.AppResources.Yes, Resx.AppResources.No);
						// Only Android closes the app; on other platforms a Yes answer leaves the
						// page open.
						if (result && Device.OS == TargetPlatform.Android)
						{
							App.Close();
						}
					}
				);
				return true;
			}
		}

		public void Dispose()
        {
            // Only finalization is suppressed; the event handlers attached in the constructors
            // stay attached.
            GC.SuppressFinalize(this);
        }
	}
}
