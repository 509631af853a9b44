/*
 * Tests license activation through RecruitViewModel and CEHRecruiter. It covers key format checks,
 * status messages for refused keys, the started/ended/failed callback order when no activation
 * host answers, and the offline activation file. Every callback appends to one string, so the
 * order in which the view model raises them is asserted exactly.
 */
using System;
using System.IO;
using EllaLor;
using nDo.Data;
using Xunit;

namespace Tests
{
    public class RecruitTests
    {
        /// <summary>
        /// The constructor's two handlers and the two m_On callbacks all log into one sink, so a
        /// single string shows both which events fired and their order.
        /// </summary>
        private static RecruitViewModel NewModel(string DataPath, Action<string> Event)
        {
            var Model = new RecruitViewModel((s, e) => Event("started"), (s, e) => Event("ended"), DataPath);
            Model.m_OnFailedConnection = () => Event("connection failed");
            Model.m_OnRecruitOK = () => Event("ok");
            return Model;
        }

        [Fact]
        public void ActivationWithoutAHostEndsInConnectionFailure()
        {
            using (var Folder = new TestFolder())
            {
                string Events = "";
                RecruitViewModel Model = NewModel(Folder.Path, Event => Events += Event + ";");
                // Surrounding spaces are accepted: the key passes the format check and the run
                // goes on to the connection attempt.
                Model.LicenseKey = " 12-345-678-90 ";
                Model.RecruitApplicationCmd.Execute(null);
                Assert.Equal("started;ended;connection failed;", Events);
                Assert.Equal("Failed to activate license. No Internet connection was found or your firewall is blocking http://www.activation.example.", Model.Status);
                // A failed activation must leave no license file in the data folder given to the
                // constructor.
                Assert.False(File.Exists(Path.Combine(Folder.Path, CEHRecruiter.m_LicenseFilename)));
            }
        }

        [Theory]
        [InlineData("12-34a-5-6", "The serial key is invalid.")]
        [InlineData("0-1-2-3", "The serial key is valid, but the verification process failed.")]
        public void RefusedKeyNeverReachesTheActivationHost(string Key, string Status)
        {
            string Events = "";
            RecruitViewModel Model = NewModel("data", Event => Events += Event + ";");
            Model.LicenseKey = Key;
            Model.RecruitApplicationCmd.Execute(null);
            Assert.Equal(Status, Model.Status);
            Assert.Equal("", Events);
        }

        [Theory]
        [InlineData("1-2-3-4", true)]
        [InlineData("1-2-3", false)]
        [InlineData("1-2-3-4-5", false)]
        [InlineData("1--3-4", false)]
        [InlineData("1-2-3-", false)]
        [InlineData("1-2-3-x", false)]
        [InlineData(" ", false)]
        public void KeyNeedsFourNumericParts(string Key, bool Valid)
        {
            // A key needs exactly four parts, each non-empty and numeric; a blank key fails, and
            // no callbacks are needed for this check.
            Assert.Equal(Valid, new RecruitViewModel(null, null, "data").VerifyLicenseKey(Key));
        }

        [Fact]
        public void OfflineActivationFileHoldsTheKey()
        {
            // WriteRecruitFile returns the path it wrote, with the key as the first line; the test
            // deletes that file itself.
            string File = new CEHRecruiter().WriteRecruitFile("12-345-678-90");
            Assert.Equal("12-345-678-90", System.IO.File.ReadAllLines(File)[0]);
            System.IO.File.Delete(File);
        }
    }
}
