/*
 * Edits one set target: it pages through the set's positions, lists the lights at the current
 * position, and lets the user add lights, remove them or append positions. Changes are queued as
 * box commands in a shared list and flushed in one batch, either by the refresh timer or directly
 * after a removal. A one-second timer redraws the light list from the data service and, about once
 * a minute, sends a tapping request that carries a fresh token and a short prompt text. Leaving
 * the page sends the matching stop command with the last token. _position decides which slot every
 * query and command targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace JaldaLin
{
    public class SetEditTalkbackPage : BaseTargetEditPage
    {
        /// <summary>
        /// Upper bound on positions in a set; AddPositionHandler cuts SetSize to it and disables
        /// the add button once it is reached.
        /// </summary>
        const int MAX_SIZE = 128;
        /// <summary>
        /// TappingMessage is cut to this many characters; a three-digit address, position and size,
        /// as in "ADD TO SET 255 AT 128 of 128 ?", gives exactly 30.
        /// </summary>
        const int TAPPING_MESSAGE_MAX_LENGTH = 30;

        /// <summary>
        /// Static, so it is shared by every instance of the page and each tapping request takes the
        /// next value.
        /// </summary>
        static int _nextTappingToken;

        /// <summary>
        /// Zero-based index of the shown position; SetPosition keeps it within 0..SetSize-1 and the
        /// UI shows it one-based.
        /// </summary>
        int _position;
        readonly SelmerelTimer _refreshTimer;
        /// <summary>
        /// Tick count since the last Refresh; a tapping request goes out when it is a multiple of
        /// 60 before the increment, so the seed passed to Refresh sets the delay to the next
        /// request.
        /// </summary>
        int _refreshCounter;
        /// <summary>
        /// Token of the most recent tapping request, reused by TappingStop so the stop matches it;
        /// stays 0 if no request was made.
        /// </summary>
        int _tappingToken;
        /// <summary>
        /// Pending commands; the Add... methods append to it, and SendCommands and SendCommands2
        /// drain it in one batch.
        /// </summary>
        readonly List<BoxCommand> _commands = new List<BoxCommand>();

        readonly SelmerelImageButton _testButton;
        readonly AddLightsButton _addLightsButton;
        readonly LightSelectionListView _lightsView;
        readonly SetPositionView _positionView;

        public SetEditTalkbackPage(ITarget target, bool autoDetection) : base(target)
        {
            Title = IsFlow ? Localization.Current.targets_name_flow_set : Localization.Current.targets_name_sync_set;
            if(target.IsSoloSet)
            {
                // Solo sets allow a longer name in the header.
                _header.NameMaxLength = 44;
            }
            _testButton = new ToolbarButton("toolbar_icon_test_pattern.png")
            {
                HorizontalOptions = LayoutOptions.End
            };
            _testButton.Clicked += () => SetCommon.Test(_target);
            _navigationBar.Children.Add(_testButton);

            _addLightsButton = new AddLightsButton()
            {
                BackgroundColor = App.Colors.DarkGrayColor,
                HeightRequest = 60
            };
            _addLightsButton.Clicked += SelectLightsForCurrentPosition;

            _lightsView = new LightSelectionListView();
            // Tapping a light in the list starts its removal, with a confirmation first.
            _lightsView.LightSelected += RemoveLight;
            _lightsView.Footer = _addLightsButton;

            var labelInfo = new SelmerelLabel
            {
                Text = Localization.Current.targets_edit_sync_set_headline,
                BackgroundColor = App.Colors.DarkGrayColor,
                TextColor = Color.Silver,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HeightRequest = 40
            };

            _positionView = new SetPositionView();

            // Row 0 holds the header, row 1 the position navigator for flow sets or a fixed
            // headline otherwise, and row 2 fills the rest with the light list.
            Content = new Grid
            {
                RowSpacing = 8,
                Padding = new Thickness(8),
                RowDefinitions =
                {
                  new RowDefinition
                  {
                      Height = App.Sizes.StandardHeight
                  },
                  new RowDefinition
                  {
                      Height = GridLength.Auto
                  },
                  new RowDefinition
                  {
                      Height = GridLength.Star
                  }
                },
                Children =
                {
                    _header,
                    {
                        IsFlow ? (View)_positionView : labelInfo,
                        0, 1
                    },
                    {
                        _lightsView,
                        0,2
                    }
                }
            };

            _positionView.Prev.Clicked += PreviousPositionHandler;
            _positionView.Next.Clicked += NextPositionHandler;
            _positionView.Add.Clicked += AddPositionHandler;
            // With auto-detection the add-lights button is disabled, so lights can only be removed
            // here.
            if(autoDetection)
            {
                _addLightsButton.IsEnabled = !autoDetection;
            }
            // Shows the first position before the timer exists; if SetSize is 0 the call returns
            // early and the navigator keeps its placeholder text.
            SetPosition(0);
            // The timer is only created here; OnAppearing starts it through Refresh.
            _refreshTimer = new SelmerelTimer(OnRefresh);
        }

        private void FlowSetLightsDiscoveredHandler(ACK_BROADCAST_INFO_016 ack)
        {
        }

        private void LightsDiscoveringHandler()
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Raised while this page is visible and lowered again in OnDisappearing.
            App.Current.Service.HighPriority = true;
            // Counter 0 means the first tick, which fires at once, also sends a tapping request.
            Refresh();

        }

       

        protected override void OnDisappearing()
        {
            // The stop goes out before the priority drops and the timer is disposed, using the
            // token of the last request.
            TappingStop();
            App.Current.Service.HighPriority = false;
            _refreshTimer?.Dispose();
            LightIdentifyHelper.ClearLights();

            base.OnDisappearing();
        }

        void Refresh(int refreshCounter = 0)
        {
            _refreshCounter = refreshCounter;
            // Due time 0 and period 1000 ms: the first tick runs at once, then one per second.
            _refreshTimer.Change(0, 1000);
        }

        void OnRefresh(object state)
        {
            // Data service reads and view updates are marshalled to the main thread; the counter
            // check and sending below run directly in the timer callback.
            Device.BeginInvokeOnMainThread(() =>
            {
                var lights = DataService.Instance.GetLightsForTarget(_target, _position).ToList();
                _testButton.IsEnabled = DataService.Instance.AnyLightsForTarget(_target);
                _lightsView.RefreshLights(lights);
            });

            // Post-increment: with counter 0 the first tick sends; with 55 the sixth tick (counter
            // 60) sends, about five seconds later; afterwards every 60 ticks. Commands already
            // queued go out in the same batch.
            if(_refreshCounter++ % 60 == 0)
            {
                AddTappingRequestCommand();
                SendCommands();
            }
        }

        string TappingMessage
        {
            get
            {
                // Flow sets name the one-based position and the set size, sync sets only the
                // address. Example: address 12, position 0, size 3 gives "ADD TO SET 12 AT 1 of 3
                // ?", 25 characters.
                var message = IsFlow ? $"ADD TO SET {_target.SetAddress} AT {_position + 1} of {_target.SetSize} ?" : $"ADD TO SET {_target.SetAddress} ?";
                // Longer text is truncated to the limit rather than rejected.
                if (message.Length > TAPPING_MESSAGE_MAX_LENGTH)
                {
                    System.Diagnostics.Debugger.Break();
                    message = message.Substring(0, TAPPING_MESSAGE_MAX_LENGTH);
                }
                return message;
            }
        }

        /// <summary>
        /// Queues parameter 605 as a no-target command, with the set address as two hex digits and
        /// the size as four, e.g. address 3 and size 5 give "030005". Nothing is sent here; it goes
        /// out with the next flush.
        /// </summary>
        void AddAdjustSetCommand()
        {
            var address = _target.SetAddress;
            var size = _target.SetSize;
            var command = new BoxCommand
            {
                IsNoTargetCommand = true
            };
            var data = $"{address:X2}{size:X4}";

            command.AddParam(605, data);

            _commands.Add(command);
        }
        /// <summary>
        /// Takes a new token from the shared counter, then queues parameter 608 for the target
        /// TargetFactory returns for 1 and the prompt text, with the position sent one-based.
        /// Example: address 3, size 5, position 0 give "0300000005000000010100".
        /// </summary>
        void AddTappingRequestCommand()
        {
            _tappingToken = _nextTappingToken++;

            var address = _target.SetAddress;
            var size = _target.SetSize;
            var pos = _position + 1;

            var param = 1;
            var reserved = 0;

            var data = TappingMessage;

            var command = new BoxCommand();

            command.AddTarget(TargetFactory.GetTarget(1, data));

            // address 1, size 4, position 4, param 1
            var commandData = $"{address:X2}{size:X8}{pos:X8}{param:X2}{reserved:X2}";

            command.AddParam(608, commandData);

            _commands.Add(command);
        }

        void SendCommands()
        {
            // Copies and clears the queue before sending, so the list passed on is not changed by
            // commands queued later.
            var commandsToSend = new List<BoxCommand>(_commands);
            _commands.Clear();

            App.Current.Service.SendCommandsBatch(commandsToSend);
        }

        /// <summary>
        /// Drains the queue like SendCommands but sends through MultiUuidSenderAsync; being async
        /// void, it returns to its caller at the first await.
        /// </summary>
        async void SendCommands2()
        {
            var commandsToSend = new List<BoxCommand>(_commands);
            _commands.Clear();

            await MultiUuidSenderAsync.SendCommands(commandsToSend);
        }

        /// <summary>
        /// Sends parameter 604 at once instead of queuing it: param 0, the last token as eight hex
        /// digits, flag 1, then the prompt text as plain characters, e.g. token 7 gives
        /// "000000000701" followed by the text.
        /// </summary>
        void TappingStop()
        {
            const int param = 0;
            const int flag = 1;
            var token = _tappingToken;
            var data = TappingMessage;

            var commandData = $"{param:X2}{token:X8}{flag:X2}{data}";

            var cmdTapping = new BoxCommand
            {
                IsNoTargetCommand = true
            };
            cmdTapping.AddParam(604, commandData);
            App.Current.Service.SendCommand(cmdTapping, tryTwice: true, delay: 0);
        }

        async void RemoveLight(LightCellViewModelBase vm)
        {
            var light = vm.Light;
            // Cancelling the confirmation leaves the set untouched.
            if(!await DisplayConfirmationAlert(light.Name, Localization.Current.targets_edit_option_remove_light))
            {
                return;
            }
            // Seeds the counter at 5; if the removal goes ahead, ChangePosition in the overload
            // resets it to 55.
            Refresh(5);
            RemoveLight(light);
        }

        /// <summary>
        /// Finds the light's slot for this set address and queues a setup command for it with
        /// target 0, set address 0 and position -1. A negative slot ends the method before anything
        /// is queued, sent or refreshed.
        /// </summary>
        async void RemoveLight(ILight lightToRemove, bool removePosition = false)
        {
            var newPosition = _position;

            var address = _target.SetAddress;
            var size = _target.SetSize;

            var slotToRemove = SetHelper.GetSlot(lightToRemove, address);
            if (slotToRemove < 0) return;

            var command = new BoxCommand();
            command = SetHelper.CreateSetupSetsCommand(lightToRemove, slotToRemove, target: 0, setAddress: 0, position: -1, remove: false);
            _commands.Add(command);

            // A position is only dropped in sets larger than two, when requested, when no other
            // light remains at it and when the user confirms.
            if (size > 2 && removePosition)
            {
                var lightsToShiftUp = DataService.Instance.GetLightsForTarget(_target, _position).Where(l => !l.Uuid.Equals(lightToRemove.Uuid)).ToList();
                // is the only light in current position?
                removePosition = !lightsToShiftUp.Any();
                if (removePosition)
                {
                    removePosition = await DisplayConfirmationAlert(LocalizationTodo.target_edit_remove_flow_set_position_confirmation);
                }
                if (removePosition)
                {
                    // Moves each light in later positions one step down, e.g. with size 4,
                    // removing position 1 rewrites the lights at 2 and 3 to 1 and 2.
                    for (int position = _position + 1; position < size; position++)
                    {
                        var lightsInPos = DataService.Instance.GetLightsForTarget(_target, position).ToList();
                        foreach (var light in lightsInPos)
                        {
                            command = SetHelper.CreateSetupSetsCommand(light, address, size, position - 1, change: true);
                            _commands.Add(command);
                        }
                    }

                    // Stays at 0 when the first position is removed, otherwise shows the previous
                    // one.
                    newPosition = _position == 0 ? 0 : _position - 1;

                    // Lowered before AddAdjustSetCommand reads it, so the 605 command carries the
                    // new size and ChangePosition checks against it.
                    _target.SetSize--;
                    AddAdjustSetCommand();
                }
            }

            // Flushes the queue without waiting for the send to finish.
            SendCommands2();

            // Counter 55 makes the timer send a tapping request about five seconds later.
            ChangePosition(newPosition, 55);
        }

        /// <summary>
        /// Opens light selection for this set address; when it finishes, the lights go to whatever
        /// _position holds at that moment.
        /// </summary>
        async void SelectLightsForCurrentPosition()
        {
            var page = new LightSelectionPage(_target.SetAddress, true);
            page.Finished += lights =>
            {
                SetLightsForPosition(_position, lights);
            };
            await SelmerelNavigation.PushAsync(page);
        }

        /// <summary>
        /// Lights are cleaned for the set address and checked first; if the check fails nothing is
        /// sent and the selection page stays open. Otherwise the setup commands go out directly,
        /// not through the queue, and the page is popped.
        /// </summary>
        async void SetLightsForPosition(int position, IEnumerable<ILight> lights)
        {
            SetHelper.CleanLights(lights, _target.SetAddress);

            var deviceDetected = await SetCommon.CheckLights(lights);
            if (!deviceDetected) return;

            await MultiUuidSenderAsync.SendCommands(SetHelper.CreateSetupSetsCommands(lights, _target.SetAddress, _target.SetSize, position));
            await SelmerelNavigation.PopAsync();
        }

        async void AddPositionHandler()
        {
            // The popup offers at most the positions left below MAX_SIZE, e.g. 128 - 5 = 123.
            var maxValue = MAX_SIZE - _target.SetSize;
            var popup = new AddFlowSetPositionsPopup(maxValue);
            var result = await popup.Show(App.CurrentPage);

            if (result != PopupResult.OK) return;
            var numOfPositionsAdded = popup.Value;
            if (numOfPositionsAdded <= 0)
            {
                System.Diagnostics.Debugger.Break();
                return;
            }

            // Any total above MAX_SIZE is cut to MAX_SIZE.
            if (_target.SetSize + numOfPositionsAdded > MAX_SIZE)
            {
                System.Diagnostics.Debugger.Break();
                _target.SetSize = MAX_SIZE;
            }
            else
            {
                _target.SetSize += numOfPositionsAdded;
            }

            _positionView.Add.IsEnabled = _target.SetSize < MAX_SIZE;

            // The 605 command is only queued; ChangePosition with counter 0 makes the next tick,
            // which runs at once, send it together with a tapping request for the new last
            // position. Example: size 4 plus 3 gives 7 and the page jumps to index 6.
            AddAdjustSetCommand();

            ChangePosition(_target.SetSize - 1);
        }

        void PreviousPositionHandler()
        {
            ChangePosition(_position - 1);
        }

        void NextPositionHandler()
        {
            ChangePosition(_position + 1);
        }

        /// <summary>
        /// Each navigation redraws at once; the counter decides when the next tapping request goes
        /// out, with 0 meaning on the first tick.
        /// </summary>
        void ChangePosition(int newPosition, int counter = 0)
        {
            SetPosition(newPosition);
            Refresh(counter);
        }

        /// <summary>
        /// Out-of-range indices are ignored and the current position stays. At the last position
        /// Add replaces Next in the same navigator cell. Example: size 3 and index 2 show position
        /// 3, enable Prev, show Add and hide Next.
        /// </summary>
        void SetPosition(int newPosition)
        {
            if (newPosition < 0) return;
            if (newPosition >= _target.SetSize) return;
            _position = newPosition;
            _positionView.Text.Text = SetCommon.FormatFlowSetLightsInPositionString(_target.SetSize, _position + 1);
            _positionView.Prev.IsEnabled = _position > 0;
            var maximumPosition = _position + 1 == _target.SetSize;
            _positionView.Add.IsVisible = maximumPosition;
            _positionView.Next.IsVisible = !maximumPosition;
        }

        /// <summary>
        /// Renames the light only for a saved (non-zero Id) solo set whose header name differs; the
        /// light is found by the target's light UUID and the rename is awaited inside this
        /// override.
        /// </summary>
        protected override async Task OnNavigatingBack()
        {
            // abort on new insert command
            if (_target.Id == 0) return;
            var newName = _header.Name;
            // name not changed
            if (newName.Equals(_target.Name)) return;
            // not solo set
            if (!_target.IsSoloSet) return;

            var light = DataService.Instance.FindLights(l => l.Uuid.Equals(_target.LightUuid)).FirstOrDefault();
            if(light == null)
            {
                System.Diagnostics.Debugger.Break();
                return;
            }

            await LightChangeNameHelper.Run(light, newName);
        }
    }
}
