using System.IO;

namespace EllaLor
{
    /// <summary>
    /// Watches a folder and hands its events to the handlers given to Create; a null handler is skipped.
    /// </summary>
    public class CEHFileWatcher
    {
        private FileSystemWatcher m_Watcher = null;

        /// <param name="Path">The directory to monitor.</param>
        /// <param name="Filters">Watch for changes specified by the NotifyFilters.</param>
        /// <param name="Filter">The filter string, such as "*.cpp".</param>
        public void Create(string Path, NotifyFilters Filters, string Filter, FileSystemEventHandler Changed, FileSystemEventHandler Created, FileSystemEventHandler Deleted, RenamedEventHandler Renamed)
        {
            m_Watcher = new FileSystemWatcher(System.IO.Path.GetFullPath(Path), Filter);
            m_Watcher.NotifyFilter = Filters;
            if (Changed != null)
                m_Watcher.Changed += Changed;
            if (Created != null)
                m_Watcher.Created += Created;
            if (Deleted != null)
                m_Watcher.Deleted += Deleted;
            if (Renamed != null)
                m_Watcher.Renamed += Renamed;
            m_Watcher.EnableRaisingEvents = true;
        }
    }
}
