/*
 * Shows a page bound to a view model created from a work-order id, reference and online flag,
 * passing it this page's Navigation and setting the help topic.
 */
using System;
using AlnoVik.MvvM.Models;
using AlnoVik.MvvM.ViewModels;
using AlnoVik.Resx;
using Xamarin.Forms;
using AlnoVik.Extensions;
using AlnoVik.Configuration;

namespace AlnoVik.MvvM.Views
{
	public partial class AddMiscellaneous : ContentPage, IDisposable
	{
		/// <summary>
		/// The parameterless constructor sets no binding context and does not load XAML.
		/// </summary>
		public AddMiscellaneous()
		{
		}

		public AddMiscellaneous(int PWOID, string PWO_Ref, bool Is_Online_Mode)
		{
			AddMiscellaneousViewModel vm = new AddMiscellaneousViewModel(PWOID, PWO_Ref, Is_Online_Mode);
			vm.Navigation = this.Navigation;
			BindingContext = vm;
			InitializeComponent();
			AppSetting.CurrentHelpAction = HelpAction.AddDocument;
        }

        protected override void OnDisappearing()
		{
			base.OnDisappearing();
			this.BindingContext = null;
		}

		#region IDisposable implementation
		public void Dispose ()
		{
			GC.SuppressFinalize (this);
		}
		#endregion
	}
}
