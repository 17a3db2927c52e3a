/*
 * Runs a callback, synchronous or async, repeatedly on a System.Threading.Timer that is armed one
 * shot at a time. Each run re-arms the timer for Interval milliseconds in its finally block, so
 * the gap is measured from the end of one run to the next. Stop disarms the timer under the same
 * lock the callbacks use to re-arm. Dispose releases the timer and asks it to signal
 * DisposalWaitHandle, which WaitForDisposal waits on for up to 10 seconds.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages
{
    public class PollingTimer : IDisposable
    {
        private WaitHandle DisposalWaitHandle { get; } = new EventWaitHandle(false, EventResetMode.ManualReset);

        public PollingTimer(string name, Action elapsedAction, int interval)
        {
            Name = name;
            this.ElapsedAction = elapsedAction;
            Interval = interval;
            BackingTimer = new Timer(Elapsed);
        }

        public PollingTimer(string name, Func<Task> elapsedAction, int interval)
        {
            Name = name;
            this.ElapsedActionAsync = elapsedAction;
            Interval = interval;
            BackingTimer = new Timer(ElapsedAsync);
        }

        public string Name { get; }
        /// <summary>
        /// A new value applies from the next re-arm.
        /// </summary>
        public int Interval { get; set; }
        public bool IsPolling { get; private set; }
        private Timer BackingTimer { get; set; }
        private bool Disposed { get; set; }
        private Action ElapsedAction { get; }
        private Func<Task> ElapsedActionAsync { get; }
        private object PollingLock { get; } = new object();

        public void Dispose()
        {
            if (!Disposed)
            {
                Disposed = true;
                BackingTimer.Dispose(DisposalWaitHandle);
                BackingTimer = null;
            }
        }

        public void Start()
        {
            if (!Disposed)
            {
                IsPolling = true;
                // A due time of 0 with an infinite period schedules one immediate run; later runs
                // come from the re-arm in the callback.
                BackingTimer.Change(0, Timeout.Infinite);
            }
        }

        public void Stop()
        {
            if (!Disposed)
            {
                // Under the lock, so a callback that is just finishing cannot re-arm the timer
                // after it was stopped.
                lock (PollingLock)
                {
                    BackingTimer?.Change(Timeout.Infinite, Timeout.Infinite);
                    IsPolling = false;
                }
            }
        }

        public bool WaitForDisposal()
        {
            // Returns false if the handle is not signalled within 10 seconds.
            if (!DisposalWaitHandle.WaitOne(TimeSpan.FromSeconds(10)))
            {
                return false;
            }

            IsPolling = false;
            return true;
        }

        private void Elapsed(object sender)
        {
            try
            {
                ElapsedAction();
            }
            finally
            {
                lock (PollingLock)
                {
                    if (IsPolling)
                    {
                        // BackingTimer is null after Dispose, so a callback finishing after
                        // disposal does not re-arm.
                        BackingTimer?.Change(Interval, Timeout.Infinite);
                    }
                }
            }
        }

        private async void ElapsedAsync(object sender)
        {
            try
            {
                // The finally block runs only after the returned task completes, so with async
                // work the interval counts from the end of that work.
                await ElapsedActionAsync();
            }
            finally
            {
                lock (PollingLock)
                {
                    if (IsPolling)
                    {
                        BackingTimer?.Change(Interval, Timeout.Infinite);
                    }
                }
            }
        }
    }
}
