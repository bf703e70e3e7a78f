/*
 * Exercises the message and counting rules behind the sign-in and access screens, all read through
 * static helpers that consult the host file. Some helpers switch on static flags for pre-ROA v3,
 * the soft-block count and days skipped. Tests that change those flags restore the defaults in
 * finally blocks, so later tests start from the same state.
 */
using System;
using RealmMgmtManaged.UserManagement;
using Xunit;

namespace RealmMgmtManaged.Tests
{
    // The rules the sign-in and RFA screens rest on; they live outside the WPF types.
    public class ScreenRulesTests
    {
        /// <summary>
        /// Realm 42 with an admin user, and a file name that the messages quote between bold
        /// markers.
        /// </summary>
        private const string Company = "[Company]\nRealmId=42\nCompanyFileName=Rock Castle.qbw\n[User]\nIsAdmin=1\n";

        [Fact]
        public void SkipMessagesForTheAdmin()
        {
            using (new TestHost(Company + "[RealmMgmt]\nTotalSkipDays=28\n"))
            {
                try
                {
                    // With pre-ROA v3 on, 7 days skipped and 21 remaining give the short pending
                    // reminder.
                    Helper.isPreRoaV3Enabled = true;
                    Assert.StartsWith("Intuit account setup for<Bold> Rock Castle.qbw <Bold> is pending. We'll remind you again later.", Helper.returnDisplayMessageforAdmin(7, 21));
                    Helper.isPreRoaV3Enabled = false;
                    Helper.IsSoftBlockCountEnabled = true;
                    // The soft-block text differs only by the extra spaces before 'remind', so the
                    // prefix pins that exact spacing.
                    Assert.StartsWith("Intuit account setup for<Bold> Rock Castle.qbw <Bold> is pending. We'll   remind you", Helper.returnDisplayMessageforAdmin(7, 21));
                    Assert.StartsWith("Intuit account setup for<Bold> Rock Castle.qbw <Bold> is pending.", Helper.returnDisplayMessageforAdmin(7));
                    Helper.IsSoftBlockCountEnabled = false;
                    // With both flags off the text names the 7-day reminder and the single
                    // remaining day, using 'day' for 1.
                    Assert.Equal("We'll remind you in another <Bold> 7 <Bold> days to sign in to your\nIntuit account.\n\nTo Sign in anytime before, go to Company>MyCompany"
                        + "\n\nNote that you'll have to do this within next <Bold> 1 <Bold> day to\ncontinue accessing your company file.", Helper.returnDisplayMessageforAdmin(7, 1));
                    // Without a remaining count the message starts with a newline and a space.
                    Assert.StartsWith("\n We'll remind you in another <Bold> 3 <Bold> days", Helper.returnDisplayMessageforAdmin(3));

                    // With TotalSkipDays=28, 7 days skipped leave 21, and a skip count of -1 gives
                    // -1.
                    Helper.noOfDaysUserHasSkipped = 7;
                    Assert.Equal(21, Helper.getAdminRemainingDaysforSkip());
                    Helper.noOfDaysUserHasSkipped = -1;
                    Assert.Equal(-1, Helper.getAdminRemainingDaysforSkip());
                }
                finally
                {
                    // Put the static flags back even if an assertion fails.
                    Helper.isPreRoaV3Enabled = false;
                    Helper.IsSoftBlockCountEnabled = false;
                    Helper.noOfDaysUserHasSkipped = 0;
                }
            }
        }

        [Fact]
        public void SkipMessagesAndDaysForSomeoneElse()
        {
            // Four skips allowed with one used, and a recurrence value that is not a number.
            using (new TestHost(Company + "[RealmMgmt]\nSomeoneElseSkipEnabled=1\nSomeElseMaxSkipCount=4\nSomeoneElseSkipCount=1\nNonAdminRecurrenceDays=ten\n"))
            {
                // One of four skips used leaves 3 in the message, which uses a curly apostrophe.
                Assert.Equal("We’ll remind you to sign in to your Intuit account in <Bold> 1 <Bold> day.\n\nYou can skip OII login <Bold> 3 <Bold> number of times.",
                    Helper.returnDisplayMessageforSomeoneElse(1));
                // The unparseable recurrence 'ten' falls back to 7 days.
                Assert.Equal(7, Helper.getNonAdminSkipDays());
                // A day count gives today plus that many days as MM/dd/yyyy, and 0 gives an empty
                // string.
                Assert.Equal(DateTime.Today.AddDays(14).ToString("MM/dd/yyyy"), Helper.getRemindMeDate("14"));
                Assert.Equal("", Helper.getRemindMeDate("0"));
            }
        }

        [Fact]
        public void SkipAndSkipForNowCounts()
        {
            using (TestHost host = new TestHost(Company + "[RealmMgmt]\nCFFrequencyEnabled=1\nSkipForNowLimit=2\n[UserPreferences]\nOII_CFOpenTimes=5\n"))
            {
                try
                {
                    Helper.IsSoftBlockCountEnabled = true;
                    // Two skips with the soft-block count on bring the count to 2, drop the
                    // file-open counter from 5 to 0, and leave 2 at index 22 of the user facts
                    // string.
                    Helper.SetOIICFUsageSKipCount();
                    Helper.SetOIICFUsageSKipCount();
                    Assert.Equal(2, Helper.GetDBOIICFUsageSKipCount());
                    Assert.Equal("0", host.Get("UserPreferences", "OII_CFOpenTimes"));
                    Assert.Equal('2', host.Get("UserPreferences", "OII_USER_FACTSDATA")[22]);
                }
                finally
                {
                    Helper.IsSoftBlockCountEnabled = false;
                }

                // With SkipForNowLimit=2, one skip leaves it open with a count of 1, and the
                // second exhausts it.
                Helper.UpdateSkipForNowCount();
                Assert.False(Helper.CheckIfSkipForNowIsExhausted());
                Assert.Equal(1, Helper.GetSkipforNowCount_v2());
                Helper.UpdateSkipForNowCount();
                Assert.True(Helper.CheckIfSkipForNowIsExhausted());
            }
        }

        [Fact]
        public void RFAScreenSwitches()
        {
            // Admin settings for other points of need: close button off before ROA, ROA back
            // button on.
            using (new TestHost(Company + "[DCE:RequestForAccessWorkflow/RFA_Other_PointOfNeed]\nRFA_OTHER_PON_ADMIN_SHOW_CLOSE_BUTTON_PREROA=0\nRFA_OTHER_PON_ADMIN_SHOW_ROA_BACK_BUTTON=1\n"))
            {
                Assert.False(RFADCEConfig.IsShowCloseButtonPreRoaEnabled());
                // In this case, with close off, cancel is shown.
                Assert.True(RFADCEConfig.IsShowCancelButtonPreRoaEnabled());
                // The back-button answer depends on the static trigger source: PayrollACTDD
                // follows the setting, FileOpen does not.
                RFAHelper.triggerSource = PointOfNeed.PayrollACTDD;
                Assert.True(RFADCEConfig.IsShowROABackButtonEnabled());
                RFAHelper.triggerSource = PointOfNeed.FileOpen;
                Assert.False(RFADCEConfig.IsShowROABackButtonEnabled());
                // The admin close message speaks of 7 days.
                Assert.Contains("after 7 days", RFADCEConfig.GetCloseMessage());
                Assert.StartsWith("https://", RFADCEConfig.GetRFA_PREROA_URL());
            }
            // A non-admin reads the file-open and MyCompany section, where the close button is on
            // without being set, and the close message speaks of 14 days.
            using (new TestHost(Company.Replace("IsAdmin=1", "IsAdmin=0") + "[DCE:RequestForAccessWorkflow/RFA_FileOpenMyCompany]\nRFA_FOMC_NON_ADMIN_SHOW_ROA_BACK_BUTTON=1\n"))
            {
                Assert.True(RFADCEConfig.IsShowCloseButtonPreRoaEnabled());
                Assert.True(RFADCEConfig.IsShowROABackButtonEnabled());
                Assert.Contains("after 14 days", RFADCEConfig.GetCloseMessage());
            }
            // Turning the admin soft block off leaves no close message at all.
            using (new TestHost(Company + "[DCE:RequestForAccessWorkflow/RFA_FileOpenMyCompany]\nRFA_FOMC_ADMIN_SOFT_BLOCK=0\n"))
            {
                Assert.Equal("", RFADCEConfig.GetCloseMessage());
            }
        }

        [Fact]
        public void EmailsAreMaskedForThePages()
        {
            // Helper keeps the first and last letter of the local part, RFAHelper stars every
            // other letter, and an empty address gives null.
            Assert.Equal("t**t@test.com", Helper.maskEmail("test@test.com"));
            Assert.Null(Helper.maskEmail(""));
            Assert.Equal("j*h*@example.com", RFAHelper.GetMaskedEmail("john@example.com"));
        }
    }
}
