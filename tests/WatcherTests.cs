/*
 * Checks the file watchers: CEHFileWatcher calling its handlers for a new matching file, a
 * CEHCacheWatcher subclass seeing an entry change, and CEHLogWatcher trimming a log to its newest
 * lines. The log is trimmed both at Create and after later appends. File events arrive on another
 * thread, so each test waits on an event or polls with a time limit instead of asserting at once.
 */
using System;
using System.IO;
using System.Threading;
using EllaLor;
using Xunit;

namespace Tests
{
    public class WatcherTests
    {
        private class CacheWatcher : CEHCacheWatcher
        {
            public readonly ManualResetEvent Changed = new ManualResetEvent(false);

            /// <summary>
            /// Overrides the per-entry hook so the test only learns that a change arrived; Set
            /// releases the waiting test thread.
            /// </summary>
            protected override void OnEntryChanged(object source, FileSystemEventArgs e)
            {
                Changed.Set();
            }
        }

        private static string[] ReadShared(string File)
        {
            // FileShare.ReadWrite lets the log be read even while another handle has it open for
            // writing.
            using (var Reader = new StreamReader(new FileStream(File, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return Reader.ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void FileWrittenInWatchedFolderReachesTheHandlers()
        {
            using (var Folder = new TestFolder())
            {
                var Seen = new ManualResetEvent(false);
                var Watcher = new CEHFileWatcher();
                // Both handlers set the same event, so whichever one the write raises passes the
                // test.
                Watcher.Create(Folder.Path, NotifyFilters.LastWrite | NotifyFilters.FileName, "*.fx", (s, e) => Seen.Set(), (s, e) => Seen.Set(), null, null);
                File.WriteAllText(Path.Combine(Folder.Path, "shader.fx"), "float4 main;");
                Assert.True(Seen.WaitOne(10000));
            }
        }

        [Fact]
        public void CacheWatcherSeesChangedEntry()
        {
            using (var Folder = new TestFolder())
            {
                string Entry = Path.Combine(Folder.Path, "map_n.tga");
                File.WriteAllText(Entry, "a");
                var Watcher = new CacheWatcher();
                Watcher.Create(Folder.Path, NotifyFilters.LastWrite, "*.tga");
                // The entry exists before Create, so only this append's LastWrite change can set
                // the event.
                File.AppendAllText(Entry, "b");
                Assert.True(Watcher.Changed.WaitOne(10000));
            }
        }

        [Fact]
        public void LogWatcherKeepsTheNewestEntries()
        {
            using (var Folder = new TestFolder())
            {
                string Log = Path.Combine(Folder.Path, "app.log");
                File.WriteAllLines(Log, new[] { "1", "2", "3", "4" });
                var Watcher = new CEHLogWatcher();
                // Create with a limit of 3 already trims the four-line log to its last three
                // lines.
                Watcher.Create(Log, 3);
                Assert.Equal(new[] { "2", "3", "4" }, ReadShared(Log));

                using (var Writer = new StreamWriter(new FileStream(Log, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)))
                    Writer.Write("5" + Environment.NewLine + "6" + Environment.NewLine);
                // Polls up to 100 times at 100 ms, about ten seconds, for the watcher to trim the
                // five lines back to three.
                for (int i = 0; i < 100 && ReadShared(Log).Length != 3; i++)
                    Thread.Sleep(100);
                Assert.Equal(new[] { "4", "5", "6" }, ReadShared(Log));
            }
        }
    }
}
