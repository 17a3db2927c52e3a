/*
 * Draws a circular spinner of ten spokes that shows progress as filled spokes and activity as a
 * highlight moving round them. OnApplyTemplate builds the spokes once, fills them and starts the
 * animation; Percentage and HasPercentage changes refill spokes and text, and reaching 1.0 stops
 * the animation on the last spoke. The animation is a one-shot thread-pool Timer that on each tick
 * moves the highlight on the UI thread and re-arms itself with a new delay, and visibility changes
 * pause and resume it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace SolleLor.Application.WPF.Controls
{
    public class SpinnerProgressBar : Control
    {

        public static readonly DependencyProperty HasPercentageProperty =
            DependencyProperty.Register(nameof(HasPercentage), typeof(bool), typeof(SpinnerProgressBar), new PropertyMetadata(true, HasPercentage_PropertyChanged));

        public static readonly DependencyProperty IsAnimatingProperty =
            DependencyProperty.Register(nameof(IsAnimating), typeof(bool), typeof(SpinnerProgressBar), new PropertyMetadata(false, IsAnimating_PropertyChanged));

        public static readonly DependencyProperty PercentageProperty =
            DependencyProperty.Register(nameof(Percentage), typeof(double), typeof(SpinnerProgressBar), new PropertyMetadata(0d, Percentage_PropertyChanged));

        static SpinnerProgressBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SpinnerProgressBar), new FrameworkPropertyMetadata(typeof(SpinnerProgressBar)));
        }

        public SpinnerProgressBar()
        {
            Loaded += ProgressBar_Loaded;
        }

        public bool HasPercentage
        {
            get => (bool)GetValue(HasPercentageProperty);
            set => SetValue(HasPercentageProperty, value);
        }

        /// <summary>
        /// Index of the highlighted spoke, or -1 before any has been highlighted.
        /// </summary>
        public int Highlighted { get; private set; } = -1;

        /// <summary>
        /// Null while not animating; created when IsAnimating turns true and disposed when it turns
        /// false.
        /// </summary>
        public Timer InProgressAnimation { get; private set; }

        public bool IsAnimating
        {
            get => (bool)GetValue(IsAnimatingProperty);
            set => SetValue(IsAnimatingProperty, value);
        }

        public double Percentage
        {
            get => (double)GetValue(PercentageProperty);
            set => SetValue(PercentageProperty, value);
        }

        private IList<LineDecorator> Lines { get; } = new List<LineDecorator>();

        private int InitialDelay { get; } = 70;

        private TextBlock PercentageText { get; set; }

        private Grid ProgressBarPanel { get; set; }

        public override void OnApplyTemplate()
        {
            ProgressBarPanel = GetTemplateChild("PART_ProgressBarPanel") as Grid;
            PercentageText = GetTemplateChild("PART_PercentageTextBlock") as TextBlock;

            // Template is re-applied when the language changes add lines only if we haven't yet added them.
            if (!Lines.Any())
            {
                // Steps of 360/10 = 36 degrees, from 36 to 360, give ten evenly spaced spokes;
                // that count of ten also drives the fill math in UpdatePercentFilled.
                for (var angle = 360 / 10; angle <= 360; angle += 360 / 10)
                {
                    Lines.Add(new LineDecorator(new Line())
                    {
                        Angle = angle
                    });
                }

                foreach (var line in Lines)
                {
                    // Needs a Grid named PART_ProgressBarPanel in the template.
                    ProgressBarPanel.Children.Add(line.BackingLine);
                }
            }

            UpdatePercentFilled();
            UpdatePercentageText();

            // Setting IsAnimating to true when it is already true raises no change callback, so a
            // reapplied template doesn't create a second timer.
            if (Lines.Any())
            {
                StartProgress();
            }
        }

        private static void HasPercentage_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is SpinnerProgressBar bar))
                return;

            // Before OnApplyTemplate has built the spokes, the text block and spokes aren't known
            // yet; OnApplyTemplate runs both updates itself afterwards.
            if (!bar.Lines.Any())
                return;

            bar.UpdatePercentFilled();
            bar.UpdatePercentageText();
        }

        private static void IsAnimating_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is SpinnerProgressBar bar))
                return;

            if (e.OldValue == e.NewValue)
                return;

            if (bar.IsAnimating)
            {
                // Due after InitialDelay (70 ms) with an infinite period, so it fires once;
                // InProgressAnimation_Elapsed re-arms it for each next step.
                bar.InProgressAnimation = new Timer(bar.InProgressAnimation_Elapsed, null, bar.InitialDelay, Timeout.Infinite);
            }
            else
            {
                bar.InProgressAnimation.Dispose();
                bar.InProgressAnimation = null;
                // Clears the highlight so a stopped spinner shows only its fill state.
                if(bar.Highlighted >= 0)
                    bar.Lines[bar.Highlighted].SetHighlighted(false);
            }
        }

        private static void Percentage_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is SpinnerProgressBar bar))
                return;

            if (bar.Lines.Any() == false)
                return;

            bar.UpdatePercentFilled();
            bar.UpdatePercentageText();

            // The tolerance lets a value such as 0.99999 count as complete.
            if (Math.Abs(bar.Percentage - 1.0) < 0.0001)
            {
                bar.FinishProgress();
            }
        }

        private void FinishProgress()
        {
            IsAnimating = false;
            SetHighlighted(Lines.Count - 1);
        }

        private void InProgressAnimation_Elapsed(object state)
        {
            try
            {
                // The timer callback runs on a thread-pool thread, so IsVisible is read through
                // the Dispatcher. Returning here without re-arming leaves the timer idle until
                // IsVisibleChanged re-arms it.
                var isVisible = Dispatcher.Invoke(() => IsVisible);
                if (!isVisible)
                    return;

                // SetHighlighted touches UI elements, so it must run on the UI thread. The timer is
                // re-armed there too, so a stop on the UI thread is never followed by a tick.
                Dispatcher?.Invoke(() =>
                {
                    if (!IsAnimating)
                        return;

                    SetHighlighted(Highlighted + 1);
                    // Next delay is 30 + 3·(h−4)² ms for the new index h: h = 4 gives 30, h = 0
                    // gives 78, h = 9 gives 105, so the highlight speeds up and slows down on each
                    // turn.
                    InProgressAnimation.Change(30 + 3 * ((Highlighted - 4) * (Highlighted - 4)), Timeout.Infinite);
                });
            }
            catch (TaskCanceledException)
            {
                // Ignore: The application shut down while the timer was armed.
            }
        }

        private void ProgressBar_Loaded(object sender, RoutedEventArgs e)
        {
            // There is no event that fires when "unloaded" or "hidden" by tabs, so we add our own events here:
            IsVisibleChanged += (_, _) =>
            {
                if (InProgressAnimation == null)
                    return;

                // Becoming visible re-arms the timer with the same delay formula as a tick;
                // becoming hidden leaves it existing but unarmed.
                if (IsVisible)
                {
                    InProgressAnimation.Change(30 + 3 * ((Highlighted - 4) * (Highlighted - 4)), Timeout.Infinite);
                }
                else
                {
                    InProgressAnimation.Change(Timeout.Infinite, Timeout.Infinite);
                }
            };
        }

        private void SetHighlighted(int i)
        {
            try
            {
                if (Highlighted >= 0)
                    Lines[Highlighted].SetHighlighted(false);

                // The modulo wraps past the last spoke: from index 9, i = 10 gives 0.
                Highlighted = i % Lines.Count;
                Lines[Highlighted].SetHighlighted(true);
            }
            catch(TaskCanceledException)
            {
                // Ignore: The animation timer kept running 
                // after the controls were unloaded.
            }
            catch (ObjectDisposedException)
            {
                // Ignore: The animation timer kept running 
                // after the controls were unloaded.
            }
        }

        private void StartProgress()
        {
            IsAnimating = true;
        }

        private void UpdatePercentageText()
        {
            if (HasPercentage)
            {
                // P0 shows a whole percentage in the current culture's format, e.g. 0.25 as 25
                // percent with no decimals.
                PercentageText.Text = $"{Percentage:P0}";
                PercentageText.Visibility = Visibility.Visible;
            }
            else
            {
                PercentageText.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Spokes are filled in order from the first; the rest are unfilled.
        /// </summary>
        private void UpdatePercentFilled()
        {
            int numFilled;
            if (HasPercentage)
            {
                // Rounds to two decimals, scales to a whole percent and divides by 10: 0.25 gives
                // 25 and so 2 spokes, 1.0 gives 100 and so all 10.
                numFilled = (int)(Math.Round(Percentage, 2) * 100) / (100 / 10);
            }
            else
            {
                // Without a percentage every spoke is filled, and only the moving highlight shows
                // activity.
                numFilled = Lines.Count;
            }

            for (var i = 1; i <= Lines.Count; i++)
            {
                Lines[i - 1].Fill(i <= numFilled);
            }
        }
    }
}
