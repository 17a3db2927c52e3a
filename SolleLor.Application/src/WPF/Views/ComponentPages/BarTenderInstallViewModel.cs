/*
 * View model for a page that sends the user to the BarTender download web page or lets them skip
 * it. Three boolean flags decide which button and message the view shows. The page opens with only
 * the skip button visible. Opening the download page or choosing skip both hide the skip button
 * and show the continue button, and only skipping shows the skip message. Each command wraps a
 * method here, and the navigator and trace are stored for the view and the web launcher.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using Torlafen.Common.UI.WPF.Command;
using SolleLor.Application.WPF.Views.FinishPage;
using SolleLor.Application.WPF.Views.Navigation;

namespace SolleLor.Application.WPF.Views.ComponentPages
{
    public class BarTenderInstallViewModel : ViewModelBase
    {
        #region Backing fields

        bool _showContinueButton;
        bool _showSkipMessage;
        /// <summary>
        /// The skip button starts visible so the page opens with the choice to download or skip;
        /// the other two flags start false.
        /// </summary>
        bool _showSkipButton = true;

        #endregion

        public BarTenderInstallViewModel(PrinterModel model, INavigatePages pageNavigator, ITrace trace)
        {
            Model = model;
            PageNavigator = pageNavigator;
            Trace = trace;

            OpenBarTenderDownloadPageCommand = new RelayCommand(_ => OpenBarTenderDownloadPage());
            CopyCouponCodeCommand = new RelayCommand(_ => CopyCouponCode());
            // Skipping does not navigate. It only swaps the visible controls, so the user still
            // has to press continue to move on.
            SkipBartenderCommand = new RelayCommand(_ =>
            {
                ShowContinueButton = true;
                ShowSkipButton = false;
                ShowSkipMessage = true;
            });
        }

        public ITrace Trace { get; }

        public ICommand CopyCouponCodeCommand { get; }

        public ICommand OpenBarTenderDownloadPageCommand { get; }

        public INavigatePages PageNavigator { get; }

        public ICommand SkipBartenderCommand { get; }

        public string BarTenderDownloadUrl => "portal.seagullscientific.com/downloads/bartender";

        public PrinterModel Model { get; }

        public bool ShowContinueButton
        {
            get => _showContinueButton;
            set
            {
                // Returns early on an unchanged value, so bindings are notified only on a real
                // change; the other two setters follow the same rule.
                if (Equals(value, _showContinueButton)) return;
                _showContinueButton = value;
                OnPropertyChanged();
            }
        }

        public bool ShowSkipButton
        {
            get => _showSkipButton;
            set
            {
                if (Equals(value, _showSkipButton)) return;
                _showSkipButton = value;
                OnPropertyChanged();
            }
        }

        public bool ShowSkipMessage
        {
            get => _showSkipMessage;
            set
            {
                if (Equals(value, _showSkipMessage)) return;
                _showSkipMessage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        ///     Copies coupon code to user clipboard.
        /// </summary>
        public void CopyCouponCode()
        {
            // Puts this fixed text on the clipboard and replaces whatever the user had copied.
            Clipboard.SetText("COUPON-CODE-PLACEHOLDER");
        }

        public void OpenBarTenderDownloadPage()
        {
            // Launch the web page.
            WebLauncher.OpenUrl(new Uri("https://" + BarTenderDownloadUrl), Trace);
            // Gives the same end state as skipping, except that the skip message stays hidden.
            ShowSkipButton = false;
            ShowSkipMessage = false;
            ShowContinueButton = true;
        }

    }
}
