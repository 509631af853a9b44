/*
 * Exposes log entries parsed from a native in-memory observer to WPF bindings. The constructor
 * starts a one-second DispatcherTimer on the creating thread's dispatcher. Each tick asks the
 * parser to Update and raises a LogEntries change only when Update returns true, so bindings
 * refresh at most once a second.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace nDo.Data
{
    public class LogObserverViewModel : ViewModelBase
    {
        CEHInMemoryObserverParser m_Parser;

        DispatcherTimer LogTimer;

        public LogObserverViewModel(ndobridge.CEHInMemoryObserver Observer)
        {
            m_Parser = new CEHInMemoryObserverParser(Observer);

            LogTimer = new DispatcherTimer();
            LogTimer.Tick += new EventHandler(this.UpdateLog);
            LogTimer.Interval = new TimeSpan(0, 0, 1);
            LogTimer.Start();
        }

        public ObservableCollection<CEHDomainEntry> LogEntries
        {
	        get
	        {
                return m_Parser.Entries;
	        }
        }

        void UpdateLog(object sender, EventArgs e)
        {
            if (m_Parser.Update())
            {
                OnPropertyChanged("LogEntries");
            }
        }
    }
}
