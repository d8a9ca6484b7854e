/*
 * Starts an AlphardServer on a free loopback port that serves copies of chosen built files, and
 * connects an AsmLoader to it. The constructor fills the public BinaryConfig with the server's
 * address and port, a new client folder and the update type; tests save it for the bootstrap to
 * read. Dispose disconnects the loader before stopping the server.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Alphard.Client;
using Stubs;

namespace AlphardClient.Tests
{
    /// <summary>
    /// The stand-in server on a loopback port, serving copies of built files, and an AsmLoader
    /// connected to it as BootstrapForm connects it.
    /// </summary>
    sealed class ServedLoader : IDisposable
    {
        public const string ADDRESS = "127.0.0.1";

        /// <summary>
        /// Field initializers run in declaration order before the constructor body, so the served
        /// folder and Port exist when the constructor uses them.
        /// </summary>
        public readonly string ServedFolder = TestFolders.Create();
        public readonly BinaryConfig BinConfig = new BinaryConfig();
        public readonly int Port = GetFreePort();
        public readonly AsmLoader Loader;
        private AlphardServer server;

        public ServedLoader(BinaryUpdateEnum binaryUpdateType, params string[] servedFiles)
        {
            foreach (string file in servedFiles)
                File.Copy(BuiltFile(file), Path.Combine(ServedFolder, file));

            // Each instance gets its own client folder, so files downloaded in one test are not
            // seen by another.
            BinConfig.clientBinaryPath = TestFolders.Create();
            BinConfig.alphardServerAddr = ADDRESS;
            BinConfig.alphardServerPort = Port;
            BinConfig.binaryUpdateType = binaryUpdateType;

            server = new AlphardServer(ServedFolder);
            server.Start(ADDRESS, Port);

            Loader = new AsmLoader(BinConfig);
            Loader.Connect(ADDRESS, Port);
        }

        public string ClientFolder
        {
            get { return Path.Combine(BinConfig.clientBinaryPath, ADDRESS); }
        }

        public static string BuiltFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }

        public void StopServer()
        {
            if (server != null)
                server.Stop();
            server = null;
        }

        public void Dispose()
        {
            Loader.Disconnect();
            StopServer();
        }

        private static int GetFreePort()
        {
            // Port 0 makes the system choose a free loopback port; the listener is stopped so that
            // the server can bind that same port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
