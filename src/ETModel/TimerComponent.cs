using System;
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// Calls each callback once, on the first frame at which Time.time in ms has reached its time.
    /// </summary>
    public class TimerComponent : Component, IAwake, IUpdate
    {
        public static TimerComponent Instance { get; private set; }

        private readonly Dictionary<long, Timer> timers = new Dictionary<long, Timer>();

        private long idGenerator;

        private static long Now => (long)(UnityEngine.Time.time * 1000);

        public void Awake()
        {
            Instance = this;
        }

        public Timer RegisterTimeCallback(long time, Action callback)
        {
            Timer timer = new Timer { Id = ++this.idGenerator, Time = Now + time, CallBack = callback };
            this.timers.Add(timer.Id, timer);
            return timer;
        }

        public void RemoveTimer(long id)
        {
            this.timers.Remove(id);
        }

        public void Update()
        {
            long now = Now;
            foreach (Timer timer in this.timers.Values.Where(t => t.Time <= now).ToArray())
            {
                // A callback may already have removed a later timer of this frame.
                if (this.timers.Remove(timer.Id))
                {
                    timer.CallBack?.Invoke();
                }
            }
        }
    }
}
