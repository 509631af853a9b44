using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Input;
using EllaLor;

namespace nDo.Data
{
    /// <summary>
    /// Keeps the context folder at no more than the configured number of xml files by removing the
    /// oldest one together with its cached textures.
    /// </summary>
    public class CnDoPSCacheWatcher : EllaLor.CEHCacheWatcher
    {
        /// <summary>
        /// A cache watcher derived class that monitors changes in the context cache folder. We only keep track
        /// of what is changed in order to remove "old" cache entries on the disk.
        /// </summary>

        private int m_MaxNumEntries;
        public void Create(int MaxNumberOfEntries)
        {
            m_MaxNumEntries = MaxNumberOfEntries;
    
            // Limits below 3 are raised to 3.
            if (m_MaxNumEntries < 3)
            {
                //Never under allocate.
                m_MaxNumEntries = 3;
            }
            Create(CnDoSettings.DataWritePath + "\\context\\", System.IO.NotifyFilters.LastWrite, "*.xml");
        }

        /// <summary>
        /// Counts the xml files in the changed file's folder and removes at most one per event.
        /// With a limit of 3 and five files, two events are needed to get back to 3. The sleep
        /// blocks the watcher's event thread for two seconds.
        /// </summary>
        protected override void OnEntryChanged(object source, System.IO.FileSystemEventArgs e)
        {
           string DirectoryName = Path.GetDirectoryName(e.FullPath);
           string[] Files = Directory.GetFiles(DirectoryName, "*.xml");
            if (Files.Length > m_MaxNumEntries)
            {
                string Filename = GetTheOldestFile(Files);
                if (Filename.Length > 0)
                {
                    //Some synchronization issues has to be resolved if we want to remove the oldest entry immediatly.
                    //To avoid those issues we wait for the different file streams to finish.
                    System.Threading.Thread.Sleep(2000);
                    nDoContextModel.UnloadContextFromCache(Filename);
                }
            }
        }

        /// <summary>
        /// Oldest starts at the current time, so files with a later write time are never picked.
        /// The ignore test is a substring match on the full path. Returns an empty string when no
        /// file qualifies.
        /// </summary>
        private string GetTheOldestFile(string[] Files)
        {
            //Retrieve the oldest file, ignoring the default context.
            DateTime Oldest     = DateTime.Now;
            int OldestIndex     = -1;
            string[] FilesToIgnore = { "nDoContext1.xml" };
            bool FilterIsValid  = false;
            for (int i = 0; i < Files.Length; i++)
            {
                for (int j = 0; j < FilesToIgnore.Length; j++)
                {
                    if (Files[i].Contains(FilesToIgnore[j]))
                    {
                        FilterIsValid = false;
                        break;
                    }
                    FilterIsValid = true;
                }
                if (FilterIsValid)
                {
                    DateTime Last = System.IO.File.GetLastWriteTime(Files[i]);
                    if (Last < Oldest)
                    {
                        Oldest = Last;
                        OldestIndex = i;
                    }
                }
            }
            if (OldestIndex != -1 && OldestIndex >= 0)
            {
                return Files[OldestIndex];
            }
            return "";
        }
    }

    public class EnumerateFileViewModel : ViewModelBase
    {
        private string[] m_Files;
        private RelayCommand m_EnumerateFilesCmd;
        private string m_Folder = "";
        private string m_Extension = ".xml";
        public EnumerateFileViewModel()
        {
        }

        public ICommand EnumerateFilesCmd
        {
            get
            {
                if (m_EnumerateFilesCmd == null)
                {
                    m_EnumerateFilesCmd = new RelayCommand(param =>
                    {
                        EnumerateFiles();
                    });
                }
                return m_EnumerateFilesCmd;
            }
        }
        public string[] Files
        {
            get
            {
                return m_Files;
            }
            set
            {
                m_Files = value;
            }
        }
        public string Folder
        {
            get
            {
                return m_Folder;
            }
            set
            {
                m_Folder = value;
            }
        }

        /// <summary>
        /// Does nothing while Folder is empty, and only logs a folder that cannot be read. The
        /// Files setter raises no change notification, so only this method notifies the view.
        /// </summary>
        private void EnumerateFiles()
        {
            if (m_Folder.Length == 0)
            {
                return;
            }
            try
            {
                m_Files = Directory.GetFiles(m_Folder, "*"+m_Extension);
            }
            catch (IOException e)
            {
                CNdoLogger.Error("EnumerateFiles: " + e.Message);
                return;
            }
            catch (UnauthorizedAccessException e)
            {
                CNdoLogger.Error("EnumerateFiles: " + e.Message);
                return;
            }
            OnPropertyChanged("Files");
        }
    }
}
