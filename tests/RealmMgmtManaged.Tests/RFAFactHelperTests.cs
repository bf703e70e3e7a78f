/*
 * Checks the fixed-width facts string helpers. A call at an index counts the digit field there up
 * by one, and at its digit limit the field restarts at 1 instead of spilling into the next field.
 * The database variant keeps the same string under company preferences.
 */
using System;
using RealmMgmtManaged.UserManagement;
using Xunit;

namespace RealmMgmtManaged.Tests
{
    public class RFAFactHelperTests
    {
        [Fact]
        public void UpdateFactsStringCountsAFieldAndResetsItAtItsBitLimit()
        {
            string facts = new string('0', 40);
            // Two updates at index 3 take a single-digit field from 0 to 2, and the first four
            // characters read 0002.
            facts = RFAFactHelper.UpdateFactsString(facts, 3);
            facts = RFAFactHelper.UpdateFactsString(facts, 3);
            Assert.Equal("0002", facts.Substring(0, 4));

            Assert.Equal("98", RFAFactHelper.UpdateFactsString("0097" + new string('0', 36), 2, BIT_LIMIT.DOUBLE).Substring(2, 2));
            // A two-digit field at 99 comes back as 01, so it restarts at 1 rather than at 0.
            Assert.Equal("01", RFAFactHelper.UpdateFactsString("0099" + new string('0', 36), 2, BIT_LIMIT.DOUBLE).Substring(2, 2));
            // A single-digit field at 9 restarts at 1 in the same way.
            Assert.Equal("1", RFAFactHelper.UpdateFactsString("0009" + new string('0', 36), 3).Substring(3, 1));
            // An index past the 40 characters throws instead of lengthening the string.
            Assert.Throws<IndexOutOfRangeException>(() => RFAFactHelper.UpdateFactsString(facts, 41));
        }

        [Fact]
        public void UpdateRFAFactStringInDBKeepsTheFactsInTheCompanyPreferences()
        {
            using (TestHost host = new TestHost("[User]\nIsAdmin=1\n"))
            {
                RFAFactHelper.UpdateRFAFactStringInDB(RFAFactFields.RFA_FILE_OPEN_MYCOMPANY_ROA_VIEWED);
                RFAFactHelper.UpdateRFAFactStringInDB(RFAFactFields.RFA_FILE_OPEN_MYCOMPANY_ROA_VIEWED);
                // After two plain updates the two-digit field at the start reads 02, and the call
                // passing "2" leaves 2 at index 18 of the stored 40 characters.
                RFAFactHelper.UpdateRFAFactStringInDB(RFAFactFields.RFA_V3_SCREEN_SHOWN_ADMIN_NONADMIN, "2");

                Assert.Equal("02" + new string('0', 16) + "2" + new string('0', 21), host.Get("CompanyPreferences", "RFA_USER_FACTS_DATA"));
            }
        }
    }
}
