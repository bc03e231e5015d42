/*
 * A Switch that adds bindable TextOn and TextOff captions, which default to "ON" and "OFF"; the
 * class itself only stores them.
 */
using Xamarin.Forms;

namespace AlnoVik.UI.Controls
{
	public class CustomSwitch : Switch
	{
		public static readonly BindableProperty TextOnProperty =
			BindableProperty.Create<CustomSwitch, string> (p => p.TextOn, "ON");

		public static readonly BindableProperty TextOffProperty =
			BindableProperty.Create<CustomSwitch, string> (p => p.TextOff, "OFF");

		public string TextOn {
			get { return (string)GetValue(TextOnProperty); }
			set { SetValue(TextOnProperty, value); }
		}

		public string TextOff {
			get { return (string)GetValue(TextOffProperty); }
			set { SetValue(TextOffProperty, value); }
		}
	}
}
