/*
 * Menu root page: the master shows the side menu, and the detail is a navigation page that starts
 * on the work order list. Selecting an entry builds a page from the entry's type, replaces the
 * detail with a fresh navigation page around it and closes the menu. Change password, email
 * notifications and help are pushed onto the current detail stack. On Android they appear as
 * secondary toolbar items on the menu page; elsewhere a single button shows an action sheet.
 */
using AlnoVik.Configuration;
using AlnoVik.MvvM.Views;
using AlnoVik.Resx;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace AlnoVik.UI.MasterDetail
{
    public class RootPage : MasterDetailPage
    {
        MenuPage menuPage;
        /// <summary>
        /// RightMenu is the single button used outside Android; the other three are added to the
        /// toolbar only on Android.
        /// </summary>
        ToolbarItem RightMenu, PassChange, MailNotification, Help;
        public RootPage()
        {
            RightMenu = new ToolbarItem()
            {
                Icon = "more.png",
                Priority = 1,
                Order = ToolbarItemOrder.Primary
            };
            PassChange = new ToolbarItem()
            {
                Icon = "leads.png",
                Text = AppResources.ChangePassword,
                Priority = 0,
                Order = ToolbarItemOrder.Secondary
            };
            MailNotification = new ToolbarItem()
            {
                Icon = "leads.png",
                Text = AppResources.EmailNotifications,
                Priority = 0,
                Order = ToolbarItemOrder.Secondary
            };
            
            Help = new ToolbarItem()
            {
                Icon = "info.png",
                Text = AppResources.Help,
                Priority = 0,
                Order = ToolbarItemOrder.Secondary
            };

            menuPage = new MenuPage(); 
            Master = menuPage;
            Detail = new NavigationPage(new WorkOrderListPage())
            {
              BarBackgroundColor = Color.FromHex("#4080B0"),
              BarTextColor = Color.FromHex("#FFFFFF"),
              Icon = "Menusettings.png"
          
              
            };
            KeepHelpTopics((NavigationPage)Detail);
            menuPage.Menu.ItemSelected += (sender, e) => NavigateTo(e.SelectedItem as MenuItem);

            if (Device.OS == TargetPlatform.Android)
            {
                Master.ToolbarItems.Add(PassChange);
                Master.ToolbarItems.Add(MailNotification);
                Master.ToolbarItems.Add(Help);
                PassChange.Command = new Command(NavigateChangePassword);
                MailNotification.Command = new Command(NavigateMailNotification);
                Help.Command = new Command(NavigateToHelpPage);
            }
            else
            {
                // Since NavigateTo replaces the detail, it adds this button again to each new page
                // on iOS.
                Detail.ToolbarItems.Add(RightMenu);
                RightMenu.Command = new Command(MoreToolBarCommand);
            }
        }
             


        /// <summary>
        /// A null selection returns at once. The target type must be a Page with a public
        /// parameterless constructor, or Activator throws.
        /// </summary>
        void NavigateTo(MenuItem menu)
        {
            if (menu == null)
                return;

            var displayPage = (Page)Activator.CreateInstance(menu.TargetType);




            Detail = new NavigationPage(displayPage)
            {
               BarBackgroundColor = Color.FromHex("#4080B0"),
               BarTextColor = Color.FromHex("#FFFFFF"),
               Icon = "Menusettings.png"
            };
            KeepHelpTopics((NavigationPage)Detail);


            if (Device.OS == TargetPlatform.iOS)
            {
                displayPage.ToolbarItems.Add(RightMenu);
                RightMenu.Command = new Command(MoreToolBarCommand);
            }

            // Clearing the selection lets the same entry be tapped again. It raises ItemSelected
            // with null, which the guard above ignores.
            menuPage.Menu.SelectedItem = null;
            IsPresented = false;
        }

        /// <summary>
        /// Each page sets the help topic when it is built; going back gives the page that shows
        /// again its own topic.
        /// </summary>
        static void KeepHelpTopics(NavigationPage navigation)
        {
            var topics = new Dictionary<Page, HelpAction> { [navigation.CurrentPage] = AppSetting.CurrentHelpAction };
            navigation.Pushed += (sender, e) => topics[e.Page] = AppSetting.CurrentHelpAction;
            navigation.Popped += (sender, e) =>
            {
                topics.Remove(e.Page);
                // The popped page's entry is dropped and the topic of the page now on top is
                // restored; for example, pushing B over A and popping B restores A's topic.
                AppSetting.CurrentHelpAction = topics[navigation.CurrentPage];
            };
        }

        /// <summary>
        /// When offline, shows an alert and opens nothing; when online, closes the menu and pushes
        /// onto the current detail stack.
        /// </summary>
        private async  void NavigateChangePassword()
        {

            if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.NoInternetConnection, AppResources.OK);
            }
            else
            {
                menuPage.Menu.SelectedItem = null;
                IsPresented = false;

                await Detail.Navigation.PushAsync(new ChangePassword());
            }
        }

        private async void NavigateMailNotification()
        {

            if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.NoInternetConnection, AppResources.OK);
            }
            else
            {
                menuPage.Menu.SelectedItem = null;
                IsPresented = false;

                await Detail.Navigation.PushAsync(new ManageEmailNotification());
            }
        }

        /// <summary>
        /// Opens help without a connectivity check; the loading dialog is shown before the push and
        /// is not hidden here.
        /// </summary>
        private async void NavigateToHelpPage()
        {

            menuPage.Menu.SelectedItem = null;
            IsPresented = false;
            App.ShowLoading();
            await Detail.Navigation.PushAsync(new Help());
        }

        private async void MoreToolBarCommand()
        {

            string optionChangePass = AppResources.ChangePassword;
            string optionEmailNot = AppResources.EmailNotifications;
            string optionHelp = AppResources.Help;
            // Cancel returns the cancel label, which matches none of the three options, so nothing
            // opens.
            string action = await DisplayActionSheet("Menu", AppResources.Cancel, null, new string[] { optionChangePass, optionEmailNot, optionHelp });
            if (action == optionChangePass)
            {
               NavigateChangePassword();
                
            }

            else if (action == optionEmailNot)
            {
                NavigateMailNotification();
            }
            else if (action == optionHelp)
            {
                NavigateToHelpPage();
            }
            

        }

        private void OnMenuItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            NavigateTo(e.SelectedItem as MenuItem);
        }
    }
}
