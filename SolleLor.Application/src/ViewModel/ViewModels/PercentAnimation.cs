/*
 * Moves a value from From toward To in small timed steps on a one-shot System.Threading.Timer,
 * raising Progress after each step. The rate delegate gives the speed in units per millisecond.
 * QueueProgressTick turns that speed into a step size and a delay and re-arms the timer.
 * ProgressTick then applies the step and either queues the next tick or stops at To. Every state
 * change takes TimerLock, so UpdateToValue and StopAnimation can be called while ticks run.
 */
using System;
using System.Threading;

namespace SolleLor.Application.ViewModel.ViewModels
{
    public class PercentAnimation : IDisposable
    {
        public double MaximumRate { get; set; } = 0.0003;

        public double MinimumStepSize { get; } = 0.01;
        public int MinimumTickLengthMilliseconds { get; } = 20;


        public PercentAnimation(double from, double to, RateCalculationDelegate rateCalculation)
        {
            From = from;
            To = to;
            CurrentPercent = From;

            RateCalculation = rateCalculation;

            Timer = new Timer(ProgressTick);
        }

        public event EventHandler<double> Progress;

        public void Dispose() => Timer.Dispose();

        public double CurrentPercent { get; set; }

        public double From { get; }
        public bool IsAnimating { get; private set; }
        public RateCalculationDelegate RateCalculation { get; private set; }

        public double To { get; private set; }

        private double NextStepSizeDue { get; set; }
        private Timer Timer { get; }
        private object TimerLock { get; } = new object();

        /// <summary>
        /// Speed falls linearly with progress: 0.0003 per millisecond at From, 0.00015 halfway, and
        /// 0 at To.
        /// </summary>
        public static double InvertedProximityRateCalculation(double current, double from, double to) =>
            0.0003 * (1 - ((current - from) / (to - from)));

        /// <summary>
        /// With From 0 and To 1 this returns 800. That gives a step of 16000, which overshoots at
        /// once, so ProgressTick sets CurrentPercent to To on the first tick.
        /// </summary>
        public static double StaticRate(double current, double from, double to) => ((0.7 * (to - from) + 0.1) * 1000);

        public void StartAnimation() => QueueProgressTick(CurrentPercent, true);

        public void StopAnimation()
        {
            lock (TimerLock)
            {
                Timer.Change(Timeout.Infinite, Timeout.Infinite);
                IsAnimating = false;
            }
        }
        /// <summary>
        /// Changes only what the next scheduled tick uses. An animation that has already stopped at
        /// the old To stays stopped until StartAnimation is called again.
        /// </summary>
        public void UpdateToValue(double newToValue, RateCalculationDelegate newRateCalculation)
        {
            lock (TimerLock)
            {
                if (To != newToValue)
                    To = newToValue;
                if (RateCalculation != newRateCalculation)
                    RateCalculation = newRateCalculation;
            }
        }

        private void ProgressTick(object state)
        {
            lock (TimerLock)
            {
                if (CurrentPercent <= To - NextStepSizeDue)
                {
                    CurrentPercent += NextStepSizeDue;
                }
                else if (CurrentPercent < To)
                {
                    CurrentPercent = To;
                }

                // Rounding keeps repeated 0.01 steps from building up floating-point error. To is
                // rounded alike for the check, so a To with more decimals still ends the animation.
                CurrentPercent = Math.Round(CurrentPercent, 2);
                // Raised on a thread-pool thread while TimerLock is held. Handlers must marshal to
                // the UI themselves and must not wait on another thread that needs this lock.
                Progress?.Invoke(this, CurrentPercent);

                if (CurrentPercent < Math.Round(To, 2))
                {
                    QueueProgressTick(CurrentPercent, false);
                }
                else
                {
                    StopAnimation();
                }
            }
        }

        private void QueueProgressTick(double current, bool start)
        {
            lock (TimerLock)
            {
                IsAnimating = true;

                var rateToUse = RateCalculation(current, From, To);
                // 0.01 / 20 = 0.0005 per millisecond, the speed reached by the smallest step at
                // the shortest tick.
                var neededRateToRunAtMinimumInterval = MinimumStepSize / MinimumTickLengthMilliseconds;

                double stepPercent;
                int tickInterval;
                if (rateToUse == neededRateToRunAtMinimumInterval)
                {
                    stepPercent = MinimumStepSize;
                    tickInterval = MinimumTickLengthMilliseconds;
                }
                else if (rateToUse > neededRateToRunAtMinimumInterval)
                {
                    stepPercent = rateToUse * MinimumTickLengthMilliseconds;
                    tickInterval = MinimumTickLengthMilliseconds;
                }
                else if (rateToUse < neededRateToRunAtMinimumInterval)
                {
                    stepPercent = MinimumStepSize;
                    // Slower rates keep the 0.01 step and stretch the delay: at 0.0003, 0.01 /
                    // 0.0003 ≈ 33.3, which rounds to a 33 ms delay.
                    tickInterval = (int)Math.Round(MinimumStepSize / rateToUse, 0);
                }
                else
                {
                    throw new NotImplementedException("This isn't possible");
                }

                NextStepSizeDue = stepPercent;
                if (start)
                {
                    // The first tick after StartAnimation fires at once, using the step computed
                    // here.
                    Timer.Change(0, Timeout.Infinite);
                }
                else
                {
                    Timer.Change(tickInterval, Timeout.Infinite);
                }
            }
        }
    }
}
