/*
 * Explains a failed connection and offers two recovery actions plus OK, laid out in a five-row,
 * two-column grid where every label and button spans both columns. Rows alternate between message
 * and action: message one, connect button, message two, refresh button, message three. Each
 * handler closes the popup after doing its action. Only OK sets a result, and it also turns
 * seamless mode on.
 */
using System;
using JaldaLin.Strings;
using Xamarin.Forms;

namespace JaldaLin
{
    public class ConnectFailedPopup : SelmerelPopup
    {
        private readonly Label _label1;
        private readonly Label _label2;
        private readonly Label _label3;
        private readonly TextButton _connectButton;
        private readonly TextButton _refreshButton;

        public ConnectFailedPopup()
        {
            // The title and the first message pass through Utils.Esp32OrBox before display;
            // messages two and three are used as they are.
            Title = Utils.Esp32OrBox(Localization.Current.bt_alert_connfail_title);

            var layout = new Grid();

            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Two equal star columns; every child spans both, so the split only matters for a
            // child placed without a span.
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            _label1 = new MyLabel { Text = Utils.Esp32OrBox(Localization.Current.connection_failed_message1) };
            layout.Children.Add(_label1, 0, 0);
            Grid.SetColumnSpan(_label1, 2);

            _label2 = new MyLabel { Text = Localization.Current.connection_failed_message2 };
            layout.Children.Add(_label2, 0, 2);
            Grid.SetColumnSpan(_label2, 2);

            _label3 = new MyLabel { Text = Localization.Current.connection_failed_message3 };
            layout.Children.Add(_label3, 0, 4);
            Grid.SetColumnSpan(_label3, 2);

            _connectButton = new TextButton{ Text = Localization.Current.sidebar_connect } ;
            _connectButton.TextColor = Color.AntiqueWhite;
            _connectButton.Clicked += ConnectButtonClickedHandler;
            layout.Children.Add(_connectButton, 0, 1);
            Grid.SetColumnSpan(_connectButton, 2);

            _refreshButton = new TextButton { Text = Localization.Current.sidebar_refresh_connection };
            _refreshButton.TextColor = Color.AntiqueWhite;
            _refreshButton.Clicked += RefreshButtonHandler;
            layout.Children.Add(_refreshButton, 0, 3);
            Grid.SetColumnSpan(_refreshButton, 2);

            Content = layout;
            AddButton(Localization.Current.general_ok, OkButtonHandler);
        }

        /// <summary>
        /// Reconnects to whichever bridge the service reports as last connected, then closes
        /// without touching PopupResult.
        /// </summary>
        private void ConnectButtonClickedHandler(object sender, EventArgs e)
        {
            BridgeConnector.ConnectFromUser(BridgeService.Current.GetLastConnectedBridge());
            Close();
        }

        /// <summary>
        /// Asks the current bridge service to reconnect and closes; PopupResult stays unchanged
        /// here as well.
        /// </summary>
        private void RefreshButtonHandler(object sender, EventArgs e)
        {
            BridgeService.Current.Reconnect();
            Close();
        }

        /// <summary>
        /// The only handler that reports OK, and besides closing it enables the seamless
        /// power-scheme preference.
        /// </summary>
        private void OkButtonHandler(object sender, EventArgs e)
        {
            PopupResult = PopupResult.OK;

            PowerSchemePref.IsSeamlessModeEnabled = true;
            Close();
        }

        /// <summary>
        /// Shared style for the three messages: word-wrapped, silver, start-aligned text.
        /// </summary>
        private class MyLabel : SelmerelLabel
        {
            public MyLabel()
            {
                LineBreakMode = LineBreakMode.WordWrap;
                TextColor = Color.Silver;
                HorizontalTextAlignment = TextAlignment.Start;
            }
        }
    }
}
