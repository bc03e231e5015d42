using Xamarin.Forms;

namespace AlnoVik.MvvM.Controls
{
    /// <summary>
    /// The label the card pages use for their captions and values; it shows its text as a plain
    /// label does.
    /// </summary>
    public class FabricUILabel : Label
    {
    }
}
