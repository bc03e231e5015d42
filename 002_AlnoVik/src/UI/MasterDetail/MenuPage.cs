/*
 * Master side of the menu root: a white page whose only child is the menu list, exposed as Menu so
 * RootPage can handle selections.
 */
using AlnoVik.Configuration;
using Xamarin.Forms;

namespace AlnoVik.UI.MasterDetail
{
    public class MenuPage : ContentPage
    {
        public ListView Menu { get; set; }

        public MenuPage()
        {
            Icon = "settings.png";
            Title = "menu"; 
            BackgroundColor = Color.FromHex("FFFFFF");

            Menu = new MenuListView();

            var menuLayout = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            menuLayout.Children.Add(Menu);
          
            Content = menuLayout;       
        }
    }
}
