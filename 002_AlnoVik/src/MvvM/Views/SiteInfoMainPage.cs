/*
 * Shows a work order as two tabs, one per site, and titles the page with the work order reference.
 * It also marks site info as the current help topic.
 */
using AlnoVik.Configuration;
using AlnoVik.MvvM.Models;
using AlnoVik.MvvM.ViewModels;
using System;
using Xamarin.Forms;

namespace AlnoVik.MvvM.Views
{
    public partial class SiteInfoMainPage : TabbedPage, IDisposable
    {
        public SiteInfoMainPage(WorkOrderModel workOrderModel)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, true);
            Title = workOrderModel.WO_Ref;

            // int.Parse throws if Site_A_ID or Site_B_ID is null or not numeric, so the work order
            // must carry numeric IDs for both sites.
            WOSiteInfoPage site_a_page = new WOSiteInfoPage(int.Parse(workOrderModel.Site_A_ID), workOrderModel.Is_Online_Mode) { Title = Resx.AppResources.WorkOrder_SiteAInfo };

            WOSiteInfoPage site_b_page = new WOSiteInfoPage(int.Parse(workOrderModel.Site_B_ID), workOrderModel.Is_Online_Mode) { Title = Resx.AppResources.WorkOrder_SiteBInfo };

            // Tabs appear in the order they are added: site A first, then site B.
            Children.Add(site_a_page);
            Children.Add(site_b_page);

            AppSetting.CurrentHelpAction = HelpAction.SiteInfo;

        }


        #region IDISPOSABLE MEMBERS

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
