using System;
using System.IO;
using EllaLor;
using Xunit;

namespace Tests
{
    public class DistinguisherTests
    {
        private static EEHDISTINGUISHSTATE Impulse(TestFolder Folder, out object DaysLeft)
        {
            string DataPath = Folder.Sub("data");
            Directory.CreateDirectory(Path.Combine(DataPath, "settings"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Settings", "ascertain.dis"), Path.Combine(DataPath, "settings", "ascertain.dis"), true);
            var Distinguisher = new CEHDistinguisher();
            Distinguisher.Create(Path.Combine(DataPath, "license.lic"), DataPath);
            DaysLeft = null;
            return Distinguisher.Impulse(ref DaysLeft, false);
        }

        private static void WriteUserStore(DateTime Start, DateTime Last)
        {
            string Store = CEHWindowUtils.GetAFile();
            File.WriteAllText(Store, "");
            var Ascertain = new ehmodulebridge.CEHAscertain();
            Assert.True(Ascertain.Open(Store));
            Assert.True(Ascertain.Merge(Start.ToString()));
            Assert.True(Ascertain.Update(Last.ToString()));
            Ascertain.Close();
        }

        [Fact]
        public void FirstRunStartsTheTrialWithThirtyDays()
        {
            using (var Folder = new TestFolder())
            {
                object DaysLeft;
                Assert.Equal(EEHDISTINGUISHSTATE.EH_DISTINGUISH_TRIALOK, Impulse(Folder, out DaysLeft));
                Assert.Equal(30, DaysLeft);
                Assert.True(File.Exists(CEHWindowUtils.GetAFile()));
                Assert.StartsWith(Folder.Path, CEHWindowUtils.GetAFile());

                Assert.Equal(EEHDISTINGUISHSTATE.EH_DISTINGUISH_TRIALOK, Impulse(Folder, out DaysLeft));
                Assert.Equal(30, DaysLeft);
            }
        }

        [Fact]
        public void TrialStartedThirtyOneDaysAgoHasEnded()
        {
            using (var Folder = new TestFolder())
            {
                WriteUserStore(DateTime.Now.AddDays(-31), DateTime.Now.AddDays(-1));
                object DaysLeft;
                Assert.Equal(EEHDISTINGUISHSTATE.EH_DISTINGUISH_TRIALENDED, Impulse(Folder, out DaysLeft));
            }
        }

        [Fact]
        public void StoreWhoseLastDateLiesAheadIsRefused()
        {
            using (var Folder = new TestFolder())
            {
                WriteUserStore(DateTime.Now.AddDays(-2), DateTime.Now.AddDays(2));
                object DaysLeft;
                Assert.Equal(EEHDISTINGUISHSTATE.EH_DISTINGUISH_TRIALENDED, Impulse(Folder, out DaysLeft));
                Assert.Null(DaysLeft);
            }
        }
    }
}
