/*
 * Dialog that shows a live countdown while Daysleft is positive, or otherwise shows the expired
 * panel with the license option preselected. Closing through ContinueClick marks the close as
 * regular and sets a true DialogResult. Any other close makes Window_Closed run QuitClick, which
 * calls the optional shutdown callback and then shuts the application down through the window's
 * dispatcher. The license key box is checked against the view model on each key release.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace nDo.Data
{
    /// <summary>
    /// Interaction logic for RecruitWindow.xaml
    /// </summary>
    public partial class RecruitWindow
    {
        public delegate void OnAppShutdown();
        /// <summary>
        /// May be null; QuitClick checks it before calling.
        /// </summary>
        private OnAppShutdown m_ShutdownCallback;
        private DispatcherTimer m_TrialTickerTimer;
        /// <summary>
        /// Set only by ContinueClick just before Close, so Window_Closed can tell a continue from
        /// any other close.
        /// </summary>
        private bool m_RegularClose;
        public RecruitWindow(string DataPath, System.EventHandler OnRecruitStarted, System.EventHandler OnRecruitEnded, int Daysleft, OnAppShutdown ShutdownCallback)
        {
            RecruitViewModel RecruitModel = new RecruitViewModel(OnRecruitStarted, OnRecruitEnded, DataPath);
            this.DataContext = RecruitModel;
            m_ShutdownCallback = ShutdownCallback;
            InitializeComponent();

            if (Daysleft > 0)
            {
                m_TrialTickerTimer = new DispatcherTimer();
                // A 1 ms interval makes the timer tick as often as the dispatcher allows, so the
                // millisecond field changes visibly.
                m_TrialTickerTimer.Interval = TimeSpan.FromMilliseconds(1);
                m_TrialTickerTimer.Start();
                m_TrialTickerTimer.Tick += (s, a) =>
                {
                    // Counts down to the next midnight plus Daysleft-1 whole days. Example:
                    // Daysleft 3 at 14:20:05.300 gives "T - 2:9:39:54.699".
                    TrialTicker.Text =  "T - " + (Daysleft-1) + ":" + (23 - DateTime.Now.Hour) + ":" + (59-DateTime.Now.Minute) + ":" + (59 - DateTime.Now.Second) + "." + (999 - DateTime.Now.Millisecond);
                };
            }
            else
            {
                // With no days left, only the license path is offered.
                TrialActive.Visibility = Visibility.Hidden;
                TrialExpired.Visibility = Visibility.Visible;
                LicenseRadioButton.IsChecked = true;
            }

        }

        public void ExternalClose()
        {
            // Goes through ContinueClick so m_RegularClose is set and closing does not quit the
            // application.
            ContinueClick(null, null);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
           // Only a close that did not come from ContinueClick reaches QuitClick here.
           if (!m_RegularClose)
            {
                //The user closed the window without continuing, so we quit the application.
                QuitClick(sender,null);
            }
        }
        private void ContinueClick(object sender, RoutedEventArgs e)
        {
            m_RegularClose = true;
            this.DialogResult = true;            
            Close();
        }
        private void QuitClick(object sender, RoutedEventArgs e)
        {
            if (m_ShutdownCallback != null)
            {
                // The callback runs before shutdown begins, so it can still use application state.
                m_ShutdownCallback();
            }
            EllaLor.CEHWindowUtils.ShutdownApplication(Dispatcher);
        }
        private void BuyNowClick(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.ProcessStartInfo MyPSI = new System.Diagnostics.ProcessStartInfo("http://www.shop.example/store");
            System.Diagnostics.Process.Start(MyPSI);
        }
        private void LicenseKeyUp(object sender, System.Windows.Input.KeyEventArgs e) 
        {
            TextBox HandledObj = (sender as TextBox);
            RecruitViewModel rvm = this.DataContext as RecruitViewModel;
            // Exactly one of the two images is visible after each key release, matching the
            // current text.
            if (rvm.VerifyLicenseKey(HandledObj.Text))
            {
                ValidSerialImage.Visibility = Visibility.Visible;
                InvalidSerialImage.Visibility = Visibility.Hidden;
            }
            else
            {
                ValidSerialImage.Visibility = Visibility.Hidden;
                InvalidSerialImage.Visibility = Visibility.Visible;
            }
        }    
    }
}
