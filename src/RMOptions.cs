/*
 * Holds the display and behaviour switches for a realm-management flow in RMOptions. RealmReClaim
 * groups static helpers that send a reminder email chosen by connected status, test a stored date
 * against an age limit, bump a reminder counter kept in the user-facts record, and read a config
 * switch. Each method that updates a user fact calls Helper.WriteUserFactsToDB right after
 * Helper.UpdateUserFactsForTracking.
 */
using System;


namespace RealmMgmtManaged
{
    /// <summary>
    /// Field initializers are the defaults for any constructor that does not set a field. All
    /// switches start true and the strings start empty, so RMOptions("X") shows everything and has
    /// no URL.
    /// </summary>
    public class RMOptions
    {
        public bool isShowPreROA = true;
        public bool ShowMessageforCancel = true;
        public bool ShowMessageforNonAdmin = true;
        public bool ShowRemindMe = true;
        public bool ShowCloseButton = true;
        public bool canRMCreateRealm = true;
        public string url = "";
        public string source = "";
        public string contextForROA = "";

        /// <summary>
        /// Sets every switch except contextForROA, which stays empty. userCreateRealm defaults to
        /// true, so leaving it out keeps realm creation allowed.
        /// </summary>
        public RMOptions(bool ShowPreROA, bool ShowcancelMessage, bool showmessageforSomeoneelse, bool showRemindme, bool showCloseButton, string passedURL, string passedSource,bool userCreateRealm = true)
        {
            this.isShowPreROA = ShowPreROA;
            this.ShowMessageforNonAdmin = showmessageforSomeoneelse;
            this.ShowMessageforCancel = ShowcancelMessage;
            this.ShowRemindMe = showRemindme;
            this.ShowCloseButton = showCloseButton;
            this.url = passedURL;
            this.source = passedSource;
            canRMCreateRealm = userCreateRealm;
        }
        public RMOptions(string Sourceflow)
        {
            this.source = Sourceflow;
        }
        public RMOptions(bool showRemindMe, string Sourceflow)
        {
            this.ShowRemindMe = showRemindMe;
            this.source = Sourceflow;
        }
        public RMOptions(bool showRemindMe, bool isCloseButton, string Sourceflow)
        {
            this.ShowRemindMe = showRemindMe;
            this.ShowCloseButton = isCloseButton;
            this.source = Sourceflow;
        }

        /// <summary>
        /// Unlike the other short constructors, this one sets every switch explicitly. Remind-me is
        /// hidden and canRMCreateRealm is false, overriding the true defaults.
        /// </summary>
        public RMOptions(bool ShowPreROA, string preROAUrl, string passedSource)
        {
            this.isShowPreROA = ShowPreROA;
            this.ShowMessageforNonAdmin = true;
            this.ShowMessageforCancel = true;
            this.ShowRemindMe = false;
            this.ShowCloseButton = true;
            this.url = preROAUrl;
            this.source = passedSource;
            canRMCreateRealm = false;
        }



    }

    public class RealmReClaim
    {

        
        /// <summary>
        /// Chooses the reminder type from the realm's connected status: 5 when connected and 6
        /// otherwise. Both cases pass an empty second argument. Being async void, it cannot be
        /// awaited by callers, and any exception from the status check or the send is caught below
        /// and only logged.
        /// </summary>
        public async static void SendEmailRemindertoMMA(  string mmaEmailId)
        {
            UserManagement.ProxyToQB.LogMessage("RealmManagment :: SendEmailRemindertoMMA ");
            UserManagement.ProxyToQB.GetRealmId();
          

            try
            {
                UserManagement.EmailNotificationHelper notificationHelper = new UserManagement.EmailNotificationHelper();
                UserManagement.ProxyToQB.LogMessage("RealmManagment :: SendEmailRemindertoMMA: Check connectedStaus");
                bool isRealmconnected = await RealmCleanUp.ConnectedServicesHelper.GetRealmConnectedStatus();
               
                int notificationType;
                if (isRealmconnected)
                {
                    UserManagement.ProxyToQB.LogMessage("RealmManagment::SendEmailRemindertoMMA - realm is connected");
                    notificationType = 5;
                    await notificationHelper.sendEmailReminder(mmaEmailId, "", notificationType);
                }
                else
                {
                    UserManagement.ProxyToQB.LogMessage("RealmManagment::SendEmailRemindertoMMA - realm is non-connected");
                    notificationType = 6;
                    await notificationHelper.sendEmailReminder(mmaEmailId, "", notificationType);
                }
               
            }
            catch (Exception ex)
            {

                ManagedCommon.Utils.Tracing.TraceMessage.Error(" SendEmailRemindertoMMA: Exception while calling sendEmailReminder method:" + ex.Message);
            }
        }


        /// <summary>
        /// Returns true only when the parsed date is more than ValidationPeriodInDays whole days in
        /// the past. TimeSpan.Days truncates, so with a period of 30 a date 30 days 23 hours ago
        /// gives Days 30 and is not expired, while 31 days ago is expired. If the value is still
        /// DateTime.MinValue after Helper.GetDateTimeVal, the result is false.
        /// </summary>
        public static bool CheckForExpiry(string dateTime, int ValidationPeriodInDays)
        {

            bool isSampleDataExpired = false;
            DateTime NowTime = DateTime.MinValue;
            Helper.GetDateTimeVal(dateTime, ref NowTime);
            if (NowTime != DateTime.MinValue)
            {
                TimeSpan difference = DateTime.Now - NowTime;
                if (difference.Days > ValidationPeriodInDays)
                {
                    isSampleDataExpired = true;
                }

            }

        
            return isSampleDataExpired;
        }

        /// <summary>
        /// Reads the current count from the two characters at offset 12 of the stored facts string,
        /// adds one and writes it back. With no stored string, or with characters that do not
        /// parse, the count starts at 0, so the first send records 1. A stored "07" becomes 8.
        /// </summary>
        public static void UpdateEmailReminderToMMACount()
        {
            var userFactString = Helper.ReadUserFactsDB("OII_USER_FACTSDATA"); 

            //Reminder Count
            int iscount = 0;
            if (!string.IsNullOrEmpty(userFactString))
            {
                int.TryParse(userFactString.Substring(12, 2), out iscount);
            } 

            iscount++;


            Helper.LogMessage("UpdateEmailReminderToMMACount: Mail Sent Successfully, Count=" + iscount);
            Helper.UpdateUserFactsForTracking(Helper.OIIUserFactsFields.OII_FACTS_REALMRECLAIM_MMA_EMAILSENT, iscount.ToString());
            Helper.WriteUserFactsToDB();
        }

        public static void UpdateHydratedNonHydratedUserFlowFact(string value)
        {
            try
            {
                Helper.UpdateUserFactsForTracking(Helper.OIIUserFactsFields.OII_FACTS_RRC_HYDRATEDNONHYDRATEDFLAG, value);
                Helper.WriteUserFactsToDB();
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("UpdateHydratedNonHydratedUserFlowFact:: Exception while updating UserFlowFact" + ex.ToString());
            }
        }

        /// <summary>
        /// Returns false only when the CONNECTED_DB_CHECK value is "0". "1" is the fallback passed
        /// in, and any other value keeps the check enabled.
        /// </summary>
        public static bool isConnectedOfferingDBCheckEnabled()
        {
            bool connectedOfferingDBCheck = true;
            if (RealmCleanUp.ConnectedServicesHelper.GetValueFromDCEConfig("CONNECTED_DB_CHECK", "1").ToLower().Equals("0"))
            {
                connectedOfferingDBCheck = false;
            }
            RealmMgmtManaged.UserManagement.ProxyToQB.LogMessage("RealmManagment::isConnectedOfferingDBCheckEnabled:connected offering DB check value:" + connectedOfferingDBCheck.ToString());
            return connectedOfferingDBCheck;
        }

    }
}
