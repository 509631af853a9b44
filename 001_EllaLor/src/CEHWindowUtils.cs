using System;
using System.IO;

namespace EllaLor
{
    public static partial class CEHWindowUtils
    {
        public static CEHCallbackLogger m_CallbackLogger = new CEHCallbackLogger();

        private const string m_FolderName = "Evvezo";
        private const string m_AscertainName = "ascertain.dis";

        /// <summary>
        /// The trial store of this user, in its application data folder; the folder is created when missing.
        /// </summary>
        public static string GetAFile()
        {
            string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), m_FolderName);
            Directory.CreateDirectory(Folder);
            return Path.Combine(Folder, m_AscertainName);
        }

        /// <summary>
        /// The trial store shared by all users, in the common application data folder.
        /// </summary>
        public static string GetA2File()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), m_FolderName, m_AscertainName);
        }

        /// <summary>
        /// True when the program was installed for all users, which made the common data folder.
        /// </summary>
        public static bool ForAllUsers()
        {
            return Directory.Exists(Path.GetDirectoryName(GetA2File()));
        }

        /// <summary>
        /// The path of the running program, beside whose folder its Data folder lies.
        /// </summary>
        public static string GetAssemblyExePath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppDomain.CurrentDomain.FriendlyName);
        }
    }
}
