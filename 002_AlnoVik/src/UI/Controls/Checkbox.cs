/*
 * A checkbox view whose IsChecked change callback drives everything else: each change raises
 * Checked and, when Data is set, copies the new state into the two-way Update property and runs
 * the CheckboxChanged command with it.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace AlnoVik.UI.Controls
{
	public class Checkbox : View
	{
		public event EventHandler Checked;

		/// <summary>
		/// IsChecked defaults to true, and the change callback passes the new value n on to
		/// OnChecked, so the chain runs only when the stored value actually changes.
		/// </summary>
		public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create<Checkbox,bool>( p => p.IsChecked, true, BindingMode.OneWay, null, (s,o,n) => { (s as Checkbox).OnChecked(new EventArgs(), n); });
		public static readonly BindableProperty ColorProperty = BindableProperty.Create<Checkbox,Color>( p => p.Color, Color.Default, BindingMode.OneWay, null, null);
		public static readonly BindableProperty DataProperty = BindableProperty.Create<Checkbox,object>( p => p.Data, null, BindingMode.OneWay, null, null);
		/// <summary>
		/// Update is two-way so that the copy of IsChecked made in OnChecked reaches a bound
		/// source.
		/// </summary>
		public static readonly BindableProperty UpdateProperty = BindableProperty.Create<Checkbox, bool>(p => p.Update, false, BindingMode.TwoWay, null, null);
		public static readonly BindableProperty CheckboxChangedProperty = BindableProperty.Create<Checkbox, ICommand>(w => w.CheckboxChanged, default(ICommand), BindingMode.OneWay, null, null); //null means: no delegate;

		public ICommand CheckboxChanged
		{
			get { return (ICommand)GetValue(CheckboxChangedProperty); }
			set { SetValue(CheckboxChangedProperty, value); }
		}
		public bool IsChecked {
			get { return (bool)GetValue(Checkbox.IsCheckedProperty); }
			set { SetValue(Checkbox.IsCheckedProperty, value); }
		}
		public Color Color
		{
			get { return (Color)GetValue(ColorProperty); }
			set { SetValue(ColorProperty, value); }
		}

		public object Data
		{
			get { return GetValue(DataProperty); }
			set { SetValue(DataProperty, value); }
		}

		public bool Update
		{
			get { return (bool)GetValue(Checkbox.UpdateProperty); }
			set { SetValue(Checkbox.UpdateProperty, value); }
		}

		protected virtual void OnChecked (EventArgs e, bool IsCheck) 
		{
			if (Checked != null)
				Checked (this, e);

			// Without Data, only the Checked event fires, and Update and the command are left
			// untouched.
			if (Data != null) {
				if (IsCheck)
					Update = true;
				else
					Update = false;
				// The command gets the new checked state as its parameter for both CanExecute and
				// Execute.
				if ( CheckboxChanged != null && CheckboxChanged.CanExecute(IsCheck) )
					CheckboxChanged.Execute(IsCheck);
			}
		}
	}
}
