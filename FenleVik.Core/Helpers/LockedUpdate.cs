using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace FenleVik.Core.Helpers
{
    /// <summary>
    /// Prevents the execution of multiple update methods simultaneously.
    /// </summary>
    public class LockedUpdate : IDisposable
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="LockedUpdate"/> class.
        /// </summary>
        /// <param name="updateFunctions">The update functions.</param>
        public LockedUpdate(params Func<Task>[] updateFunctions)
        {
            // Without an interval updateInterval stays 0, and every timer method throws. Update
            // still works.
            this.updateFunctions = updateFunctions;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LockedUpdate"/> class.
        /// </summary>
        /// <param name="updateInterval">The update interval.</param>
        /// <param name="updateFunctions">The update functions.</param>
        public LockedUpdate(TimeSpan updateInterval, params Func<Task>[] updateFunctions)
        {
            // Truncated to whole milliseconds, so anything under 1 ms counts as undefined.
            this.updateInterval = (int)updateInterval.TotalMilliseconds;
            this.updateFunctions = updateFunctions;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Starts the update timer.
        /// </summary>
        public void StartTimer()
        {
            ThrowIfUpdateIntervalNotDefined();

            // TimerLock and UpdateLock are static, so every instance shares them.
            lock (TimerLock)
            {
                // cancel the request of stop timer on next tick.
                remainingTicks = -1;

                if (timer != null)
                {
                    // A running timer is kept as it is. Only the pending stop request is cleared.
                    return;
                }

                // Due time 0: the first tick, and so the first update, starts at once.
                timer = new Timer(_ =>
                {
                    OnTick();
                },
                    null,
                    0,
                    updateInterval);
            }
        }

        /// <summary>
        /// Stops the update timer.
        /// </summary>
        public void StopTimer()
        {
            ThrowIfUpdateIntervalNotDefined();

            lock (TimerLock)
            {
                // Dispose itself takes no lock. Going through here keeps it under TimerLock.
                Dispose();
            }
        }

        /// <summary>
        /// Asks for stopping the timer on next tick.
        /// </summary>
        public void StopTimerOnNextTick()
        {
            ThrowIfUpdateIntervalNotDefined();

            lock (TimerLock)
            {
                // The next tick lowers this to 0 and still runs one update. The tick after that
                // stops the timer.
                remainingTicks = 1;
            }
        }
        #endregion

        #region IDisposable members

        /// <summary>
        /// Releases all resources used by this <see cref="T:System.Object"/>.
        /// </summary>
        public void Dispose()
        {
            timer?.Dispose();
            timer = null;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Locks the update.
        /// </summary>
        public async Task Update()
        {
            lock (UpdateLock)
            {
                // While an update is still running, every caller awaits that same task instead of
                // starting the functions again.
                if (updateTask == null || updateTask.IsCanceled || updateTask.IsCompleted || updateTask.IsFaulted)
                {
                    // The functions are invoked while UpdateLock is held, so their synchronous
                    // parts run under it.
                    tasks = new List<Task>(updateFunctions.Select(x => x()));
                    updateTask = Task.WhenAll(tasks);
                }
            }

            await updateTask.ConfigureAwait(false);
        }

        private void ThrowIfUpdateIntervalNotDefined()
        {
            if (updateInterval == 0)
            {
                throw new InvalidOperationException("The update interval is not defined.");
            }
        }

        private void OnTick()
        {
            lock (TimerLock)
            {
                if (remainingTicks == 0)
                {
                    // StopTimer takes TimerLock again. Monitor locks are reentrant, so this does
                    // not block.
                    StopTimer();
                    return;
                }

                if (remainingTicks > 0)
                {
                    remainingTicks--;
                }
            }

            // The timer callback does not wait for the update. Overlapping ticks share the running
            // one through Update.
            Task.Run(async () =>
            {
                await Update().ConfigureAwait(false);
            });
        }
        #endregion

        #region Variables
        private readonly Func<Task>[] updateFunctions;
        private readonly int updateInterval;
        private Timer timer;

        private Task updateTask;
        private List<Task> tasks;
        private static readonly object TimerLock = new object();
        private static readonly object UpdateLock = new object();
        private int remainingTicks;
        #endregion
    }
}
