// Stand-in for Intuit's ManagedConfigEngine: the DCE values QuickBooks downloads, read from the
// host file (QBHOST_FILE): [DCE] key, [DCE:Group] key, [DCE:Group/SubGroup] key. A missing value is null.
using QBHostStandIn;

namespace ManagedConfigEngine
{
    public class ConfigEngine
    {
        private static readonly ConfigEngine instance = new ConfigEngine();

        public static ConfigEngine Instance
        {
            get { return instance; }
        }

        public string GetValue(string key)
        {
            return HostFile.Get("DCE", key);
        }

        public string GetValue(string group, string key)
        {
            return HostFile.Get("DCE:" + group, key);
        }

        public string GetValue(string group, string subGroup, string key)
        {
            return HostFile.Get("DCE:" + group + "/" + subGroup, key);
        }
    }

    public static class Helper
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
