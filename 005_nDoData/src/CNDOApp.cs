using System;
using System.IO;

namespace nDo.Data
{
    /// <summary>
    /// What the whole program shares: its log file and the in-memory observer that collects the
    /// native log for the log window.
    /// </summary>
    public static class CNDOApp
    {
        private const string m_FolderName = "Evvezo";
        private const string m_LogName = "previewer.log";

        private static ndobridge.CEHInMemoryObserver m_InMemoryObserver = new ndobridge.CEHInMemoryObserver();

        /// <summary>
        /// The log file in this user's application data folder; the folder is created when missing.
        /// </summary>
        public static string GetLogPath()
        {
            string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), m_FolderName);
            Directory.CreateDirectory(Folder);
            return Path.Combine(Folder, m_LogName);
        }

        public static ndobridge.CEHInMemoryObserver GetInMemoryObserver()
        {
            return m_InMemoryObserver;
        }
    }
}
