// Stand-in for the CefSharp Chromium browser control: it keeps the address it is given and the
// objects bound for the page's script, and renders nothing.
using System.Collections.Generic;
using System.Windows.Controls;

namespace CefSharp
{
    public class BindingOptions
    {
        public static BindingOptions DefaultBinder
        {
            get { return new BindingOptions(); }
        }

        public bool CamelCaseJavascriptNames { get; set; }
    }

    public interface IJavascriptObjectRepository
    {
        bool HasBoundObjects { get; }
        void Register(string name, object objectToBind, bool isAsync, BindingOptions options = null);
    }
}

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : Control
    {
        private readonly ObjectRepository repository = new ObjectRepository();

        /// <summary>
        /// Setting the address only stores it here; CefSharp's real browser loads the page at that
        /// address.
        /// </summary>
        public string Address { get; set; }

        public IJavascriptObjectRepository JavascriptObjectRepository
        {
            get { return repository; }
        }

        private class ObjectRepository : IJavascriptObjectRepository
        {
            private readonly Dictionary<string, object> bound = new Dictionary<string, object>();

            public bool HasBoundObjects
            {
                get { return bound.Count > 0; }
            }

            public void Register(string name, object objectToBind, bool isAsync, BindingOptions options = null)
            {
                // A repeated name replaces the earlier object, and isAsync and options are
                // ignored. CefSharp's own repository throws when a name is already bound.
                bound[name] = objectToBind;
            }
        }
    }
}
