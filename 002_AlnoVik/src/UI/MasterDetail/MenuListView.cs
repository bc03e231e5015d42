/*
 * List view showing MenuListData rows through MenuCell, with each cell's text bound to Title and
 * its image to IconSource.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace AlnoVik.UI.MasterDetail
{
    public class MenuListView : ListView
    {
        public MenuListView()
        {
            List<MenuItem> data = new MenuListData();

            ItemsSource = data;



            
            VerticalOptions = LayoutOptions.Start;
            BackgroundColor = Color.Transparent;
            SeparatorVisibility = SeparatorVisibility.Default;
            var cell = new DataTemplate(typeof(MenuCell));
            cell.SetBinding(TextCell.TextProperty, "Title");
            cell.SetBinding(ImageCell.ImageSourceProperty, "IconSource");
            
            ItemTemplate = cell;

            // Only iOS gets a 25-unit top margin; every row is a fixed 50 units high.
            if (Device.OS == TargetPlatform.iOS)
            {
                this.Margin = new Thickness(0, 25, 0, 0);
            } 
            RowHeight=50;
        }
    }
}
