// Stand-in for Intuit's sign-in widget (IPPLoginUpgrade): a plain control with a browser and a
// "Sign in" button that reports the sign-in to its subscriber the way the real widget's callback does.
using System.Windows;
using System.Windows.Controls;
using CefSharp.Wpf;
using SetUp.Utils;

namespace SetUp.Windows
{
    public class IPPLoginUpgrade : UserControl
    {
        public delegate void callBackForIppUpgrade(RoaStatus status);

        public callBackForIppUpgrade _cb;

        private readonly WebBrowser browser = new WebBrowser();
        private readonly ChromiumWebBrowser cefBrowser = new ChromiumWebBrowser();
        private bool canCreateRealm = true;

        public IPPLoginUpgrade()
        {
            Button signIn = new Button { Content = "Sign in" };
            signIn.Click += (sender, e) => _cb?.Invoke(canCreateRealm ? RoaStatus.TOKEN_CREATED : RoaStatus.Success);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(signIn, Dock.Bottom);
            panel.Children.Add(signIn);
            panel.Children.Add(browser);
            Content = panel;
        }

        public bool IsSignUpflow { get; private set; }

        public void SetSignUpworkflow(bool signUp)
        {
            IsSignUpflow = signUp;
        }

        public void SetRemindMeLoginMode(string source)
        {
            // the stand-in offers no remind-me choices of its own
        }

        public void CanRealmMgmtCreateRealm(bool canCreate)
        {
            canCreateRealm = canCreate;
        }

        public WebBrowser GetBrowserObject()
        {
            return browser;
        }

        public ChromiumWebBrowser GetCefBrowserObject()
        {
            return cefBrowser;
        }

        public void ReloadIUSWidget(string userId)
        {
            browser.Refresh();
        }

        public void window_Closing()
        {
            browser.Dispose();
        }
    }
}
