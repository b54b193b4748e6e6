/*
 * Hosts the DMX tester, where two text radio buttons set a radio group value of 0 or 1, which
 * shows the manual or auto tab. On appearing, it shows the manual tab and starts a timer that
 * calls CrmxDmxTester.SendHeartBeat at once and then every 20 seconds. Tabs call ScheduleHeartBeat
 * on each send, which moves the next tick a full period away, so heartbeats go out only after 20
 * seconds without other traffic. On disappearing, the timer is disposed and SendClose is called.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Xamarin.Forms;

namespace JaldaLin
{
    public class CrmxDmxTesterPopup : CrmxBasePopup
    {
        /// <summary>
        /// Milliseconds, used both as the delay and as the period of the timer.
        /// </summary>
        private const int HEARTBEAT_PERIOD = 20000;

        private readonly RadioGroup<int, IRadioButton> _tabRadioGroup;
        private readonly CrmxDmxTesterTabContainer _tabs;

        private Timer _heartBeatTimer;

        public CrmxDmxTesterPopup()
        {
            Title = Localization.Current.todo_crmx_dmx_tester;

            var manual = new TextRadioButton { Text = Localization.Current.todo_crmx_manual };
            var auto = new TextRadioButton { Text = Localization.Current.todo_crmx_auto };
            _tabRadioGroup = new RadioGroup<int, IRadioButton>
            {
                Buttons = new Dictionary<int, IRadioButton> 
                { 
                    [0] = manual,
                    [1] = auto
                }
            };
            _tabRadioGroup.ValueChanged += TabRadioGroupOnValueChanged;

            var tabGrid = new Grid { ColumnSpacing = SelmerelSizes.Spacing };
            tabGrid.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition{ Width = GridLength.Star },
                new ColumnDefinition{ Width = GridLength.Star }
            };
            tabGrid.Children_Add(manual, 0, 0);
            tabGrid.Children_Add(auto, 1, 0);

            var grid = new Grid();
            grid.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star }
            };
            // Two tabs, whose indexes match the radio group keys 0 and 1.
            _tabs = new CrmxDmxTesterTabContainer(this, 2);
            grid.Children_Add(tabGrid, 0, 0);
            grid.Children_Add(_tabs, 0, 1);

            AddButton(Localization.Current.general_done, DoneClicked);

            Content = grid;
        }

        private void DoneClicked(object sender, EventArgs e)
        {
            PopupResult = PopupResult.Closed;
            Close();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // Every appearance starts on the manual tab, whichever tab was shown before.
            ShowManualTab();

            StartHeartBeatTimer();
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();

            StopHeartBeatTimer();

            CrmxDmxTester.SendClose();
        }

        private void ShowManualTab() =>
            _tabRadioGroup.Value = 0;

        private void ShowAutoTab() =>
            _tabRadioGroup.Value = 1;

        private void TabRadioGroupOnValueChanged(object sender, ValueChangedEventArgsT<int> e) =>
            ShowTab(e.NewValue);

        private void ShowTab(int index) =>
            _tabs.ShowTab(index);

        private void StartHeartBeatTimer()
        {
            // A due time of 0 fires the first heartbeat at once, then one every period.
            _heartBeatTimer = new Timer(HeartBeatTimerHandler, null, 0, HEARTBEAT_PERIOD);
        }

        private void StopHeartBeatTimer()
        {
            // Expects the timer started in OnAppearing. Setting it to null afterwards makes
            // ScheduleHeartBeat ignore later calls.
            _heartBeatTimer.Dispose();
            _heartBeatTimer = null;
        }

        public void ScheduleHeartBeat()
        {
            // Later sends skip rescheduling while no timer exists, before appearing or after
            // disappearing.
            if (_heartBeatTimer != null)
                _heartBeatTimer.Change(HEARTBEAT_PERIOD, HEARTBEAT_PERIOD);
        }

        /// <summary>
        /// System.Threading.Timer runs this callback on a thread-pool thread, not the UI thread.
        /// </summary>
        private void HeartBeatTimerHandler(object state)
        {
            Console.WriteLine("!!!!!!!!!!!! DMX HEARTBEAT !!!!!!!!!!!");
            CrmxDmxTester.SendHeartBeat();
        }
    }
}
