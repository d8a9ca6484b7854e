// Stand-in for the Alphard server, which is another program that can't be had here. It hosts the
// project's own IAlphardService over BasicHttpBinding at http://<address>:<port>/Privonor/AlphardService
// and serves the files of one folder: what AsmLoader asks of it, and nothing more.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.ServiceModel;
using System.Threading;
using Alphard.Lib;
using Alphard.Server;

namespace Stubs
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
    public class AlphardServer : IAlphardService
    {
        // Base64 in the SOAP message makes a chunk a third larger: this stays under the binding's
        // default 64 KB message.
        private const int CHUNK_SIZE = 32 * 1024;
        private static readonly string[] ASSEMBLY_EXTENSIONS = { ".dll", ".exe" };

        private readonly string folder;
        private readonly Dictionary<Guid, FileStream> downloads = new Dictionary<Guid, FileStream>();
        private ServiceHost host;

        public AlphardServer(string folder)
        {
            this.folder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
        }

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: AlphardServer.exe <folder> [port] [address]");
                return 1;
            }

            int port = args.Length > 1 ? int.Parse(args[1]) : 12000;
            string address = args.Length > 2 ? args[2] : "127.0.0.1";

            new AlphardServer(args[0]).Start(address, port);
            Console.WriteLine("Serving " + args[0] + " at http://" + address + ":" + port + "/Privonor/AlphardService (Ctrl+C stops it).");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        public void Start(string address, int port)
        {
            host = new ServiceHost(this);
            host.AddServiceEndpoint(typeof(IAlphardService), new BasicHttpBinding(), "http://" + address + ":" + port + "/Privonor/AlphardService");
            host.Open();
        }

        public void Stop()
        {
            host.Close();

            lock (downloads)
            {
                foreach (FileStream stream in downloads.Values)
                    stream.Close();
                downloads.Clear();
            }
        }

        /// <summary>
        /// The file itself first, then every assembly it references that the folder holds,
        /// transitively.
        /// </summary>
        public AssemblyInfo[] GetAsmReferencesInformation(string asmUrlName)
        {
            List<AssemblyInfo> assemblyInfoList = new List<AssemblyInfo>();
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            Queue<string> pending = new Queue<string>();
            pending.Enqueue(FindServedFile(asmUrlName));

            while (pending.Count > 0)
            {
                string path = pending.Dequeue();
                if (!seen.Add(path))
                    continue;

                long size;
                AssemblyInfo assemblyInfo = new AssemblyInfo();
                assemblyInfo.version = AlphardVersion.GetVersionDateString(path, out size);
                assemblyInfo.size = size;
                assemblyInfo.urlName = UrlFileNameConverter.ConvertFileNameToUrl(path.Substring(folder.Length + 1));
                assemblyInfoList.Add(assemblyInfo);

                foreach (string referenceName in GetReferenceNames(path))
                    foreach (string extension in ASSEMBLY_EXTENSIONS)
                    {
                        string referencePath = FindFile(referenceName + extension);
                        if (referencePath != null)
                            pending.Enqueue(referencePath);
                    }
            }

            return assemblyInfoList.ToArray();
        }

        public Guid GetAsmDownloadTicket(string asmUrlName)
        {
            FileStream stream = File.OpenRead(FindServedFile(asmUrlName));
            Guid ticket = Guid.NewGuid();

            lock (downloads)
                downloads.Add(ticket, stream);

            return ticket;
        }

        public byte[] GetAsmContent(out int readCount, out bool isDone, Guid ticket)
        {
            FileStream stream;

            lock (downloads)
                if (!downloads.TryGetValue(ticket, out stream))
                    throw new FaultException("Unknown download ticket " + ticket + ".");

            byte[] data = new byte[CHUNK_SIZE];
            readCount = stream.Read(data, 0, data.Length);
            Array.Resize(ref data, readCount);
            isDone = stream.Position >= stream.Length;

            if (isDone)
            {
                lock (downloads)
                    downloads.Remove(ticket);
                stream.Close();
            }

            return data;
        }

        public string GetServerVer()
        {
            throw new NotSupportedException();
        }

        public bool IsServerRootMode()
        {
            throw new NotSupportedException();
        }

        public bool IsAssemblyRequiredForUpdate(string assemblyUrl, DateTime assemblyLastUpdateInPeer)
        {
            throw new NotSupportedException();
        }

        private string FindServedFile(string asmUrlName)
        {
            string path = FindFile(asmUrlName);
            if (path == null)
                throw new FaultException(asmUrlName + " is not on this Alphard server.");
            return path;
        }

        /// <summary>
        /// The server ran on Windows, where names ignore case: the client asks for lower-cased
        /// names too.
        /// </summary>
        private string FindFile(string asmUrlName)
        {
            string wanted = UrlFileNameConverter.GetAsmFullFileName(folder, UrlFileNameConverter.ConvertUrlToFileName(asmUrlName))
                .Replace('\\', Path.DirectorySeparatorChar);

            foreach (string path in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                if (string.Equals(path, wanted, StringComparison.OrdinalIgnoreCase))
                    return path;

            return null;
        }

        private static List<string> GetReferenceNames(string path)
        {
            List<string> referenceNames = new List<string>();

            try
            {
                using (PEReader peReader = new PEReader(File.OpenRead(path)))
                {
                    if (!peReader.HasMetadata)
                        return referenceNames;

                    MetadataReader metadataReader = peReader.GetMetadataReader();
                    foreach (AssemblyReferenceHandle handle in metadataReader.AssemblyReferences)
                        referenceNames.Add(metadataReader.GetString(metadataReader.GetAssemblyReference(handle).Name));
                }
            }
            catch (BadImageFormatException)
            {
                // A file that is no assembly references nothing.
            }

            return referenceNames;
        }
    }
}
