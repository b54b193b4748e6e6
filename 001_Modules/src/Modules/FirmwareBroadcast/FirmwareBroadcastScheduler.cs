using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace JaldaLin
{
    /// <summary>
    /// Keeps the queue of firmware broadcast tasks and runs them one after another through FirmwareBroadcaster
    /// while the bridge is online (Activate/Deactivate) and the user has not stopped it.
    /// </summary>
    public class FirmwareBroadcastScheduler
    {
        private const String TAG = "FirmwareBroadcast/FirmwareBroadcastScheduler";
        private static FirmwareBroadcastScheduler _current;
        private bool _active;
        private bool _running;

        public static FirmwareBroadcastScheduler Current => _current ?? (_current = new FirmwareBroadcastScheduler());

        public ObservableCollection<FirmwareBroadcastTask> Queue { get; } = new ObservableCollection<FirmwareBroadcastTask>();

        public bool Stopped { get; private set; }

        public Task Activate()
        {
            Logger.Info(TAG);
            _active = true;
            Runner();
            return Task.CompletedTask;
        }

        public void Deactivate()
        {
            Logger.Info(TAG);
            _active = false;
        }

        public void Start()
        {
            Logger.Info(TAG);
            Stopped = false;
            Runner();
        }

        public void Stop()
        {
            Logger.Info(TAG);
            Stopped = true;
            FirmwareBroadcaster.Current.Stop();
        }

        public void ScheduleNewTask(ProductKey key, FirmwareVersion version, bool overwrite, bool exclusive)
        {
            Logger.Info(TAG, $"key:{key}, version:{version}, overwrite:{overwrite}, exclusive:{exclusive}");
            if (exclusive)
            {
                DeleteAll();
            }
            Queue.Add(new FirmwareBroadcastTask(key, version, overwrite));
            Start();
        }

        public void DeleteAll()
        {
            foreach (var task in Queue.Where(t => t.Broadcast == null).ToList())
            {
                Queue.Remove(task);
            }
        }

        public void DeleteFinished()
        {
            foreach (var task in Queue.Where(t => t.Result != null).ToList())
            {
                Queue.Remove(task);
            }
        }

        public async void Runner()
        {
            if (_running)
            {
                return;
            }
            _running = true;
            try
            {
                while (_active && !Stopped)
                {
                    var task = Queue.FirstOrDefault(t => t.Result == null);
                    if (task == null)
                    {
                        break;
                    }
                    Logger.Info(TAG, $"task:{task}");
                    await FirmwareBroadcaster.Current.Run(task);
                }
            }
            catch (Exception e)
            {
                Logger.Error(TAG, e);
            }
            finally
            {
                _running = false;
            }
        }
    }
}
