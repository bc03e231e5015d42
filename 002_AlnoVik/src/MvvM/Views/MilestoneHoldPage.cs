/*
 * Lists hold reasons for one milestone, with the milestone name in the title. The view model is
 * built from the milestone id string each time the page appears and on pull-to-refresh, and it is
 * dropped on disappearing. The list's refresh and selection handlers are attached and detached at
 * those same points. Selecting a hold pushes a detail page, guarded by a tap lock so repeated taps
 * do not push several pages.
 */
using System;

using Xamarin.Forms;

using AlnoVik.MvvM.ViewModels;
using AlnoVik.Resx;
using AlnoVik.Extensions;
using AlnoVik.MvvM.Models;
using AlnoVik.Configuration;

namespace AlnoVik.MvvM.Views
{
	public partial class MilestoneHoldPage : ContentPage, ITapLockMixin, IDisposable
	{
		TapLockMixinVars ITapLockMixin.TapLockMixinVars { get; set; }

		public string WO_Milestone_Id { get; set; }

		public MilestoneHoldPage(string Milestone_Name, string WO_Milestone_Id)
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, true);
			NavigationPage.SetBackButtonTitle(this, AppResources.BackButton);

			this.Title = Milestone_Name + " - " + AppResources.HoldReasons;

			this.WO_Milestone_Id = WO_Milestone_Id;
		}
		
		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Int32.Parse throws FormatException if WO_Milestone_Id is not an integer, e.g. "12a".
			this.BindingContext = new MilestoneHoldViewModel(Int32.Parse(WO_Milestone_Id));

			milestonesHoldList.Refreshing += milestonesHoldList_Refreshing;
			milestonesHoldList.ItemSelected += milestonesHoldList_ItemSelected;
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			this.BindingContext = null;

			milestonesHoldList.Refreshing -= milestonesHoldList_Refreshing;
			milestonesHoldList.ItemSelected -= milestonesHoldList_ItemSelected;
		}

		public void milestonesHoldList_Refreshing(object sender, EventArgs e)
		{
			milestonesHoldList.IsRefreshing = true;
			this.BindingContext = new MilestoneHoldViewModel(Int32.Parse(WO_Milestone_Id));
			milestonesHoldList.IsRefreshing = false;
		}

		public async void milestonesHoldList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (this.AcquireTapLock())
			{
				if (((ListView)sender).SelectedItem == null)
				{
					return;
				}

				var selectedItem = e.SelectedItem as MilestoneHoldModel;


				await Navigation.PushAsync(new MilestoneHoldInfo(selectedItem));

				((ListView)sender).SelectedItem = null;

				this.ReleaseTapLock();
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
