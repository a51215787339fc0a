/*
 * Runs a callback on the thread pool every period milliseconds after an initial delay, until
 * cancelled through its own CancellationTokenSource base.
 */
using System;
using System.Threading.Tasks;
using System.Threading;

namespace FenleVik.Core.Helpers
{
    public delegate void TimerCallback(object state);

    /// <summary>
    /// Simple and robust implementation of a repeatable timer using async/await.
    /// </summary>
    public sealed class Timer : CancellationTokenSource, IDisposable
    {
        public Timer(TimerCallback callback, object state, int dueTime, int period)
        {
            // Cancelling during dueTime cancels this delay, so with OnlyOnRanToCompletion the loop
            // never starts.
            Task.Delay(dueTime, Token)
                .ContinueWith(async (t, s) =>
                {
                    var tuple = (Tuple<TimerCallback, object>)s;

                    while (true)
                    {
                        if (IsCancellationRequested) break;

                        // The callback is not awaited, so a call slower than period overlaps the
                        // next one.
                        Task.Run(() => tuple.Item1(tuple.Item2));

                        // This wait ignores the token, so after Cancel the loop ends up to one
                        // period later, without another callback.
                        await Task.Delay(period).ConfigureAwait(false);
                    }
                },
                Tuple.Create(callback, state),
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnRanToCompletion | TaskContinuationOptions.ExecuteSynchronously,
                TaskScheduler.Default);
        }

        /// <summary>
        /// Because the class lists IDisposable again, a using block also calls this method, which
        /// only requests cancellation.
        /// </summary>
        public new void Dispose()
        {
            Cancel();
        }
    }
}
