/*
 * Image cell for menu rows, with a fixed hex text color.
 */
using Xamarin.Forms;

namespace AlnoVik.UI.MasterDetail
{
    public class MenuCell : ImageCell
    {
        public MenuCell()
        {
           
            TextColor = Color.FromHex("212121");
        }
    }
}
