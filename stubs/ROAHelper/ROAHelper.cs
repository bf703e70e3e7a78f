// Stand-in for Intuit's ROAHelper library. The signed-in Intuit session lives in the host file's
// [Identity] section: AuthId (empty = nobody signed in), Token, TokenLifetimeMinutes, SignOutTime.
// A token is "<random>.<expiry as Unix seconds>", so the services stand-in can refuse an expired one;
// the OAuth header is "Authorization: Intuit_IAM_Authentication intuit_authid=<AuthId>, intuit_token=<Token>".
using System;
using System.Globalization;
using System.Net;
using QBHostStandIn;

namespace ROAHelper.Model
{
    public enum OfferingID
    {
        None,
        QBDT,
        QBOE,
        OFFERINGID_QB_WIN,
        IN_QBO
    }

    public class IUSOptions
    {
        public IUSOptions(string iamUser, bool loadIPPTokens = true, object tokenStore = null)
        {
            IAMUser = iamUser;
        }

        public string IAMUser { get; private set; }
        public OfferingID OfferingId { get; set; }
    }
}

namespace ROAHelper.Utils
{
    using ROAHelper.Model;

    public enum RealmUserExecutionStatus
    {
        SUCCESS = 0,
        SUCCESS_NO_ERROR = 1,
        OTHERS = 2
    }

    public struct RealmUserAssociation
    {
    }

    public static class IUSHelper
    {
        public static WebHeaderCollection GetOAuth2Header(IUSOptions options)
        {
            string authId = HostFile.Get("Identity", "AuthId");
            if (string.IsNullOrEmpty(authId))
            {
                return null;
            }
            WebHeaderCollection headers = new WebHeaderCollection();
            headers.Add("Authorization", "Intuit_IAM_Authentication intuit_authid=" + authId + ", intuit_token=" + HostFile.Get("Identity", "Token"));
            return headers;
        }

        public static void RefreshWebSessionSync(IUSOptions options)
        {
            if (string.IsNullOrEmpty(HostFile.Get("Identity", "AuthId")))
            {
                throw new InvalidOperationException("No Intuit session to refresh");
            }
            int minutes;
            if (!int.TryParse(HostFile.Get("Identity", "TokenLifetimeMinutes"), out minutes))
            {
                minutes = 60;
            }
            long expiry = DateTimeOffset.UtcNow.AddMinutes(minutes).ToUnixTimeSeconds();
            HostFile.Set("Identity", "Token", Guid.NewGuid().ToString("N") + "." + expiry);
        }

        public static TimeSpan GetTimeUntilAutomaticSignOut(IUSOptions options)
        {
            if (string.IsNullOrEmpty(HostFile.Get("Identity", "AuthId")))
            {
                throw new InvalidOperationException("Nobody is signed in");
            }
            DateTime signOut = DateTime.Parse(HostFile.Get("Identity", "SignOutTime"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            return signOut - DateTime.UtcNow;
        }
    }

    public static class Helper
    {
        public static bool HasRealmID()
        {
            return !string.IsNullOrEmpty(HostFile.Get("Company", "RealmId"));
        }
    }
}
