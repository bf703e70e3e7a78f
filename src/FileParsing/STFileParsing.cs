/*
 * Stores and looks up one record per company GUID in a pipe-separated text file kept in the data
 * folder. GetEntry is the single reader: the existence check, the ref-based reader and the task
 * that asks whether a call is needed all go through it, so each rereads the whole file. The update
 * method rewrites the whole file, dropping the GUID's old lines and appending a fresh nine-field
 * line. Nothing is cached between calls, so the file on disk is the only shared state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ManagedCommon.Utils.Tracing;

namespace RealmMgmtManaged.FileParsing
{
    /// <summary>
    /// Keeps the selective targeting answer of each company file in the QuickBooks data folder,
    /// one line per company GUID: GUID|so|msd|cv|bk|cff|usc|iscff|isusc
    /// </summary>
    public class STFileParsing
    {
        private const string ST_FILE_NAME = "SelectiveTargeting.txt";

        /// <summary>
        /// The file name is appended directly with no separator added, so the result lies inside
        /// the folder only when the folder string already ends with one.
        /// </summary>
        private string GetFilePath()
        {
            return RealmMgmtManaged.UserManagement.FEATURESBRIDGE.GetQBDataFolder() + ST_FILE_NAME;
        }

        /// <summary>
        /// Returns the first line whose first field equals the GUID (ordinal, case-sensitive) and
        /// that has exactly nine fields. A line such as "G|a|b" splits into three fields and is
        /// skipped. Gives null when the file is absent or nothing matches.
        /// </summary>
        private string[] GetEntry(string companyGuid)
        {
            string path = GetFilePath();
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    string[] fields = line.Split('|');
                    if (fields.Length == 9 && fields[0] == companyGuid)
                    {
                        return fields;
                    }
                }
            }
            return null;
        }

        public bool checkifGUIDExists(string companyGuid)
        {
            // A null or empty GUID returns false before any file is read.
            return !string.IsNullOrEmpty(companyGuid) && GetEntry(companyGuid) != null;
        }

        public void readIXResponseFromFile(string companyGuid, ref string showOII, ref string maxSkipCnt, ref string backBtnStatus, ref string cfOpenFreq,
            ref string userSkipCnt, ref string isCFUsage, ref string isUserSkipCnt)
        {
            // With no entry the ref arguments keep the values the caller passed in. Fields map by
            // index 1, 2, 4, 5, 6, 7 and 8; index 3 is not copied out.
            string[] fields = GetEntry(companyGuid);
            if (fields != null)
            {
                showOII = fields[1];
                maxSkipCnt = fields[2];
                backBtnStatus = fields[4];
                cfOpenFreq = fields[5];
                userSkipCnt = fields[6];
                isCFUsage = fields[7];
                isUserSkipCnt = fields[8];
            }
        }

        //An answer is needed when none is kept for the company file
        public Task<bool> isIXPCallRequired(string companyGuid)
        {
            // Runs the file lookup on the thread pool and is true when no entry exists.
            return Task.Run(() => !checkifGUIDExists(companyGuid));
        }

        public void updateIXResponseToFile(string companyGUID, string showOIIStatus, string maxSkipDays, string configVersion, string backButtonStatus,
            string cfOpenFreq, string userSkipCnt, string isCFUsage, string isUserSkipCnt)
        {
            try
            {
                string path = GetFilePath();
                List<string> lines = new List<string>();
                if (File.Exists(path))
                {
                    lines.AddRange(File.ReadAllLines(path));
                }
                // Removes every line starting with the GUID and a pipe, so duplicates collapse
                // into the one new line, which goes at the end.
                lines.RemoveAll(line => line.StartsWith(companyGUID + "|"));
                // A value containing '|' makes the line split into more than nine fields, so
                // GetEntry would then skip it.
                lines.Add(string.Join("|", companyGUID, showOIIStatus, maxSkipDays, configVersion, backButtonStatus, cfOpenFreq, userSkipCnt, isCFUsage, isUserSkipCnt));
                File.WriteAllLines(path, lines);
            }
            catch (Exception ex)
            {
                // Read or write failures are only traced; the caller gets no signal that nothing
                // was stored.
                TraceMessage.Error("STFileParsing.updateIXResponseToFile - Error occured while keeping the selective targeting answer: " + ex.Message);
            }
        }
    }
}
