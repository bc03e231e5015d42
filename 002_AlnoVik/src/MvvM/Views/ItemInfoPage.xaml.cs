using System;
using AlnoVik.Configuration;
using AlnoVik.Resx;
using Xamarin.Forms;

namespace AlnoVik.MvvM.Views
{
    public partial class ItemInfoPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Shows the fields of one work-order item; the item itself is the binding context.
        /// </summary>
        public ItemInfoPage(Models.WOItemModel WOItem)
        {
            BindingContext = WOItem;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetBackButtonTitle(this, AppResources.BackButton);
            Title = WOItem.PWO_Ref + " - " + AppResources.Item_Info;

            AppSetting.CurrentHelpAction = HelpAction.Items;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
