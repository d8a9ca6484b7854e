/*
 * Reads and writes a one-line home address file in the startup folder. The file holds the
 * listening IP, listening port, web server port, parent IP and parent port, separated by colons.
 * The constructor loads the file when it exists, so the public fields hold either the file's
 * values or their initial ones. CreateHomeAddressFile writes the current fields back, replacing
 * the file. IPv6 addresses are bracketed on write, and the split on read ignores colons inside
 * brackets, so writing and reading agree on the five fields.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Alphard.Lib
{
    /// <summary>
    /// Class ServerClientContract
    /// </summary>
    public class ServerClientContract
    {
        public const string DEFAULT_HOME_ADDRESS_FILE = "Home Address.txt";

        private readonly string homeAddressPathName;

        public string listeningIP = string.Empty;
        public int listeningPort = 12000;
        public string webServerPort = string.Empty;
        public string parentListeningIP = string.Empty;
        public int parentListeningPort = 12000;

        public ServerClientContract(string startupPath)
        {
            homeAddressPathName = Path.Combine(startupPath, DEFAULT_HOME_ADDRESS_FILE);
            loadInfo();
        }

        public void CreateHomeAddressFile() 
        {
			FileStream fileStream = null;
            try
            {
				// FileMode.Create truncates an existing file, so the new contents replace it
				// entirely.
				fileStream = new FileStream(homeAddressPathName, FileMode.Create, FileAccess.Write);
                byte[] byteInfo = createHomeAddressByteArray();
                fileStream.Write(byteInfo, 0, byteInfo.Length);
            }
            finally
            {
				if (fileStream != null) fileStream.Close();
            }
        }
        
        byte[] createHomeAddressByteArray()
        {
            // Written as ip:port:webport:parentIp:parentPort; an address holding ':' (IPv6) is
            // written in brackets, as in a URL, so that loadInfo keeps it in one field.
            string strHomeAddressInfo =
                bracketAddress(listeningIP) + ":" +
                listeningPort + ":" + 
                webServerPort + ":" + 
                bracketAddress(parentListeningIP) + ":" +
                parentListeningPort;
            
            char[] charInfo = strHomeAddressInfo.ToCharArray();
            byte[] byteInfo = new byte[charInfo.Length];
            // Each char is narrowed to its low byte, which for ASCII text matches the
            // Encoding.ASCII decoding done in loadInfo.
            for (int i = 0; i < charInfo.Length; i++) byteInfo[i] = (byte)charInfo[i];        
            
            return byteInfo;
        }

        static string bracketAddress(string address)
        {
            // An address that already starts with '[' is left as is, so brackets are never
            // doubled.
            return address.Contains(":") && !address.StartsWith("[") ? "[" + address + "]" : address;
        }

        void loadInfo()
        {
            if (File.Exists(homeAddressPathName))
            {
                byte[] byteInfo = readFromFile();
				
				string strInfo = Encoding.ASCII.GetString(byteInfo, 0, byteInfo.Length); 

                // A ':' inside [brackets] belongs to an IPv6 address and splits nothing.
                string[] homeAddressInfo = Regex.Split(strInfo, @":(?![^\[]*\])");

                fillHomeAddressInfo(homeAddressInfo);
            }
        }

        void fillHomeAddressInfo(string[] homeAddressInfo)
        {
            // Fields past the fifth are ignored, and missing ones keep their initial values;
            // int.Parse throws on empty or non-numeric port text.
            for (int i = 0; i < homeAddressInfo.Length; i++)
            {
                switch (i)
                {
                    case 0: //listening ip
                        listeningIP = homeAddressInfo[i];
                        break;
                    case 1: //listening port
                        listeningPort = int.Parse(homeAddressInfo[i]);
                        break;
                    case 2: //webServer
                        webServerPort = homeAddressInfo[i];
                        break;
                    case 3:
                        parentListeningIP = homeAddressInfo[i];
                        break;
                    case 4:
                        parentListeningPort = int.Parse(homeAddressInfo[i]);
                        break;
                }
            }
        }

        byte[] readFromFile()
        {
            byte[] byteInfo;
            using (FileStream fr = new FileStream(homeAddressPathName,
                FileMode.Open, FileAccess.Read))
            {
                // The buffer is sized to the whole file, so the file is read in one call.
                int homeSize = (int)fr.Length;
                byteInfo = new byte[homeSize];
                fr.Read(byteInfo, 0, homeSize);
            }
            return byteInfo;
        }
    }
}
