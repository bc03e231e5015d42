/*
 * Builds the fixed list of side-menu entries in display order. Each entry pairs a localized title
 * and icon with the page type that RootPage creates when the entry is selected.
 */
using AlnoVik.MvvM.Views;
using AlnoVik.Resx;
using AlnoVik.ServiceManager;

namespace AlnoVik.UI.MasterDetail
{
    using System.Collections.Generic;

    public class MenuListData : List<MenuItem>
    {
        public MenuListData()
        {
            MenuItem menuItemUser = new MenuItem();
            // Titled with the part of the current user's email before the first "@"; an address
            // without "@" is used whole.
            menuItemUser.Title = CurrentUser.Email.Split('@')[0];
            menuItemUser.IconSource = "user.png";
            menuItemUser.TargetType = typeof(ProfileUser);
            Add(menuItemUser);
            Add(new MenuItem() { Title = AppResources.ToDoList , IconSource = "leads.png",TargetType = typeof(ToDoListPage) });
            Add(new MenuItem() { Title = AppResources.Workorders, IconSource = "orders.png",TargetType = typeof(WorkOrderListPage) });
             Add(new MenuItem() { IconSource = "Menusettings.png", Title = AppResources.Settings, TargetType = typeof(Profile) });
            Add(new MenuItem() { IconSource = "about.png", Title = AppResources.About, TargetType = typeof(About) });
            Add(new MenuItem() { Title = AppResources.LogOut, IconSource = "logout.png",TargetType = typeof(LogOutPage) });
        }
    }
}
