/*
 * An Image that acts as a button: the tap gesture added in the constructor runs the bound OnCLick
 * command with CommandParameter.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace AlnoVik.UI.Controls
{
	public class ImageButton : Image
	{
		public static readonly BindableProperty OnCLickProperty = BindableProperty.Create<ImageButton, ICommand>(w => w.OnCLick, default(ICommand), BindingMode.OneWay, null, null); //null means: no delegate;
		public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create<ImageButton, object>(w => w.CommandParameter, default(object), BindingMode.OneWay, null, null); //null means: no delegate;

		public ICommand OnCLick
		{
			get { return (ICommand)GetValue(OnCLickProperty); }
			set { SetValue(OnCLickProperty, value); }
		}

		public object CommandParameter
		{
			get { return GetValue(CommandParameterProperty); }
			set { SetValue(CommandParameterProperty, value); }
		}

		public ImageButton()
		{
			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += (s, e) =>
			{
				// With no command, or when CanExecute returns false for the current parameter, the
				// tap is ignored; the parameter is read at tap time, so later changes to it take
				// effect.
				if (OnCLick != null && OnCLick.CanExecute(CommandParameter))
					OnCLick.Execute(CommandParameter);
			};
			GestureRecognizers.Add(tapGestureRecognizer);
		}
	}
}
