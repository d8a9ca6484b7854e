/*
 * Decides whether a locally stored assembly must be refreshed, and tracks when each one was last
 * refreshed. Files live under clientBinaryPath and the server address, at lower-cased paths that
 * also serve as the keys of the status list. The status list is static, loaded once from the
 * config file by the first instance and shared by all later ones. Its per-session flags are reset
 * on load, so "up to date in this instance" means in this process run. Marking changes only memory
 * until PersistAsmStatusList saves the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Alphard.Lib;
using System.Windows.Forms;
using NORSAVAN.Lib;

namespace Alphard.Client
{
    class AsmUpdate
    {
        [Serializable]
        private class AsmStatus
        {
            public string asmPathName = "";
            public DateTime lastUpdatedDate = DateTime.MinValue;
            public bool isUptodateInThisInstance = false;
        }

        private const string ASM_STATUS_LIST_CONFIG_FILE_NAME = "AsmStatusList.sav";

        static List<AsmStatus> asmStatusList = null;
        static ConfigPersistance configPersistance = null;

        private BinaryConfig binConfig;
        private string alphardServerAddress;
        public AsmUpdate(BinaryConfig par_binConfig, string par_alphardServerAddress)
        {
            binConfig = par_binConfig;
            alphardServerAddress = par_alphardServerAddress;
            if (asmStatusList == null)
                LoadAsmStatusList();
        }

        public string GetBinaryFolderPath()
        {
            return Path.Combine(binConfig.clientBinaryPath, alphardServerAddress);
        }

        public string CreateFilePathName(string par_asmUrlName)
        {
            string assemblyLocalPath = GetBinaryFolderPath();
            string asmFileName = UrlFileNameConverter.ConvertUrlToFileName(par_asmUrlName);
            string filePathName = Path.Combine(assemblyLocalPath, asmFileName);
            // Lower-casing keeps lookups in the status list independent of the casing in the URL.
            return filePathName.ToLower();
        }

        public bool IsFileExist(string asmUrlName)
        {
            return File.Exists(CreateFilePathName(asmUrlName));
        }

        /// <summary>
        /// Checks run in order: EveryVisit always updates, and a missing file or status entry
        /// always updates. Never then keeps the file, and EveryOpenAlphard updates once per run.
        /// DayInterval checks the date, and any other value throws.
        /// </summary>
        public bool IsAsmNeedUpdate(string asmUrlName)
        {
            if (binConfig.binaryUpdateType == BinaryUpdateEnum.EveryVisit)
                return true;


            string asmPathName = CreateFilePathName(asmUrlName);
            if (!File.Exists(asmPathName))
                return true;

            AsmStatus asmStatus = GetAsmStatus(asmPathName);
            if (asmStatus == null)
                return true;

            if (binConfig.binaryUpdateType == BinaryUpdateEnum.Never)
                return false;

            if (binConfig.binaryUpdateType == BinaryUpdateEnum.EveryOpenAlphard)
            {
                if (asmStatus.isUptodateInThisInstance)
                    return false;
                else
                    return true;
            }

            if (binConfig.binaryUpdateType == BinaryUpdateEnum.DayInterval)
                return IsOutOfDate(asmStatus);

            throw new Exception("BUG : unknown binary update enumeration.");
        }

        /// <summary>
        /// Only calendar dates count: last updated on day D at 15:00 with an interval of 2 gives
        /// day D+2, so the result is true from day D+3 on.
        /// </summary>
        private bool IsOutOfDate(AsmStatus asmStatus)
        {
            DateTime outOfDateDate = asmStatus.lastUpdatedDate.Add(new TimeSpan(binConfig.binaryUpdateInterval, 0, 0, 0));
            DateTime outOfDateTime = outOfDateDate.Date;
            if (outOfDateTime.CompareTo(DateTime.Now.Date) < 0)
                return true;
            else
                return false;
        }

        private AsmStatus GetAsmStatus(string asmPathName)
        {
            return asmStatusList.Find(asmStatus => asmStatus.asmPathName == asmPathName);
        }

        /// <summary>
        /// Creates the entry if none exists; the new time and flag stay in memory until
        /// PersistAsmStatusList runs.
        /// </summary>
        public void MarkAsmUptodateInThisInstance(string asmUrlName)
        {
            string asmPathName = CreateFilePathName(asmUrlName);
            AsmStatus asmStatus = GetAsmStatus(asmPathName);
            if (asmStatus == null)
            {
                asmStatus = new AsmStatus();
                asmStatus.asmPathName = asmPathName;
                asmStatusList.Add(asmStatus);
            }
            asmStatus.lastUpdatedDate = DateTime.Now;
            asmStatus.isUptodateInThisInstance = true;
        }

        private void LoadAsmStatusList()
        {
            configPersistance = new ConfigPersistance(ASM_STATUS_LIST_CONFIG_FILE_NAME);

            if (!configPersistance.IsHasBeenConfigured())
            {
                asmStatusList = new List<AsmStatus>();
                return;
            }

            asmStatusList = (List<AsmStatus>)configPersistance.LoadConfiguration();
            foreach (AsmStatus asmStatus in asmStatusList)
            {
                // Flags loaded from an earlier run are cleared, so every assembly counts as not
                // yet checked in this run.
                asmStatus.isUptodateInThisInstance = false;
            }
        }

        public void PersistAsmStatusList()
        {
            configPersistance.SaveConfiguration(asmStatusList);
        }
    }
}
