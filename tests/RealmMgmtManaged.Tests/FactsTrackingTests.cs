/*
 * Checks where the tracking helpers put each fact in the fixed-width strings they store in the
 * host file. User facts go to [UserPreferences] OII_USER_FACTSDATA and company facts to
 * [CompanyPreferences] OII_CF_FACTSDATA, with the company's MMA user 100 signed in as an admin.
 */
using RealmMgmtManaged.UserManagement;
using Xunit;

namespace RealmMgmtManaged.Tests
{
    public class FactsTrackingTests
    {
        private const string Admin = "[Company]\nRealmId=42\nMMAUserId=100\n[User]\nIsAdmin=1\n[Identity]\nAuthId=100\n";

        [Fact]
        public void UserFactsLandAtTheirPositionsAndPersistAcrossCalls()
        {
            using (TestHost host = new TestHost(Admin))
            {
                Helper.UpdateUserFactsTrackingMMA();
                Helper.UpdateActiveMMARmgmtUserFlowFact("3");
                Helper.UpdateUserFactsForTracking(Helper.OIIUserFactsFields.OII_FACTS_RELOGIN_SKIPPED, "12");
                Helper.UpdateUserFactsForTracking(Helper.OIIUserFactsFields.OII_FACTS_TSHEETS_WEBCONNECTOR_INTEGRATED, "1");
                Helper.WriteUserFactsToDB();
                RealmReClaim.UpdateHydratedNonHydratedUserFlowFact("2");

                string facts = host.Get("UserPreferences", "OII_USER_FACTSDATA");
                // The 40-character result holds every value set above at its own offset, with
                // zeros everywhere else. The lone 2 next to the 12 shows that the fact
                // RealmReClaim sets after WriteUserFactsToDB is stored as well.
                Assert.Equal("012" + new string('0', 11) + "230010010" + new string('0', 17), facts);
            }
        }

        [Fact]
        public void CompanyFactsLandAtTheirPositionsInTheCompanyPreferences()
        {
            using (TestHost host = new TestHost(Admin))
            {
                Helper.UpdateFactsForTracking(Helper.OIIFactsFields.OII_FACTS_OII_REMAININGSKIP_DAYS, "7");
                Helper.TrackWhenUserSawPREROA("AppShell : PayrollMTLAddressV2Plugin");

                string facts = host.Get("CompanyPreferences", "OII_CF_FACTSDATA");
                // The remaining skip days are zero-padded to two digits at offsets 5 and 6, and
                // seeing the pre-ROA screen from the payroll plugin source sets offset 38 to 1.
                Assert.Equal("07", facts.Substring(5, 2));
                Assert.Equal('1', facts[38]);
            }
        }

        [Fact]
        public void AnUnknownFieldOrSourceChangesNothing()
        {
            using (TestHost host = new TestHost(Admin + "[CompanyPreferences]\nOII_CF_FACTSDATA=000000000000000000000000000000000000000000000\n"))
            {
                // Setting NTTF with no value is expected to return false. After that, and after a
                // source the helper does not recognise, the in-memory string stays empty and the
                // stored 45 zeros stay unchanged.
                Assert.False(Helper.UpdateFactsForTracking(Helper.OIIFactsFields.OII_FACTS_OII_NTTF));
                Helper.WriteFactsToDB();
                Helper.TrackWhenUserSawPREROA("SomewhereElse");

                Assert.Equal("", Helper.GetFactsForTrackingString());
                Assert.Equal(new string('0', 45), host.Get("CompanyPreferences", "OII_CF_FACTSDATA"));
            }
        }
    }
}
