using System;
using System.IO;
using System.Windows;
using System.Windows.Input;

using EllaLor;
using nDo.Data;
using nDo.Properties;

namespace nDo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Sets the log, checks the licence (the activation window comes up unless it is verified),
        /// creates the previewer and shows the main window. The program ends here when the
        /// activation window is quit, or continued with neither trial days nor a verified licence.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            CEHWindowUtils.m_CallbackLogger.m_LogDelegate = new LogDelegate(OnEllaLorLog);

            string dataPath = Path.GetFullPath(CEHWindowUtils.GetAssemblyExePath() + "\\..\\Data");
            CEHDistinguisher distinguisher = new CEHDistinguisher();
            distinguisher.Create(Path.Combine(dataPath, CEHRecruiter.m_LicenseFilename), dataPath);

            object daysLeft = 0;
            EEHDISTINGUISHSTATE state = distinguisher.Impulse(ref daysLeft, false);
            if (!IsVerified(state))
            {
                int trialDays = (state == EEHDISTINGUISHSTATE.EH_DISTINGUISH_TRIALOK) ? Convert.ToInt32(daysLeft) : 0;
                RecruitWindow recruitWindow = new RecruitWindow(dataPath, OnRecruitStarted, OnRecruitEnded, trialDays, Shutdown);
                if (recruitWindow.ShowDialog() != true)
                {
                    Shutdown();
                    return;
                }

                // A licence activated in the window is verified again before an ended trial goes on.
                if (trialDays <= 0 && !IsVerified(distinguisher.Impulse(ref daysLeft, false)))
                {
                    Shutdown();
                    return;
                }
            }

            PreviewerWindow previewer = new PreviewerWindow();
            previewer.Initialized = previewer.Init(Settings.Default.GradientFadeTime, Settings.Default.InitialGradientStatus,
                Settings.Default.NumCacheEntries, Settings.Default.NumLogEntries, Settings.Default.PreviewerResolutionFactor);
            if (previewer.Initialized)
            {
                previewer.Show();
            }

            nDo.MainWindow mainWindow = new nDo.MainWindow(previewer, distinguisher);
            MainWindow = mainWindow;
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            mainWindow.Show();
        }

        /// <summary>
        /// A licence checked offline passes only when the licence module accepts it for this machine.
        /// </summary>
        private static bool IsVerified(EEHDISTINGUISHSTATE _state)
        {
            return _state == EEHDISTINGUISHSTATE.EH_DISTINGUISH_VERIFICATION_SUCCESS ||
                _state == EEHDISTINGUISHSTATE.EH_DISTINGUISH_OFFLINE;
        }

        private static void OnEllaLorLog(string _text, EEHLogType _logType)
        {
            if (_logType == EEHLogType.EH_LOG_ERROR)
            {
                CNdoLogger.Error(_text);
            }
            else
            {
                CNdoLogger.Info(_text);
            }
        }

        private void OnRecruitStarted(object sender, EventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
        }

        private void OnRecruitEnded(object sender, EventArgs e)
        {
            Mouse.OverrideCursor = null;
        }
    }
}
