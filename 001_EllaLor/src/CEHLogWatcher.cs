using System.IO;
using System.Linq;

namespace EllaLor
{
    /// <summary>
    /// Watches a log file and keeps it to its newest entries, one entry a line.
    /// </summary>
    public class CEHLogWatcher : CEHFileWatcher
    {
        private string m_LogPath = "";
        private int m_NumEntries = 0;

        /// <param name="LogPath">The log file; its folder must exist.</param>
        /// <param name="NumEntries">How many of the newest entries the log keeps.</param>
        public void Create(string LogPath, int NumEntries)
        {
            m_LogPath = Path.GetFullPath(LogPath);
            m_NumEntries = NumEntries;
            Create(Path.GetDirectoryName(m_LogPath), NotifyFilters.LastWrite | NotifyFilters.Size, Path.GetFileName(m_LogPath), OnLogChanged, OnLogChanged, null, null);
            TrimLog();
        }

        private void OnLogChanged(object Source, FileSystemEventArgs e)
        {
            TrimLog();
        }

        private void TrimLog()
        {
            try
            {
                string[] Entries = File.ReadAllLines(m_LogPath);
                if (Entries.Length > m_NumEntries)
                {
                    File.WriteAllLines(m_LogPath, Entries.Skip(Entries.Length - m_NumEntries));
                }
            }
            catch (IOException)
            {
            }
        }
    }
}
