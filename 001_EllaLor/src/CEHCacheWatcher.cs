using System.Linq;
using System.IO;

namespace EllaLor
{
    /// <summary>
    /// Custom CEHCacheWatcher inheriting from CEHFileWatcher specialized for cache verification.
    /// </summary>
    public class CEHCacheWatcher : CEHFileWatcher
    {
        /// <summary>
        /// Fires when a file is changed in a cache directory.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        protected virtual void OnEntryChanged(object source, FileSystemEventArgs e)
        {
        }

        /// <summary>
        /// Fires when a file is created in a cache directory.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        protected virtual void OnEntryCreated(object source, FileSystemEventArgs e)
        {
        }

        /// <summary>
        /// Fires when a file is deleted in a cache directory.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        protected virtual void OnEntryDeleted(object source, FileSystemEventArgs e)
        {
        }

        /// <summary>
        /// Creates a watcher for the supplied parameters without having to specify the event triggers.
        /// </summary>
        /// <param name="Path">The directory to monitor, in standard or Universal Naming Convention (UNC) notation.</param>
        /// <param name="Filters">Watch for changes specified by the NotifyFilters.</param>
        /// <param name="Extension">The filter string, such as "*.cpp".</param>
        public void Create(string Path, NotifyFilters Filters, string Extension)
        {
            // Routes change, create and delete events to the three virtual handlers above, which
            // do nothing here, so a subclass reacts by overriding them. The trailing null goes
            // straight to the full Create overload.
            Create(Path, Filters, Extension, OnEntryChanged, OnEntryCreated, OnEntryDeleted, null);
        }
    }
}
