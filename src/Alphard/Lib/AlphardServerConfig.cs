/*
 * Keeps the server's settings in public fields and stores them as named entries in one dictionary
 * that ConfigPersistance saves and loads as a whole. Save reads the stored dictionary, replaces or
 * adds the entry under the lowercased name, and writes the whole dictionary back. Load reads the
 * same dictionary and copies the matching entry into the fields, or resets them to defaults when
 * the name is absent. The nested serializable class mirrors the fields one for one, so adding a
 * setting means changing the class and both copy methods together.
 */
using System;
using System.Collections.Generic;
using NORSAVAN.Lib;

namespace Alphard.Lib
{
    /// <summary>
    /// Class AlphardServerConfig
    /// </summary>
    public class AlphardServerConfig
    {
        #region members
        public string listeningIP;
        public int listeningPort;
        public int webServerPort;
        public string binaryFolder;
        public string parentListeningIP;
        public int parentListeningPort;
        public int schedulerUpdateInterval;
        /// <summary>
        /// This mirror is what gets persisted; each field must match a public field above, because
        /// copyConfigToData and copyDataToConfig copy them one by one.
        /// </summary>
        [Serializable]
        class AlphardServerConfigData
        {
            public string listeningIP;
            public int listeningPort;
            public int webServerPort;
            public string binaryFolder;
            public string parentListeningIP;
            public int parentListeningPort;
            public int schedulerUpdateInterval;
        }
        ConfigPersistance configPersistance;
        #endregion

        public AlphardServerConfig()
        {
            // The store is built around a fixed name, so every instance reads and writes the same
            // set of named configurations.
            configPersistance = new ConfigPersistance("AlphardServerConfig2.sav");
            // Fields start at defaults; nothing is read from the store until Load is called.
            setDefaultInformation();
        }
        public string GetConfigOwner() { return configPersistance.GetConfigOwner(); }

        #region save
        public void Save()
        {
            Save(string.Empty);
        }

        public void Save(string configurationName)
        {
            // The whole dictionary is rewritten on each save, so other named configurations
            // survive only because they are read first and merged here.
            Dictionary<string, AlphardServerConfigData> configs = copyConfigToDataList(configurationName);
            configPersistance.SaveConfiguration(configs);
        }
        AlphardServerConfigData copyConfigToData()
        {
            AlphardServerConfigData data = new AlphardServerConfigData();
            data.listeningIP = listeningIP;
            data.listeningPort = listeningPort;
            data.webServerPort = webServerPort;
            data.binaryFolder = binaryFolder;
            data.parentListeningIP = parentListeningIP;
            data.parentListeningPort = parentListeningPort;
            data.schedulerUpdateInterval = schedulerUpdateInterval;

            return data;
        }

        private Dictionary<string, AlphardServerConfigData> copyConfigToDataList(string configurationName)
        {
            Dictionary<string, AlphardServerConfigData> dataList = getExistingConfigList();

            // Lowercasing here and in Load makes "Main" and "main" the same entry.
            string dataKey = configurationName.ToLower();
            if (dataList.ContainsKey(dataKey)) dataList[dataKey] = copyConfigToData();
            else dataList.Add(dataKey, copyConfigToData());
            return dataList;
        }

        Dictionary<string, AlphardServerConfigData> getExistingConfigList()
        {
            // Before anything has been configured there is nothing to read, so an empty dictionary
            // is returned; the cast expects LoadConfiguration to hand back exactly this dictionary
            // type.
            if (configPersistance.IsHasBeenConfigured())
                return (Dictionary<string, AlphardServerConfigData>)configPersistance.LoadConfiguration();
            else
                return new Dictionary<string, AlphardServerConfigData>();
        }

        public List<string> GetConfigurationNameList()
        {
            Dictionary<string, AlphardServerConfigData> dataList = getExistingConfigList();
            // Names come back lowercased, as they were stored.
            return new List<string>(dataList.Keys);
        }

        #endregion

        #region load

        public void Load() 
        {
            Load(string.Empty);
        }

        public void Load(string configurationName) 
        {
            Dictionary <string, AlphardServerConfigData> dataList = getExistingConfigList();
            string dataKey = configurationName.ToLower();
            if (dataList.ContainsKey(dataKey))
            {
                AlphardServerConfigData dat = dataList[dataKey];
                copyDataToConfig(dat);
            }
            else
            {
                // An unknown name resets every field to defaults instead of keeping the current
                // values.
                setDefaultInformation();
            }
        }

        #endregion
        /// <summary>
        /// Used by the constructor and by Load for unknown names; both the listening port and the
        /// parent port default to 12000.
        /// </summary>
        void setDefaultInformation()
        {
            listeningIP = string.Empty;
            listeningPort = 12000; 
            webServerPort = 80;
            binaryFolder = "C:\\BOSNET\\Bin";
            parentListeningIP = string.Empty;
            parentListeningPort = 12000;
            schedulerUpdateInterval = 4;
        }
        void copyDataToConfig(AlphardServerConfigData dat)
        {
            listeningIP = dat.listeningIP;
            listeningPort = dat.listeningPort;
            webServerPort = dat.webServerPort;
            binaryFolder = dat.binaryFolder;
            parentListeningIP = dat.parentListeningIP;
            parentListeningPort = dat.parentListeningPort; 
            schedulerUpdateInterval = dat.schedulerUpdateInterval;
        }
    }
}
