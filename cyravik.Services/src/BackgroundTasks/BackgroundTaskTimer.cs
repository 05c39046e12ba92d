using System.Runtime.CompilerServices;
using System.Timers;

namespace cyravik.Services.BackgroundTasks
{
    /// <summary>
    /// Timer whose handler never overlaps itself. A tick that arrives while ElapsedAction is still
    /// running is dropped, not queued.
    /// </summary>
    internal class BackgroundTaskTimer : Timer
    {
        bool _isRunning = false;
        public BackgroundTaskTimer(int interval) : base(interval)
        {
            _initialInterval = interval;
            // Interval is set again here because the base constructor may already have started
            // timing before this class's own fields were ready.
            Interval = _initialInterval; // jetzt direkt starten, falls Start bereits aufgerufen wurde (base kann npc_Start bereits aufrufen, bevor es Instanziert ist (Reihenfolge))
            Elapsed += BackgroundTaskTimer_Elapsed;
        }
        int _initialInterval = 0;

        private void BackgroundTaskTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (!_isRunning)
            {
                _isRunning = true;
                // Restores the normal interval after a shortened one from TriggerNextRuntime. For
                // example, a 200 ms kick on a 60000 ms timer returns to 60000 ms on the next tick.
                Interval = _initialInterval; // event durch aufruf verursacht. Jetzt wieder Intervalle zulassen
                // The finally clears the running flag even if ElapsedAction throws, so one failure
                // does not stop all later runs.
                try
                {
                    if (ElapsedAction != null)
                        ElapsedAction(this, e);
                }
                finally
                {
                    _isRunning = false;
                }
            }
        }

        public event ElapsedEventHandler ElapsedAction;

        internal void TriggerNextRuntime()
        {
            // A 200 ms delay gives a near-immediate run while keeping a minimum gap between ticks.
            // If a run is already in progress, the tick it fires is skipped.
            Interval = 200; // sofortiger Lauf, ohne endlos-Loop. Es braucht eine Mindestwartezeit bevor wieder ein TimerEvent ausgelöst wird. D.h. _isRunning muss nur als Schutz gegen bereits gestartete Timer da sein
        }
    }
}
