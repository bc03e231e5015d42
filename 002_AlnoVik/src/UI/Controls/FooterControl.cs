/*
 * A tappable footer strip with one label that shows connection and sync status. It reads the
 * starting state from the connectivity plugin when it is built. After that, three MessagingCenter
 * subscriptions keep the label current: one for a connection flag, one for free status text and
 * one for sync results. Tapping the strip pushes the sync log page unless one is already open.
 */
using System;
using AlnoVik.MvvM.Views;
using AlnoVik.Sync;
using Xamarin.Forms;
using AlnoVik.Resx;
using Plugin.Connectivity;

namespace AlnoVik.UI.Controls
{
	public class FooterControl : StackLayout
	{
		private Label lbl;

		private bool isConnectedToInternet;

		public FooterControl()
		{
			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
			GestureRecognizers.Add(tapGestureRecognizer);

			BackgroundColor = Color.White;
			isConnectedToInternet = CrossConnectivity.Current.IsConnected;

			this.lbl = new Label()
			{
				TextColor = isConnectedToInternet ? Color.Green : Color.FromHex("#E69434"),
				Text = isConnectedToInternet ? AppResources.Connected : AppResources.NotConnected,
				Margin = new Thickness(5, 2, 0, 2),
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
			};

			this.Children.Add(lbl);

			// Each control subscribes as itself, and the handlers reach only its own fields, so
			// the subscriptions end when the control is collected with its page.
			MessagingCenter.Subscribe<string, bool>(this, "ConnectionStatus", 
					(sender, isConnected) => {
						isConnectedToInternet = isConnected;
						if(isConnected)
						{
							lbl.Text = AppResources.Connected;
							lbl.TextColor = Color.Green;
						}
						else
						{
							lbl.Text = AppResources.NotConnected;
							lbl.TextColor = Color.FromHex("#E69434");
						}
					});

			// This text replaces the label without changing isConnectedToInternet, so a later
			// ConnectionStatus or SyncLog message overwrites it.
			MessagingCenter.Subscribe<string, string>(this, "ConnectionStatusText",
				(sender, message) =>
				{
					lbl.Text = message;
					lbl.TextColor = Color.FromHex("#E69434");
				});

			MessagingCenter.Subscribe<string, SyncResult>(this, "SyncLog",
				(sender, result) =>
				{
					var statusText = "";
					if (isConnectedToInternet)
					{
						statusText = AppResources.Connected;
							lbl.TextColor = Color.Green;
					}
					else
					{
						statusText = AppResources.NotConnected;
							lbl.TextColor = Color.FromHex("#E69434");
					}

					// For example, when connected and the sync message is M, the label shows the
					// Connected text followed by "( M )"; when offline, the sync message is left
					// out.
					if(isConnectedToInternet)
					{
						statusText += "( " + result.SyncMessage + " )";
					}

					lbl.Text = statusText;

					// Once the message contains the Finished_At text, DelayControl removes the
					// sync detail after a pause.
					if (result.SyncMessage.Contains(AppResources.Finished_At))
					{
						DelayControl();
					}
				});
		}

		private async void DelayControl()
		{
			// After five seconds the label falls back to the plain status text, and the colour set
			// by the last handler stays as it is.
			await System.Threading.Tasks.Task.Delay(5000);

			if (isConnectedToInternet)
			{
				lbl.Text = AppResources.Connected;
			}
			else
			{
				lbl.Text = AppResources.NotConnected;
			}
		}

		async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			if (SyncLogPage.IsOpened)
				return;

			await Navigation.PushAsync(new SyncLogPage());
		}
	}
}
