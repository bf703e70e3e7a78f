/*
 * Holds eleven compile-time constant page addresses grouped by screen generation: the old and V2
 * pages, two pages for a user who is not an admin, the RFA page and seven V3 pages. Because these
 * are const, their values are copied into each calling assembly at build time, so a change only
 * takes effect once the callers are rebuilt.
 */
namespace RealmMgmtManaged.window
{
    /// <summary>
    /// Default pages of the PreROA screens, used when neither DCE nor the QuickBooks environment gives one
    /// </summary>
    public static class PreRoaUrls
    {
        public const string PREROA_OLD_URL = "https://downloads.example/oii/PreROA/PreROA.html";
        public const string PREROA_V2_URL = "https://downloads.example/oii/PreROA/V2/PreROA.html";
        /// <summary>
        /// These two pages form the not-an-admin email step, one to send and one to show the
        /// status.
        /// </summary>
        public const string EMAIL_TO_ADMIN_URL = "https://downloads.example/oii/PreROA/IAmNotAdmin/EmailToAdmin.html";
        public const string EMAIL_STATUS_URL = "https://downloads.example/oii/PreROA/IAmNotAdmin/EmailStatus.html";
        public const string RFA_PREROA_URL = "https://downloads.example/oii/RFA/RFAPreROA.html";
        /// <summary>
        /// The V3 pages share one folder; the role page is the first step of the flow.
        /// </summary>
        public const string PREROA_V3_URL = "https://downloads.example/oii/PreROAV3/SelectYourRole.html";
        public const string PROVIDE_YOUR_EMAIL_V3_URL = "https://downloads.example/oii/PreROAV3/ProvideYourEmail.html";
        public const string PROVIDE_EMAIL_TO_SEND_V3_URL = "https://downloads.example/oii/PreROAV3/ProvideEmailToSendEmail.html";
        public const string ROAPAGE_LEFT_SIDE_V3_URL = "https://downloads.example/oii/PreROAV3/SignInLeftPage.html";
        public const string EMAIL_SENT_V3_URL = "https://downloads.example/oii/PreROAV3/EmailSent.html";
        public const string LEARNMORE_V3_URL = "https://downloads.example/oii/PreROAV3/LearnMore.html";
    }
}
