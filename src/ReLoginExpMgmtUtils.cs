/*
 * Asks the identity service how long remains until the current user is signed out automatically,
 * and reports it in whole days.
 */
using System;
using System.Threading.Tasks;
using ROAHelper.Utils;
using ROAHelper.Model;
using ManagedCommon.Utils.Tracing;
using SetUp.QIM;

namespace RealmMgmtManaged
{
    public static class ReLoginExpMgmtUtils
    {
        public enum ReLoginStatus
        {
            OII_RELOGIN_SUCCESSFUL,
            OII_RELOGIN_UNSUCCESSFUL,
            OII_EXCEPTION_RELOGIN_SERVER
        };

        /// <summary>
        /// Returns 180 if the lookup throws, otherwise TimeSpan.Days, which truncates, so 2 days 23
        /// hours gives 2. Task.Run with .Result waits synchronously, and a failure arrives wrapped
        /// in an AggregateException that the catch below handles.
        /// </summary>
        public static int GetTokenExpiryTime()
        {
            int tokenExpiryTime = 180;

            IUSOptions iusOpts = new IUSOptions(QBIdentityManager.Instance.GetCurrentIAMUser());
            iusOpts.OfferingId = OfferingID.QBDT;

            try
            {
                TraceMessage.Info("ReLoginExpMgmtUtils::get OAuth Token Expiry time");
                TimeSpan expiryTime = System.Threading.Tasks.Task.Run(() =>
                            IUSHelper.GetTimeUntilAutomaticSignOut(iusOpts)).Result;
                tokenExpiryTime = expiryTime.Days;

                TraceMessage.Info("ReLoginExpMgmtUtils::Token expiry time: " + expiryTime.Days + "days " + expiryTime.Hours + "hours " + expiryTime.Minutes + "minutes");
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Exception in GetTokenExpiryTime --" + ex.Message);
            }

            return tokenExpiryTime;
        }
    }
}
