/*
 * Trial states are checked as CEHDistinguisher reports them from a copy of the shipped Data folder
 * and a per-user store file. Impulse creates a fresh distinguisher for each call. WriteUserStore
 * writes a start date and a last date through CEHAscertain before Impulse reads them. The tests
 * cover a first run, a trial started 31 days ago, and a store whose last date lies in the future.
 */
using System;
using System.IO;
using EllaLor;
using Xunit;

namespace Tests
{
    public class DistinguisherTests
    {
        /// <summary>
        /// The program's Data folder copied as it ships, as CEHDistinguisher.Create is given it. cp keeps
        /// its settings and Settings folders apart; under MONO_IOMAP a file that Mono creates may land
        /// in either.
        /// </summary>
        private static string ShippedData(TestFolder Folder)
        {
            string DataPath = Path.Combine(Folder.Path, "Data");
            // cp -R copies the whole Data folder, and WaitForExit keeps Create from reading a
            // half-finished copy.
            System.Diagnostics.Process.Start("cp", "-R \"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data") + "\" \"" + DataPath + "\"").WaitForExit();
            return DataPath;
        }

        private static EEHDISTINGUISHSTATE Impulse(string DataPath, out object DaysLeft)
        {
            var Distinguisher = new CEHDistinguisher();
            Distinguisher.Create(Path.Combine(DataPath, "license.lic"), DataPath);
            // DaysLeft is set to null before the call, so a refused state can be recognised by
            // DaysLeft still being null.
            DaysLeft = null;
            return Distinguisher.Impulse(ref DaysLeft, false);
        }

        private static void WriteUserStore(DateTime Start, DateTime Last)
        {
            string Store = CEHWindowUtils.GetAFile();
            // The store file is created empty so Open has a file to work on.
            File.WriteAllText(Store, "");
            var Ascertain = new ehmodulebridge.CEHAscertain();
            Assert.True(Ascertain.Open(Store));
            // The dates are written as DateTime.ToString text in the current culture.
            Assert.True(Ascertain.Merge(Start.ToString()));
            Assert.True(Ascertain.Update(Last.ToString()));
            Ascertain.Close();
        }

        [Fact]
        public void FirstRunStartsTheTrialWithThirtyDays()
        {
            using (var Folder = new TestFolder())
            {
                string DataPath = ShippedData(Folder);
                object DaysLeft;
                Assert.Equal(EEHDISTINGUISHSTATE.EH_DISTINGUISH_TRIALOK, Impulse(DataPath, out DaysLeft));
                Assert.Equal(30, DaysLeft);
                Assert.True(File.Exists(CEHWindowUtils.GetAFile()));
                Assert.StartsWith(Folder.Path, CEHWindowUtils.GetAFile());

                // A second check on the same day still reports 30 days, not 29.
                Assert.Equal(EEHDISTINGUISHSTATE.EH_DISTINGUISH_TRIALOK, Impulse(DataPath, out DaysLeft));
                Assert.Equal(30, DaysLeft);
            }
        }

        [Fact]
        public void TrialStartedThirtyOneDaysAgoHasEnded()
        {
            using (var Folder = new TestFolder())
            {
                // Start 31 days ago, last use yesterday: past the 30 days of the first-run test.
                WriteUserStore(DateTime.Now.AddDays(-31), DateTime.Now.AddDays(-1));
                object DaysLeft;
                Assert.Equal(EEHDISTINGUISHSTATE.EH_DISTINGUISH_TRIALENDED, Impulse(ShippedData(Folder), out DaysLeft));
            }
        }

        [Fact]
        public void StoreWhoseLastDateLiesAheadIsRefused()
        {
            using (var Folder = new TestFolder())
            {
                WriteUserStore(DateTime.Now.AddDays(-2), DateTime.Now.AddDays(2));
                object DaysLeft;
                Assert.Equal(EEHDISTINGUISHSTATE.EH_DISTINGUISH_TRIALENDED, Impulse(ShippedData(Folder), out DaysLeft));
                Assert.Null(DaysLeft);
            }
        }
    }
}
