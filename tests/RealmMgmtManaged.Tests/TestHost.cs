/*
 * Gives each test its own host file in a fresh temporary folder and points QBHOST_FILE at it, so
 * the helpers read that file. Construction also clears the cached RFA config groups so settings
 * from an earlier test cannot carry over. Dispose unsets the variable and deletes the folder
 * together with any log or ini files written into it.
 */
using System;
using System.IO;
using QBHostStandIn;
using RealmMgmtManaged.UserManagement;

namespace RealmMgmtManaged.Tests
{
    // A company file opened in the QuickBooks host stand-in: a host file in a fresh folder, named by QBHOST_FILE.
    internal sealed class TestHost : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "qbhost-" + Guid.NewGuid().ToString("N"));

        public TestHost(string hostFile)
        {
            Directory.CreateDirectory(Folder);
            // Carriage returns are removed so every line ends with a bare newline.
            File.WriteAllText(HostPath, hostFile.Replace("\r", ""));
            Environment.SetEnvironmentVariable("QBHOST_FILE", HostPath);
            // These config groups are static caches; clearing them makes the next read use the new
            // file.
            RFADCEConfig.RFADCEGlobalValues = null;
            RFADCEConfig.RFADCEFileOpenMyCompanyValues = null;
            RFADCEConfig.RFADCEOtherPONValues = null;
        }

        public string HostPath
        {
            get { return Path.Combine(Folder, "qbhost.ini"); }
        }

        public string Get(string section, string key)
        {
            return HostFile.Get(section, key);
        }

        public string Log
        {
            // Empty when nothing has been logged yet.
            get { return File.Exists(Path.Combine(Folder, "qbhost.log")) ? File.ReadAllText(Path.Combine(Folder, "qbhost.log")) : ""; }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("QBHOST_FILE", null);
            Directory.Delete(Folder, true);
        }
    }
}
