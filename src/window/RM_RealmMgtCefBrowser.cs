/*
 * Finds the Chromium browser control hosted by one of four windows or controls and lets callers
 * point it at a URL. A constructor records the host, and InitCef must then be called with the
 * matching workflow name to fetch that host's browser. setCefBrowserUrl and GetChromiumWebBrowser
 * act only on the browser InitCef found.
 */
using CefSharp;
using System;
using System.Windows.Controls;
using System.Windows;
using CefSharp.Wpf;
using ManagedCommon.Utils.Tracing;

namespace RealmMgmtManaged.window
{
    /// <summary>
    /// Each constructor sets just one host field, and the others stay null.
    /// </summary>
    class RealmMgtCefBrowser
    {
       
        private PREROA_ROAUC preroa_roauc;
        private ReLoginWebBrowserControl reloginWebControl;
        private RFASuccess_UC rfaSuccessUC;
        private UserMgtInviteSuccessForm userMgtInviteSuccessForm;
        
        ChromiumWebBrowser hBrowser = null;

        /** Realm management Pre-ROA case */
        public RealmMgtCefBrowser(PREROA_ROAUC preroa_roauc)
        {
            this.preroa_roauc = preroa_roauc;
        }
        /** Relogin Pre-ROA case */
        public RealmMgtCefBrowser(ReLoginWebBrowserControl reloginWebControl)
        {
            this.reloginWebControl = reloginWebControl;
        }
        /** RFA Success Page case */
        public RealmMgtCefBrowser(RFASuccess_UC rfaSuccessUC)
        {
            this.rfaSuccessUC = rfaSuccessUC;
        }
        /** User management invite success page */
        public RealmMgtCefBrowser(UserMgtInviteSuccessForm userMgtInviteSuccessForm)
        {
            this.userMgtInviteSuccessForm = userMgtInviteSuccessForm;
        }
        public ChromiumWebBrowser GetChromiumWebBrowser()
        {
            return hBrowser;
        }
        /// <summary>
        /// The workflow name must match the constructor used. A name for a different host
        /// dereferences a null field; the exception is logged and hBrowser keeps its previous
        /// value. "RM_PreROA" picks CefBrowserUCV2 when Helper.isPreRoaV3Enabled is set, while
        /// "RFA_PreROA" uses the same host but always picks CefBrowserUC.
        /// </summary>
        public void InitCef(string strWorkflow)
        {

            try
            {
                switch (strWorkflow)
                {
                    case "RM_PreROA":
                        if (Helper.isPreRoaV3Enabled)
                        {
                            hBrowser = preroa_roauc.CefBrowserUCV2.GetBrowser();
                        }
                        else
                        {
                            hBrowser = preroa_roauc.CefBrowserUC.GetBrowser();
                        }
                        break;
                    case "Relogin_PreROA":
                        hBrowser = reloginWebControl.CefBrowserUC.GetBrowser();
                        break;
                    case "RFA_Success":
                        hBrowser = rfaSuccessUC.CefBrowserUC.GetBrowser();
                        break;
                    case "UserMgtInviteSuccessForm":
                        hBrowser = userMgtInviteSuccessForm.CefBrowserUC.GetBrowser();
                        break;
                    case "RFA_PreROA":
                        hBrowser = preroa_roauc.CefBrowserUC.GetBrowser();
                        break;
                    default:
                        TraceMessage.Error("Unknown module in CEF PreROA: " + strWorkflow);
                        break;
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Error in InitCef: " + ex.Message);
            }

        }

        /// <summary>
        /// Does nothing before InitCef has found a browser, or when url is null or empty.
        /// Otherwise, setting Address navigates the browser.
        /// </summary>
        public void setCefBrowserUrl(string url)
        {
            if (hBrowser != null && !string.IsNullOrEmpty(url))
            {
                    hBrowser.Address = url;
            }

        }
    }
}
