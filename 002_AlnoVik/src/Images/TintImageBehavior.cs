using Xamarin.Forms;

namespace AlnoVik.Images
{
    /// <summary>
    /// Carries the colour an icon is drawn in. Shared code has no way to recolour a bitmap, so the
    /// colour stays on the behaviour for a platform renderer to read.
    /// </summary>
    public class TintImageBehavior : Behavior<Image>
    {
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(TintImageBehavior), Color.Default);

        public Color TintColor
        {
            get { return (Color)GetValue(TintColorProperty); }
            set { SetValue(TintColorProperty, value); }
        }
    }
}
