/*
 * Keeps a string of decimal-digit counters, forty zeros by default, in the static field
 * sRFAUserFactsForTracking, with each counter found by the integer value of an RFAFactFields
 * member, and persists it as a preference. GetUpdatedRFAUserFactsString first moves any value
 * pending in the user DB preference into the company-file preferences (resetUserPrefData). It then
 * loads the cached string, or forty zeros, and bumps one counter with UpdateFactsString.
 * UpdateRFAFactStringInDB writes the result back through WriteRFAUserFactsToCFPrefs. The write
 * methods save whatever the static field holds, so it must be set before they run.
 */
using System;
using System.Text;

namespace RealmMgmtManaged.UserManagement
{
    class RFAFactHelper
    {
        /// <summary>
        /// Shared by every method below; both Write methods save this field rather than a
        /// parameter.
        /// </summary>
        static string     sRFAUserFactsForTracking = string.Empty;

        /// <summary>
        /// Starting value when no cached string exists: forty counters at zero, matching
        /// NUM_OF_CHARS_RFA_USER_FACT_FLAG.
        /// </summary>
        private const string DEFAULT_RFA_USER_FACT_FLAG = "0000000000000000000000000000000000000000";
        /// <summary>
        /// Upper bound for start indexes in UpdateFactsString, and the buffer capacity used when
        /// reading the cached string.
        /// </summary>
        private const int NUM_OF_CHARS_RFA_USER_FACT_FLAG = 40;

        public static string GetRFAUserFactsForTrackingString()
        {
            return sRFAUserFactsForTracking;
        }

        public static int GetRFAUserFlagMaxCharacterCount()
        {
            return NUM_OF_CHARS_RFA_USER_FACT_FLAG;
        }

        public static void WriteRFAUserFactsToDB(String sFactDataKey = "RFA_USER_FACTS_DATA")
        {
            FEATURESBRIDGE.WriteUserPreferencesToDB(sFactDataKey, GetRFAUserFactsForTrackingString());

            ProxyToQB.LogMessage("RFAFactHelper" + "  : " + "WriteRFAUserFactsToDB" + " - " + sFactDataKey + "=" + GetRFAUserFactsForTrackingString());
        }

        public static String ReadRFAUserFactsDB(String sFactDataKey = "RFA_USER_FACTS_DATA")
        {
            // This local hides the static field of the same name, so reading here leaves shared
            // state alone.
            String sRFAUserFactsForTracking = "";

            FEATURESBRIDGE.ReadUserDBPreferences(sFactDataKey, ref sRFAUserFactsForTracking);

            ProxyToQB.LogMessage("RFAFactHelper" + "  : " + "WriteRFAUserFactsToDB" + " - " + sFactDataKey + "=" + GetRFAUserFactsForTrackingString());

            return sRFAUserFactsForTracking;
        }

        public static void WriteRFAUserFactsToCFPrefs(String sFactDataKey = "RFA_USER_FACTS_DATA")
        {
            // Stored unencrypted, under the same key name used for the user DB preference.
            NativeMethods.WritePreferencesToDB(sFactDataKey, GetRFAUserFactsForTrackingString(), false);

        }

        public static String ReadRFAUserFactsFromCFPrefs(String sFactDataKey = "RFA_USER_FACTS_DATA")
        {
            StringBuilder sRFAUserFactsForTracking = new StringBuilder(NUM_OF_CHARS_RFA_USER_FACT_FLAG);

            NativeMethods.ReadPreferencesFromDB(sFactDataKey, sRFAUserFactsForTracking, false);

            return sRFAUserFactsForTracking.ToString();
        }

        public static void resetUserPrefData()
        {
            // A non-empty value in the user DB preference takes precedence over the company-file
            // cache.
            String sUserPrefStringDB = ReadRFAUserFactsDB();

            if (!String.IsNullOrEmpty(sUserPrefStringDB))
            {
                sRFAUserFactsForTracking = sUserPrefStringDB;
                // The copy to company-file preferences comes before the source is cleared, so if
                // the write throws, the DB value survives for the next attempt.
                WriteRFAUserFactsToCFPrefs();
                // Clearing with an empty string makes later calls skip this block, so each stored
                // value is moved once.
                FEATURESBRIDGE.WriteUserPreferencesToDB("RFA_USER_FACTS_DATA", String.Empty);
            }

        }

        /// <summary>
        /// With one-character fields, for "0300..." and startIndex 1, the count read is 3, no reset
        /// applies, the increment gives "4" and the result is "0400...".
        /// </summary>
        public static String UpdateFactsString(string currentFactString, int startIndex, BIT_LIMIT bitLimit = BIT_LIMIT.SINGLE, string defaultBitValue = "0")
        {
            // Null is rejected here; a non-numeric field instead throws FormatException from
            // Int32.Parse in GetCurrentCount.
            if (currentFactString == null)
            {
                throw new ArgumentNullException("Input Fact string is NULL");
            }
            if (startIndex > GetRFAUserFlagMaxCharacterCount())
            {
                throw new IndexOutOfRangeException("RFA : UpdateFactsString - Bit index exceeds max bit count for RFA");
            }

            // Parsed before the reset below, so the max-limit check still sees the old value.
            int currentCount = GetCurrentCount(currentFactString, startIndex, bitLimit);
            switch (startIndex)
            {
                // For a string starting "912345" at index 0, the reset zeroes characters 0 through
                // 4, the count 9 then wraps to 0 and is incremented, and the result starts
                // "100005".
                case 0:
                case 5:
                case 10:
                    {
                        if (currentCount == 9)
                        {
                            currentFactString = ResetFactStringOnReachingMaxLimit(currentFactString, startIndex, 4);
                        }
                        break;
                    }
            }
            // At the field's maximum (9, 99 or 999) the counter wraps to 0 before the increment,
            // so a full one-digit counter becomes 1.
            if (CheckIfFactBitHasReachedMaxBitLimit(currentCount, bitLimit))
            {
                ProxyToQB.LogMessage("RFA : UpdateFactsString - Bits have reached the max limit. Bit start index = " + startIndex);
                currentCount = 0; //reset the count to 0
            }

            String incrementedCount = String.Empty;
            // A non-"0" override replaces the counter outright; only its first bitLimit characters
            // are copied, and it must have at least that many.
            if (!defaultBitValue.Equals("0"))
            {
                incrementedCount = defaultBitValue;     //if test pass the specific value corresponding to a test scenario this value will be programmed in facts
            }
            else
            {
                incrementedCount = IncrementCount(currentCount, bitLimit);
            }
            return ReplaceIncrementedBits(currentFactString, incrementedCount, startIndex, bitLimit);
        }

        public static string ResetFactStringOnReachingMaxLimit(string currentFactString, int startIndex, int flowStringLength)
        {   
            // Only the window's first character decides the reset; the loop then zeroes positions
            // startIndex through startIndex + flowStringLength, both ends included.
            string subStringToCheck = currentFactString.Substring(startIndex, flowStringLength);
            char[] dataArray = currentFactString.ToCharArray();
            if (subStringToCheck.StartsWith("9"))
            {
                for ( int subStringIndex=startIndex;subStringIndex<=(startIndex+flowStringLength);subStringIndex++)
                {   
                    dataArray[subStringIndex] = '0';
                }
            }
            return new string(dataArray);
        }

        public static String ReplaceIncrementedBits(string currentFactString, string incrementedCount, int startIndex, BIT_LIMIT bitLimit)
        {
            var sb = new StringBuilder(currentFactString);
            var incrementedCountSb = new StringBuilder(incrementedCount);
            // The enum's integer value is the field width in characters; positions outside the
            // field stay untouched.
            int bitCount = (int)bitLimit;
            int incrementingValue = 0;
            for (int index = startIndex; index < startIndex + bitCount; index++)
            {
                sb[index] = incrementedCountSb[incrementingValue++];
            }
            return sb.ToString();

        }


        public static int GetCurrentCount(string currentFactString, int startIndex, BIT_LIMIT bitLimit)
        {
            int bitCount = (int)bitLimit;
            string currentCount = currentFactString.Substring(startIndex, bitCount);
            return Int32.Parse(currentCount);
        }

        public static String IncrementCount(int currentCount, BIT_LIMIT bitLimit)
        {
            int bitCount = (int)bitLimit;
            // "D" plus the width pads with leading zeros, so a count of 4 in a two-character field
            // becomes "05".
            return (currentCount + 1).ToString("D" + bitCount);
        }

        public static bool CheckIfFactBitHasReachedMaxBitLimit(int currentCount, BIT_LIMIT bitLimit)
        {
            switch (bitLimit)
            {
                case BIT_LIMIT.SINGLE:
                    {
                        if (currentCount < 9)
                            return false;
                        break;
                    }
                case BIT_LIMIT.DOUBLE:
                    {
                        if (currentCount < 99)
                            return false;
                        break;
                    }
                case BIT_LIMIT.TRIPLE:
                    {
                        if (currentCount < 999)
                            return false;
                        break;
                    }
                // Any other limit falls back to the one-digit maximum of 9.
                default:
                    {
                        if (currentCount < 9)
                            return false;
                        break;
                    }
            }

            return true;
        }

        public static String GetUpdatedRFAUserFactsString(RFAFactFields rfaFactField, String defaultBitValue = "0")
        {
            try
            {
                // Runs first so that a value pending in the user DB preference becomes the cache
                // read on the next line.
                resetUserPrefData();
                String sCacheString = ReadRFAUserFactsFromCFPrefs();

                if (String.IsNullOrEmpty(sCacheString))
                {
                    RFAFactHelper.sRFAUserFactsForTracking = DEFAULT_RFA_USER_FACT_FLAG;
                }
                else
                {
                    RFAFactHelper.sRFAUserFactsForTracking = sCacheString;
                }

                // Always one-character counters here, with the field's integer value as the start
                // index.
                RFAFactHelper.sRFAUserFactsForTracking = UpdateFactsString(RFAFactHelper.sRFAUserFactsForTracking, (int)rfaFactField, BIT_LIMIT.SINGLE, defaultBitValue);
            }
            catch (Exception ex)
            {
                // After a failure, the static field keeps whatever was last assigned, and that
                // value is returned.
                ProxyToQB.LogErrorMessage("RFA : UpdateRFAUserFactsStringInDB - Error in updating RFA facts. Error =" + ex.Message);
            }
            return RFAFactHelper.sRFAUserFactsForTracking;
        }

        public static void UpdateRFAFactStringInDB(RFAFactFields rfaFactField, String defaultBitValue = "0")
        {
            try
            {
                // GetUpdatedRFAUserFactsString catches its own errors, so the write below runs
                // even after a logged failure there.
                sRFAUserFactsForTracking = GetUpdatedRFAUserFactsString(rfaFactField, defaultBitValue);
                WriteRFAUserFactsToCFPrefs();
            }
            catch (Exception ex)
            {
                ProxyToQB.LogErrorMessage("RFA : UpdateRFAFactStringInDB - Error in updating RFA facts. Error =" + ex.Message);
            }
        }
    }

}
