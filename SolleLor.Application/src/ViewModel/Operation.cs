/*
 * Base view model for one step of an install: it holds the step's title, its weight among the
 * other steps, its ActionState, an error message and a progress fraction. Derived operations
 * report into it through State, ErrorMessage and SetProgressPercentage, which holds at most one
 * PercentAnimation at a time and either snaps, retargets or starts it. Listeners such as
 * OperationHost watch the PropertyChanged events these setters raise.
 */
using System;
using Torlafen.Common.UI.WPF;
using SolleLor.Application.ViewModel.ViewModels;
using SolleLor.Application.WPF.Views.InstallPages;

namespace SolleLor.Application.ViewModel
{
    public class Operation : ViewModelBase
    {
        #region Private Fields

        private string _errorMessage;
        private double _progressPercentage;
        private ActionState _state;

        #endregion Private Fields

        #region Public Constructors

        public Operation(string title, int relativeLength)
        {
            Title = title;
            RelativeLength = relativeLength;
        }

        #endregion Public Constructors

        #region Public Properties

        public string ErrorMessage
        {
            get => _errorMessage;
            protected set { _errorMessage = value; OnPropertyChanged(nameof(ErrorMessage)); }
        }

        public double ProgressPercentage { get => _progressPercentage; private set { _progressPercentage = value; OnPropertyChanged(nameof(ProgressPercentage)); } }
        /// <summary>
        /// Weight of this step among the others; OperationHost multiplies ProgressPercentage by it
        /// when computing its total.
        /// </summary>
        public int RelativeLength { get; }

        public ActionState State
        {
            get => _state;
            set
            {
                // Notifies only on a real change, so repeated reports of the same state notify
                // once.
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged(nameof(State));
                }
            }
        }

        public string Title { get; }

        #endregion Public Properties

        #region Private Properties

        private PercentAnimation? CurrentPercentAnimation { get; set; }

        #endregion Private Properties

        #region Public Methods

        public void SetProgressPercentage(double value, RateCalculationDelegate rateCalculation)
        {
            // Targets within 0.03 of the shown value are set directly, and any animation is
            // stopped and released. Example: at 0.50, a target of 0.52 snaps, while a target of
            // 0.90 animates.
            if (Math.Abs(value - ProgressPercentage) <= 0.03)
            {
                if (CurrentPercentAnimation != null)
                {
                    CurrentPercentAnimation.StopAnimation();
                    CurrentPercentAnimation.Dispose();
                    CurrentPercentAnimation = null;
                }
                ProgressPercentage = value;
                return;
            }

            // A running animation is retargeted in place, so the bar keeps moving from where it is
            // rather than restarting.
            if (CurrentPercentAnimation?.IsAnimating is true)
            {
                CurrentPercentAnimation.UpdateToValue(value, rateCalculation);
                return;
            }

            // Each new animation starts from the current value. A finished one is released first.
            CurrentPercentAnimation?.Dispose();
            CurrentPercentAnimation = new PercentAnimation(ProgressPercentage, value, rateCalculation);
            CurrentPercentAnimation.Progress += (s, newValue) =>
            {
                // Frames below the current value are dropped, so an animation never moves the bar
                // backwards; only the snap path above can lower it, by at most 0.03.
                if (newValue >= ProgressPercentage)
                {
                    ProgressPercentage = newValue;
                }
            };
            CurrentPercentAnimation.StartAnimation();
        }

        #endregion Public Methods
    }
}
