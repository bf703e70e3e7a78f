/*
 * Checks three sign-in prompt decisions against five host files. In these rows the plain pre-ROA
 * prompt shows only for the admin without a realm. The RFA variant shows for a realm whose user is
 * either not signed in or not an admin.
 */
using Xunit;

namespace RealmMgmtManaged.Tests
{
    public class SignInPromptTests
    {
        /// <summary>
        /// Identity section for a signed-in owner, appended to some rows.
        /// </summary>
        private const string SignedIn = "[Identity]\nAuthId=100\nEmail=owner@example.com\n";

        [Theory]
        [InlineData("[User]\nIsAdmin=1\nIAMUserId=owner@example.com\n" + SignedIn, true, false, false)]
        [InlineData("[Company]\nRealmId=42\n[User]\nIsAdmin=1\nIAMUserId=owner@example.com\n" + SignedIn, false, false, true)]
        [InlineData("[Company]\nRealmId=42\n[User]\nIsAdmin=1\nIAMUserId=owner@example.com\n", false, true, true)]
        [InlineData("[User]\nIsAdmin=0\nIAMUserId=clerk@example.com\n", false, false, false)]
        [InlineData("[Company]\nRealmId=42\n[User]\nIsAdmin=0\n" + SignedIn, false, true, true)]
        public void DecidesWhichSignInPromptTheCompanyFileNeeds(string hostFile, bool preRoa, bool rfaPreRoa, bool hasRealm)
        {
            using (new TestHost(hostFile))
            {
                Assert.Equal(preRoa, Helper.DoWeNeedToShowPreroa());
                Assert.Equal(rfaPreRoa, Helper.DoWeNeedToShowRFAPreroa());
                Assert.Equal(hasRealm, Helper.HasRealmID());
            }
        }
    }
}
