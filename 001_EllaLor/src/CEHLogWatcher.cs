using System.Collections.Generic;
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
                // The log is shared with its writer, and it is not truncated on opening: Mono
                // truncates a file that it then refuses to share.
                using (FileStream Log = new FileStream(m_LogPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    List<string> Entries = new List<string>();
                    StreamReader Reader = new StreamReader(Log);
                    string Entry;
                    while ((Entry = Reader.ReadLine()) != null)
                    {
                        Entries.Add(Entry);
                    }
                    if (Entries.Count > m_NumEntries)
                    {
                        Log.SetLength(0);
                        StreamWriter Writer = new StreamWriter(Log);
                        foreach (string Kept in Entries.Skip(Entries.Count - m_NumEntries))
                        {
                            Writer.WriteLine(Kept);
                        }
                        Writer.Flush();
                    }
                }
            }
            catch (IOException)
            {
            }
        }
    }
}
