using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace JaldaLin
{
    /// <summary>
    /// A stopwatch that times named stages (Stages: one entry per stage with its elapsed time) and transfer speed.
    /// </summary>
    public class DataStopWatch<T>
    {
        private readonly Stopwatch _watch = new Stopwatch();

        public List<StageTime> Stages { get; } = new List<StageTime>();

        public void Start()
        {
            _watch.Restart();
        }

        public void Stop()
        {
            _watch.Stop();
            CloseStage();
        }

        public void Stage(T key)
        {
            if (!_watch.IsRunning)
            {
                _watch.Start();
            }
            CloseStage();
            Stages.Add(new StageTime { Key = key, StartedAt = _watch.ElapsedMilliseconds });
        }

        public string GetFormattedSpeed(int bytes)
        {
            var seconds = Math.Max(0.001, _watch.Elapsed.TotalSeconds);
            return $"{bytes / 1024.0 / seconds:N1} KB/s";
        }

        private void CloseStage()
        {
            if (Stages.Count > 0 && Stages[Stages.Count - 1].ElapsedMilliseconds < 0)
            {
                var last = Stages[Stages.Count - 1];
                last.ElapsedMilliseconds = _watch.ElapsedMilliseconds - last.StartedAt;
            }
        }

        public class StageTime
        {
            public T Key { get; set; }
            public long StartedAt { get; set; }
            public long ElapsedMilliseconds { get; set; } = -1;
        }
    }
}
