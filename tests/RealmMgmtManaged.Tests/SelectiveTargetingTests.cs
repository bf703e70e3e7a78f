/*
 * Checks the experiment lookup and the automatic sign-out countdown. The lookup sends one request
 * to the experiment service in the background and caches the answer in SelectiveTargeting.txt in
 * the host folder, keyed by company GUID. Reads return the eight values for the current GUID and
 * leave them empty otherwise. Because the request runs in the background, tests poll or wait
 * before counting requests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace RealmMgmtManaged.Tests
{
    public class SelectiveTargetingTests
    {
        /// <summary>
        /// One variant whose fields read back as max skip days 14, show 1, back button 1, frequency
        /// 7, skip count 3, and switches 1 and 0.
        /// </summary>
        private const string Directory = "{experiment:{id:'10887',minVersion:33,skus:['pro'],variants:["
            + "{so:'1',msd:'14',cv:'3',bk:'1',cff:'7',usc:'3',iscff:'1',isusc:'0'}]}}";

        private static string HostFile(string url, string guid = "guid-1")
        {
            return "[Company]\nCompanyGuid=" + guid + "\nQBMajorVersion=34\nActiveSku=pro\n[DCE:REALMMANAGEMENT]\nSELECTIVE_TARGET_URL=" + url + "\n";
        }

        /// <summary>
        /// Joins the eight out values in call order. Before anything is cached only the GUID is
        /// filled, which gives ',,guid-1,,,,,'.
        /// </summary>
        private static string Values()
        {
            string maxSkipDays, showOII, guid, backButton, cfOpenFrequency, userSkipCount, isCFUsage, isUserSkipCount;
            SelectiveTargetting.selectiveTargetting(out maxSkipDays, out showOII, out guid, out backButton, out cfOpenFrequency, out userSkipCount, out isCFUsage, out isUserSkipCount);
            return string.Join(",", maxSkipDays, showOII, guid, backButton, cfOpenFrequency, userSkipCount, isCFUsage, isUserSkipCount);
        }

        [Fact]
        public void AsksOnceKeepsTheAnswerAndReadsItBack()
        {
            using (TestServices services = new TestServices(Directory))
            using (TestHost host = new TestHost(HostFile(services.Url("/api/v2/assignments/experiments/10887/users/"))))
            {
                // The start returns without waiting, so the values are polled every 50 ms for up
                // to 10 seconds.
                SelectiveTargetting.InitateSelectiveTargettingRequest();
                Stopwatch clock = Stopwatch.StartNew();
                string values = Values();
                while (values == ",,guid-1,,,,," && clock.ElapsedMilliseconds < 10000)
                {
                    Thread.Sleep(50);
                    values = Values();
                }
                Assert.Equal("14,1,guid-1,1,7,3,1,0", values);

                // Starting again after the answer is cached makes no new request. The half-second
                // pause gives any further request time to arrive before the count.
                SelectiveTargetting.InitateSelectiveTargettingRequest();
                Thread.Sleep(500);
                Assert.Equal(1, services.Services.RequestCount);
            }
        }

        [Fact]
        public void AnUnknownCompanyFileReadsBackEmptyValues()
        {
            using (TestHost host = new TestHost(HostFile("http://127.0.0.1:1/", "guid-2")))
            {
                // A cached line for another GUID is ignored, so only the GUID is filled.
                File.WriteAllText(Path.Combine(host.Folder, "SelectiveTargeting.txt"), "guid-1|1|14|3|1|7|3|1|0\n");
                Assert.Equal(",,guid-2,,,,,", Values());
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task KeepsNothingWhenTheServiceCannotBeReached()
        {
            // Nothing listens at a fresh free port, so the request fails and no cache file is
            // written.
            using (TestHost host = new TestHost(HostFile("http://127.0.0.1:" + TestServices.FreePort() + "/users/")))
            {
                await SelectiveTargetting.selectiveTargettingrequest();
                Assert.False(File.Exists(Path.Combine(host.Folder, "SelectiveTargeting.txt")));
            }
        }

        [Fact]
        public void TellsTheDaysLeftBeforeAutomaticSignOut()
        {
            // A sign-out ten days and an hour ahead counts as 10 days, and an empty AuthId gives
            // 180.
            string signOut = DateTime.UtcNow.AddDays(10).AddHours(1).ToString("o");
            using (new TestHost("[Identity]\nAuthId=100\nSignOutTime=" + signOut + "\n"))
            {
                Assert.Equal(10, ReLoginExpMgmtUtils.GetTokenExpiryTime());
            }
            using (new TestHost("[Identity]\nAuthId=\nSignOutTime=" + signOut + "\n"))
            {
                Assert.Equal(180, ReLoginExpMgmtUtils.GetTokenExpiryTime());
            }
        }
    }
}
