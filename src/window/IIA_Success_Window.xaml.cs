/*
 * Hosts the IIA success control in its own window, centered on the primary screen and owned by the
 * main application window. The constructor builds the control, adds it, then positions the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using ManagedCommon.Utils.Tracing;
using ManagedCommon.Model;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using RealmMgmtManaged.UserManagement;


namespace RealmMgmtManaged.window
{
    /// <summary>
    /// Interaction logic for IIA_Success_Window.xaml
    /// </summary>
    public partial class IIA_Success_Window : Window
    {
        IIA_Success_UC objRFA_uc;

        private void centerThewindow()
        {
            TraceMessage.Info("IIA_Success_Window:centerThewindow.");
            /* Get the device height / width */
            double deviceWidth = SystemParameters.PrimaryScreenWidth;
            double deviceHeight = SystemParameters.PrimaryScreenHeight;

            // For example, a 1920x1080 screen and a 600x400 window give Left 660 and Top 340.
            this.Left = deviceWidth / 2 - this.Width / 2;
            this.Top = deviceHeight / 2 - this.Height / 2;

            WindowInteropHelper wndIntrpHelper = new WindowInteropHelper(this);
            // With the native owner set, this window stays above that window and is minimized with
            // it.
            wndIntrpHelper.Owner = GetQBMainWindow();

            TraceMessage.Info("IIA_Success_Window:centerThewindow is completed.");
        }

        [DllImport("FeaturesBridge.dll")]
        public static extern System.IntPtr GetQBMainWindow();

        public IIA_Success_Window(RFAOptions options)
        {
            ProxyToQB.LogMessage("IIA_Success_Window:IIA_Success_Window is being launched.");
            InitializeComponent();

            // The control attaches its close handlers in its own Loaded event, once it is inside
            // this window.
            objRFA_uc = new IIA_Success_UC(options);
            iiaUserControlHolder.Children.Add(objRFA_uc);
            centerThewindow();

            ProxyToQB.LogMessage("IIA_Success_Window:IIA_Success_Window launch complete");
        }

    }
}
