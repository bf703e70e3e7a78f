// Stand-in for Intuit's ManagedCommon library (tracing, QuickBooks environment, message boxes, the
// proxy to QuickBooks): only the members RealmMgmtManaged calls, answered from the host file (QBHOST_FILE).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using QBHostStandIn;

namespace ManagedCommon.Utils.Tracing
{
    public static class TraceMessage
    {
        public static void Info(string message) { Append("Info", message); }
        public static void Error(string message) { Append("Error", message); }
        public static void Warning(string message) { Append("Warning", message); }

        private static void Append(string level, string message)
        {
            try
            {
                File.AppendAllText(HostFile.LogPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + level + "] " + message + Environment.NewLine);
            }
            catch (Exception)
            {
                // tracing never fails the caller
            }
        }
    }
}

namespace ManagedCommon.QBEnvironment
{
    // The QuickBooks environment overrides: endpoint key = base URL, from the [QBEnvironment] section.
    public class QBEnvironment
    {
        public static QBEnvironment CreateQBEnvironment()
        {
            return File.Exists(HostFile.Path) ? new QBEnvironment() : null;
        }

        public string ReadBaseURLForKey(string key)
        {
            return HostFile.Get("QBEnvironment", key);
        }
    }
}

namespace ManagedCommon.Utils
{
    // Instance proxy to QuickBooks, answered from the host file.
    public class ProxyToQb
    {
        public string GetActiveSku()
        {
            return HostFile.Get("Company", "ActiveSku") ?? "";
        }

        public string GetPaymentAuthId()
        {
            return HostFile.Get("Company", "PaymentAuthId") ?? "";
        }

        public void ExecQBCommand(string qbCommandUrl)
        {
            Tracing.TraceMessage.Info("QuickBooks command executed: " + qbCommandUrl);
        }
    }
}

namespace ManagedCommon.Windows
{
    public enum FontFormatType
    {
        Bold
    }
}

namespace ManagedCommon.Model
{
    // Intuit's styled message box, shown here as a plain WPF message box.
    public static class CustomMessageBox
    {
        public static MessageBoxResult Show(string message, string title, MessageBoxButton button, MessageBoxImage image)
        {
            return MessageBox.Show(message, title, button, image);
        }

        public static MessageBoxResult ShowYesNo(Window owner, string message, string title, string yesText, string noText, MessageBoxImage image, int fontSize, ManagedCommon.Windows.FontFormatType fontFormat = ManagedCommon.Windows.FontFormatType.Bold)
        {
            return MessageBox.Show(owner, message, title, MessageBoxButton.YesNo, image);
        }

        public static MessageBoxResult ShowOK(Window owner, string message, string title, MessageBoxButton button, MessageBoxImage image, int fontSize, bool bold)
        {
            return MessageBox.Show(owner, message, title, button, image);
        }

        public static MessageBoxResult ShowOK(Window owner, string message, string title, MessageBoxButton button, MessageBoxImage image, int fontSize, string boldText1, string boldText2)
        {
            return MessageBox.Show(owner, message, title, button, image);
        }

        public static MessageBoxResult ShowOKMsg(Window owner, string message, string title, MessageBoxButton button, MessageBoxImage image, int fontSize, string boldText1, string boldText2)
        {
            return MessageBox.Show(owner, message, title, button, image);
        }

        public static MessageBoxResult ShowOKMsg(Window owner, string message, string title, MessageBoxImage image)
        {
            return MessageBox.Show(owner, message, title, MessageBoxButton.OK, image);
        }
    }

    // Shows or hides a window's icon and its system menu (the close button).
    public static class IconHelper
    {
        private const int GWL_STYLE = -16, WS_SYSMENU = 0x80000;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public static void RemoveIcon(Window window)
        {
            window.Icon = null;
        }

        public static void AddIcon(Window window)
        {
            SetSystemMenu(window, true);
        }

        public static void RemoveCloseIcon(Window window)
        {
            SetSystemMenu(window, false);
        }

        private static void SetSystemMenu(Window window, bool show)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            int style = GetWindowLong(hwnd, GWL_STYLE);
            SetWindowLong(hwnd, GWL_STYLE, show ? style | WS_SYSMENU : style & ~WS_SYSMENU);
        }
    }
}
