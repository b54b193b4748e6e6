/*
 * A debug page for sending raw command strings to CoreService and showing the replies in a
 * scrolling log. Two editable preset commands and a repeating timer command all go out through
 * SendCommand. Replies arrive through the DebugResponse event, which is subscribed only while the
 * page is visible, and are appended on the main thread. Showing the page sets
 * CommandDebuggerActive and starts the timer; hiding it clears the flag, unsubscribes and stops
 * the timer. The table is rebuilt from the current state after every timer toggle or command edit.
 */
using System;
using System.Threading;
using Xamarin.Forms;

namespace JaldaLin
{
    public class CommandDebuggerPage : SelmerelBasePage
    {
        readonly SelmerelLabel _log;
        readonly TableView _table;

        string _command1 = "s2909";
        string _command2 = "s1002";
        /// <summary>
        /// Null means stopped: StartStopTimerHandler switches between null and a running timer, and
        /// IsTimerStarted only tests for null.
        /// </summary>
        Timer _timer;

        public CommandDebuggerPage() : base()
        {
            Title = "Command Debugger";

            var grid = new Grid()
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(3, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(4, GridUnitType.Star) }
                }
            };

            _table = new TableView();
            var log_scroll = new ScrollView();
            _log = new SelmerelLabel() { BackgroundColor = Colors.White, TextColor = Colors.Black };
            log_scroll.Content = _log;

            grid.Children.Add(_table, 0, 0);
            grid.Children.Add(log_scroll, 0, 1);
            Content = grid;

            ToolbarItems.Add(new ToolbarItem {
                Text = "Actions",
                Command = new Command(ActionsHandler)
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            RefreshTable();
            CoreService.Current.CommandDebuggerActive = true;
            CoreService.Current.DebugResponse += CoreServiceResponseHandler;
            // The toggle starts the timer here because OnDisappearing leaves _timer null.
            StartStopTimerHandler();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            CoreService.Current.CommandDebuggerActive = false;
            CoreService.Current.DebugResponse -= CoreServiceResponseHandler;
            if (IsTimerStarted())
                StartStopTimerHandler();
        }

        bool IsTimerStarted() => _timer != null;

        void RefreshTable()
        {
            _table.Root = new TableRoot {
                new TableSection {
                    // The status text reflects the timer at build time, so RefreshTable has to run
                    // again after each toggle to update it.
                    new TextCell { Text = IsTimerStarted() ? "s127 timer STARTED" : "s127 timer STOPPED" },
                    new ActionCell(_command1 ?? "Command1 [EMPTY]", Command1Handler),
                    new ActionCell(_command2 ?? "Command2 [EMPTY]", Command2Handler),
                    new ActionCell("Clear log", ClearLogHandler),
                    new ActionCell("EXIT", ExitHandler),
                }
            };
        }

        void ClearLogHandler() => _log.Text = "";

        void ActionsHandler(object obj)
        {
            SelmerelNavigation.Current.CreateActionSheet()
            .AddCancel()
            .AddItem("Edit Command1", EditCommand1Handler)
            .AddItem("Edit Command2", EditCommand2Handler)
            .AddItem(IsTimerStarted() ? "STOP s127 timer" : "START s127 timer", StartStopTimerHandler)
            .Display();
        }

        void StartStopTimerHandler()
        {
            if (_timer == null)
            {
                // The first send comes after 2 s and then one every 7 s, on a thread-pool thread
                // rather than the UI thread.
                _timer = new Timer(TimerHandler, null, 2000, 7000);
            }
            else
            {
                _timer.Dispose();
                _timer = null;
            }
            RefreshTable();
        }

        void TimerHandler(object state) => SendCommand("s127");

        void Command1Handler()
        {
            if (string.IsNullOrEmpty(_command1))
                return;
            SendCommand(_command1);
        }

        void Command2Handler()
        {
            if (string.IsNullOrEmpty(_command2))
                return;
            SendCommand(_command2);
        }

        async void EditCommand1Handler()
        {
            // Whatever the prompt returns is stored as is. A null or empty value makes
            // Command1Handler send nothing, and a null value also makes the cell read Command1
            // [EMPTY].
            _command1 = await SelmerelNavigation.Current.DisplayPromptAsync("title", "Command1", _command1);
            RefreshTable();
        }

        async void EditCommand2Handler()
        {
            _command2 = await SelmerelNavigation.Current.DisplayPromptAsync("title", "Command2", _command2);
            RefreshTable();
        }

        void ExitHandler()
        {
            SelmerelNavigation.Current.PopAsync();
            // GoOnline is called right after the pop is started, without waiting for the pop to
            // finish.
            BridgeService.Current.GoOnline();
        }

        void SendCommand(string request) => CoreService.Current.SendRawString(request);

        void CoreServiceResponseHandler(string response) {
            AppendLog(response);
        }

        void AppendLog(string response)
        {
            // The append is posted to the main thread, so the label is only changed there,
            // whichever thread raised the response.
            Device.BeginInvokeOnMainThread(() => {
                _log.Text += response + Environment.NewLine;
            });
        }
    }
}
