/*
 * Holds the client's binary-update settings in public fields with defaults, and stores them
 * through a ConfigPersistance object tied to "BinaryConfig.sav". Save copies the fields into a
 * private serializable snapshot, passes it to that object, then makes sure the binary directory
 * exists. Load restores the fields from the snapshot only when a saved configuration is reported;
 * otherwise the defaults stay. A new instance shows saved values only after Load is called.
 */
using System;
using NORSAVAN.Lib;

namespace Alphard.Client
{
    public class BinaryConfig
    {
        private ConfigPersistance configPersistance;
        public string clientBinaryPath = @"C:\Marwell\Client";
        public string alphardServerAddr = string.Empty;
        public int alphardServerPort = 12000;
        public int webServerPort = 80;
        public BinaryUpdateEnum binaryUpdateType = BinaryUpdateEnum.EveryOpenAlphard;
        public int binaryUpdateInterval = -1;

        public BinaryConfig()
        {
            configPersistance = new ConfigPersistance("BinaryConfig.sav");
        }

        public void Save()
        {
            BinaryConfigData binaryConfigData = CopyConfigToData();
            configPersistance.SaveConfiguration(binaryConfigData);
            // The settings are saved before the directory is created, so the path is already
            // stored even if creating the directory throws.
            if (System.IO.Directory.Exists(clientBinaryPath) == false) 
                System.IO.Directory.CreateDirectory(clientBinaryPath);
        }

        /// <summary>
        /// Copies field by field, so a new setting must be added here, in CopyDataToConfig and in
        /// BinaryConfigData, or it will not be saved and restored.
        /// </summary>
        private BinaryConfigData CopyConfigToData()
        {
            BinaryConfigData binaryConfigDat = new BinaryConfigData();
            binaryConfigDat.clientBinaryPath = clientBinaryPath;
            binaryConfigDat.alphardServerAddr = alphardServerAddr;
            binaryConfigDat.alphardServerPort = alphardServerPort;
            binaryConfigDat.webServerPort = webServerPort;
            binaryConfigDat.binaryUpdateType = binaryUpdateType;
            binaryConfigDat.binaryUpdateInterval = binaryUpdateInterval;
            return binaryConfigDat;
        }

        public bool IsHasBeenConfigured()
        {
            return configPersistance.IsHasBeenConfigured();
        }

        public void Load()
        {
            if (IsHasBeenConfigured() == true)
            {
                // The cast throws InvalidCastException if the loaded object is not a
                // BinaryConfigData.
                BinaryConfigData binaryConfigDat = (BinaryConfigData)configPersistance.LoadConfiguration();
                CopyDataToConfig(binaryConfigDat);
            }
        }

        private void CopyDataToConfig(BinaryConfigData binaryConfigDat)
        {
            clientBinaryPath = binaryConfigDat.clientBinaryPath;
            alphardServerAddr = binaryConfigDat.alphardServerAddr;
            alphardServerPort = binaryConfigDat.alphardServerPort;
            webServerPort = binaryConfigDat.webServerPort;
            binaryUpdateType = binaryConfigDat.binaryUpdateType;
            binaryUpdateInterval = binaryConfigDat.binaryUpdateInterval;
        }

        [Serializable]
        private class BinaryConfigData
        {
            public string clientBinaryPath;
            public string alphardServerAddr;
            public int alphardServerPort;
            public int webServerPort;
            public BinaryUpdateEnum binaryUpdateType;
            public int binaryUpdateInterval;
        }
    }

    /// <summary>
    /// Explicit values keep each member's number fixed even if the members are reordered.
    /// </summary>
    public enum BinaryUpdateEnum
    {
        EveryVisit = 0,
        EveryOpenAlphard = 1,
        DayInterval = 2,
        Never = 3
    }
}
