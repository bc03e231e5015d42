/*
 * A radio button view that keeps its checked state, caption, text colour and font size as bindable
 * properties and tells listeners about checked changes from its setter.
 */
using AlnoVik.Extensions;
using Xamarin.Forms;

namespace AlnoVik.UI.Controls
{
	public class CustomRadioButton : View
	{
		public static readonly BindableProperty CheckedProperty =
			BindableProperty.Create<CustomRadioButton, bool>( p => p.Checked, false);

		public static readonly BindableProperty TextProperty =
			BindableProperty.Create<CustomRadioButton, string>( p => p.Text, string.Empty);

		public System.EventHandler<Helpers.EventArgs<bool>> CheckedChanged;

		public static readonly BindableProperty TextColorProperty =
			BindableProperty.Create<CustomRadioButton, Color>( p => p.TextColor, Color.Black);

		public static readonly BindableProperty FontSizeProperty =
			BindableProperty.Create<CustomRadioButton, float>( p => p.FontSize, 12f );

		public bool Checked
		{
			get { return (bool)GetValue(CheckedProperty); }
			// CheckedChanged fires on each assignment through this setter, even when the value is
			// the same; a value applied by a binding goes through SetValue directly and raises
			// nothing.
			set {
				SetValue(CheckedProperty, value);
				// Copying the field first makes the null check and the call use the same delegate.
				var checkedChanged = CheckedChanged;
				if (checkedChanged != null)
					checkedChanged.Invoke(this, value);
			}
		}

		public string Text {
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public Color TextColor
		{
			get { return (Color)GetValue(TextColorProperty); }
			set { SetValue(TextColorProperty, value); }
		}

		public float FontSize
		{
			get { return (float)GetValue(FontSizeProperty); }
			set { SetValue(FontSizeProperty, value); }
		}

		public int Id {
			get;
			set;
		}
	}
}
