/*
 * Shows one milestone hold reason. The model passed to the constructor supplies the title and is
 * bound only while the page is visible, then released when the page disappears.
 */
using AlnoVik.Configuration;
using AlnoVik.MvvM.Models;
using AlnoVik.MvvM.ViewModels;
using AlnoVik.Resx;
using AlnoVik.ServiceManager;
using GalaSoft.MvvmLight.Ioc;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlnoVik.MvvM.Views
{
	public partial class MilestoneHoldInfo : ContentPage, IDisposable
	{
		public MilestoneHoldModel _MilestoneHoldModel { get; set; }

		public MilestoneHoldInfo(MilestoneHoldModel MilestoneHoldModel)
		{
			InitializeComponent();
			this._MilestoneHoldModel = MilestoneHoldModel;

			NavigationPage.SetHasNavigationBar(this, true);

			// The title joins the model's Reason_Code with the localized ReasonInfo text,
			// separated by " - ".
			this.Title = MilestoneHoldModel.Reason_Code + " - " + AppResources.ReasonInfo;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			this.BindingContext = this._MilestoneHoldModel;
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			this.BindingContext = null;
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}
	}
}
