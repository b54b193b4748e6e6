/*
 * Runs one or more light rename requests behind a modal progress popup, closing with OK only if at
 * least one item was enabled and every enabled item succeeded. OnAppearing raises the service
 * priority and starts Process, which passes enabled items one at a time to a single
 * LightChangeNameWorker and stops at the first failure or exception. The worker sends the rename
 * command once, then re-reads the light's name attribute each second and compares the light's
 * state with the request. It completes with true on a match, false after 30 unmatched checks, or
 * cancelled when the Cancel button calls Cancel. A success also copies the light's name onto the
 * matching stored target.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightChangeNameProgressPopup : BasePopup
    {
        private const string TAG = "LightChangeName/LightChangeNameProgressPopup";

        /// <summary>
        /// Created only in macro mode, where it shows the item currently being processed; Process
        /// checks for null before binding it.
        /// </summary>
        private readonly LightChangeNameItemView _info;
        private readonly IEnumerable<LightChangeNameItem> _items;

        private LightChangeNameWorker _worker;

        public LightChangeNameProgressPopup(IEnumerable<LightChangeNameItem> items, bool macro = false)
        {
            Logger.Info(TAG, $"macro:{macro}");

            Title = Localization.Current.general_jaldalin;
            IsModal = true;

            // Macro
            if (macro)
            {
                _info = new LightChangeNameItemView();
                Content = _info;
            }
            // Not macro
            else
            {
                Label label = new Label()
                {
                    Text = Localization.Current.general_please_wait,
                    TextColor = Color.White,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode =LineBreakMode.WordWrap,
                };
                Content = label;
            }

            Logger.Info(TAG, ">>>>>>>>>>>>>>>>>>>>>>>>>");
            // The sequence is enumerated here for logging and again in Process.
            foreach (LightChangeNameItem item in items)
            {
                Logger.Info(TAG, $"item:{item}");
            }
            Logger.Info(TAG, "<<<<<<<<<<<<<<<<<<<<<<<<<");

            _items = items;

            AddButton(Localization.Current.general_cancel, CancelHandler);
        }

        public override void OnAppearing()
        {
            Logger.Info(TAG);
            base.OnAppearing();

            // HighPriority stays raised for the popup's lifetime and is lowered in OnDisappearing.
            App.Current.Service.HighPriority = true;

            Process();
        }

        public override void OnDisappearing()
        {
            Logger.Info(TAG);
            base.OnDisappearing();

            App.Current.Service.HighPriority = false;
        }

        private void CancelHandler(object sender, System.EventArgs e)
        {
            Logger.Info(TAG);

            // The cancelled task makes the pending await in Process throw, which closes the popup
            // with Cancel.
            _worker.Cancel();
        }

        private void Close(bool success)
        {
            Logger.Info(TAG, $"success:{success}");

            PopupResult = success ? PopupResult.OK :  PopupResult.Cancel;
            Close();
        }

        private async void Process()
        {
            Logger.Info(TAG);

            // Stays false if there are no items or every item is disabled, so those cases close as
            // Cancel.
            bool result = false;

            try
            {
                _worker = new LightChangeNameWorker();

                foreach (LightChangeNameItem item in _items)
                {
                    Logger.Info(TAG, $"info:{item}");

                    if (!item.IsEnabled)
                    {
                        continue;
                    }

                    if (_info != null)
                    {
                        _info.BindingContext = item;
                    }

                    // Items run strictly one after another; each await ends only when the worker
                    // finishes or is cancelled.
                    result = await _worker.Start(item);

                    Logger.Info(TAG, $"success:{result}");

                    if (!result)
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // Cancellation ends here as well, because the cancelled task's await throws.
                result = false;
                Logger.Warn(TAG, e);
            }


            Close(result);
        }
    }

    /// <summary>
    /// Tracks a single rename at a time: Start sends the command and returns a task that
    /// TimerHandler completes once the light's reported state matches the request.
    /// </summary>
    public class LightChangeNameWorker
    {
        private const string TAG = "LightChangeName/LightChangeNameWorker";

        private LightChangeNameItem _item;

        private readonly SelmerelTimer _timer;
        private int _count;

        /// <summary>
        /// One completion source per Start; OnFinished clears it, so a later Cancel or finish finds
        /// null and does nothing.
        /// </summary>
        private TaskCompletionSource<bool> _tcs;

        public LightChangeNameWorker()
        {
            Logger.Info(TAG);

            _timer = new SelmerelTimer(TimerHandler, -1, -1);

            _tcs = null;
        }

        public Task<bool> Start(LightChangeNameItem item)
        {
            Logger.Info(TAG, $"item:{item}");

            _item = item;

            long uuid = _item.Light.Uuid;
            string name = _item.Name;
            long masterPin = _item.MasterPin;
            bool locked = _item.Locked;
            bool isTemporaryName = _item.IsTemporaryName;

            // The command is sent only once; the timer ticks only re-read state.
            LightCommandHelper.SendChangeLightNameCommand(uuid, name, masterPin, locked, isTemporaryName);

            // Reset per item, so each item gets its own 30 checks, roughly 30 seconds at one check
            // per second.
            _count = 0;
            StartTimer();

            _tcs = new TaskCompletionSource<bool>();
            return _tcs.Task;
        }

        public void Cancel()
        {
            Logger.Info(TAG);

            StopTimer();

            _tcs?.TrySetCanceled();
        }

        private void StartTimer()
        {
            Logger.Info(TAG);

            const int FIRST = 1000;
            _timer.Change(FIRST, -1);
        }

        private void StopTimer()
        {
            Logger.Info(TAG);

            _timer.Stop();
        }

        private void TimerHandler(object state)
        {
            Logger.Info(TAG);

            const int GET_ATTRIB = 603;
            const int ATTRIB_NAME = 2;

            ILight light = _item.Light;
            string name = _item.Name;
            long masterPin = _item.MasterPin;
            bool locked = _item.Locked;
            bool isTemporaryName = _item.IsTemporaryName;

            // Simulation
            if (AppVersion.Simulation)
            {
                if (light.NameIsLocked)
                {
                    if (masterPin > 0)
                    {
                        light.NameIsLocked = false;
                    }
                    else
                    {
                        light.Name = name;
                    }
                }
                else
                {
                    light.NameIsLocked = locked;
                    light.Name = name;
                }
                OnFinished(true);
                return;
            }

            bool match = false;

            // An empty temporary name is a delete request, which is done when the light reports no
            // temporary name but is still locked.
            if (isTemporaryName && string.IsNullOrEmpty(name))
            {
                match = !light.IsTemporaryName && light.NameIsLocked;
            }
            else
            {
                // Otherwise the names must match exactly before the flags count. Example: a
                // request for "Hall" with locked true matches when Name is "Hall", NameIsLocked is
                // true and IsTemporaryName is false.
                match = light.Name.Equals(name);
                if (match)
                {
                    if (isTemporaryName)
                    {
                        match = light.IsTemporaryName.Equals(isTemporaryName) && light.NameIsLocked;
                    }
                    else
                    {
                        match = light.NameIsLocked.Equals(locked) && !light.IsTemporaryName;
                    }
                }
            }

            if (match)
            {
                OnFinished(true);
                return;
            }

            _count++;

            // The 30th failed check ends the item as a failure without sending another query.
            if (_count == 30)
            {
                OnFinished(false);
                return;
            }

            ITarget target = TargetFactory.Create(light.Uuid);

            BoxCommand command = new BoxCommand(); // Some lights don't respond without the addressing
            command.AddTarget(target);
            command.AddParam(GET_ATTRIB, string.Format("{0:X2}", ATTRIB_NAME));
            App.Current.Service.SendCommand(command, true, 0);

            StartTimer();
        }

        /// <summary>
        /// State is cleared before TrySetResult because the awaiting Process loop may call Start
        /// for the next item during that call; clearing afterwards would wipe the new item's state.
        /// </summary>
        private void OnFinished(bool success)
        {
            Logger.Info(TAG, $"success:{success}");

            if (success)
            {
                SyncSoloSetName(_item.Light);
            }

            TaskCompletionSource<bool> tcs = _tcs;
            _tcs = null;
            _item = null;
            tcs?.TrySetResult(success);
        }

        /// <summary>
        /// Copies the confirmed name onto the stored light target with the same ProdId and Uuid; if
        /// none exists, nothing changes.
        /// </summary>
        private void SyncSoloSetName(ILight light)
        {
            ITarget target = DataService.Instance.FindTarget(t => t.Type == TargetTypes.Light && t.ProdId == light.ProdId && t.LightUuid == light.Uuid);
            if (target == null)
            {
                return;
            }

            target.Name = light.Name;
            DataService.Instance.UpdateTarget(target);
        }
    }

}
