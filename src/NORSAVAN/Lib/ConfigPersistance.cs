using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using ZalreTra;

namespace NORSAVAN.Lib
{
    /// <summary>
    /// Aims; Simplify the saving of a certain configuration to disk & Provides a confgiuration owner
    /// 
    /// The class will provide a standard place to save and provide the configuration of a 
    /// user. Saving this and this only to disk. It will also provide the owner of the 
    /// config. data, which is the log-in name of the current user of the applicationa
    /// 
    /// One of the casual efficiency of this class is that the client doesn't have to check
    /// if the configuration has to be saved or not.
    /// 
    /// Usage scenario;
    /// On the start of a dialog do;
    /// 
    /// -check the owner if equal to the logged-in client
    /// -if same load settings
    /// -if different user ask whether to load and take over the settings, or just use
    /// default settings
    /// 
    /// On Close of dialog;
    /// 
    /// -squirt the config data in memory stream
    /// -save the stream
    /// 
    /// One object of this class acts as a manager for one particular config. stream ir. It
    /// can work from several anonymous accounts, but each calling thread requires its own config manager
    /// </summary>
    public class ConfigPersistance
    {
        /// <summary>
        /// Construct a configuratiopMangager
        /// </summary>
        /// <param name="par_persistanceName">The name of the persistance, this will in fact be the filename of the persisance file</param>
        public ConfigPersistance(string par_persistanceName) : this(ZalreTra.ZalreTra.GetUserFolderPath("privonor.com"), par_persistanceName)
        {
        }

        public ConfigPersistance(string path, string par_persistanceName)
        {
            CreateFolderIfNotExist(path);

            persistanceName = path + "\\" + par_persistanceName;
        }

        /// <summary>
        /// Will create a folder on disk if it does not exist
        /// </summary>
        private void CreateFolderIfNotExist(string userFolder)
        {
            if (!Directory.Exists(userFolder))
                Directory.CreateDirectory(userFolder);
        }




        /// <summary>
        /// Returns the login name of the logged-in user for which he/she requests configuration settings
        /// 
        /// use; check whether the current user have configured this peristance
        /// </summary>
        public string GetConfigOwner()
        {
            return Environment.UserName;
        }


        /// <summary>
        /// Checks if the particular persistance has save dconfig in it for the current 
        /// user 9persistance owner).
        /// 
        /// 
        /// Use scenario; A dialog will ask for the settings, but only load the settings (into the dialogs model
        /// if they are available. after which it will override with new settings
        /// 
        /// </summary>
        public bool IsHasBeenConfigured()
        {
            if (File.Exists(persistanceName))
                return true;
            else
                return false;
        }




        #region Save and load using a memory stream as a buffer

        /// <summary>
        /// Save configuration
        /// </summary>
        /// <param name="persistanceDat">The configuration object to persist
        /// </param>
        public void SaveConfiguration(Object persistanceDat)
        {
            MemoryStream memoryStream = CreateMemoryStream(persistanceDat);
            WriteStream(memoryStream);
        }

        public Object LoadConfiguration()
        {
            Stream stream = null;
            try
            {
                stream = File.Open(persistanceName, FileMode.Open);

                IFormatter formatter = GetFormatter();
                Object retObject = formatter.Deserialize(stream);
                stream.Close();
                stream = null;

                return retObject;

            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Creates a binary formatter
        /// </summary>
        private IFormatter GetFormatter()
        {
            StreamingContext sc = new StreamingContext(StreamingContextStates.Persistence);
            return new BinaryFormatter(null, sc);
        }

        /// <summary>
        /// Creates a memory stream wich can be used for buffering before the real 
        /// file saving takes place.
        /// </summary>
        private MemoryStream CreateMemoryStream(Object persistanceDat)
        {
            MemoryStream memoryStream = new MemoryStream();
            IFormatter formatter = GetFormatter();
            formatter.Serialize(memoryStream, persistanceDat);

            return memoryStream;
        }

        /// <summary>
        /// Writes the stream to disk
        /// </summary>
        private void WriteStream(MemoryStream memoryStream)
        {
            Stream stream = null;
            try
            {
                stream = File.Open(persistanceName, FileMode.Create);
                memoryStream.WriteTo(stream);
                stream.Close();
                stream = null;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
        }
        #endregion
        private string persistanceName;
    }
}
