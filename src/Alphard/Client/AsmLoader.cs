/*
 * Keeps local copies of assemblies served by a remote service in sync and loads them. Connect
 * builds the service proxy and an AsmUpdate bound to the server address, and it must precede any
 * load, update or download, since those read assemblyUpdate. LoadAssembly runs UpdateApplication,
 * which asks the update policy, fetches the assembly's reference list, downloads out-of-date files
 * in chunks and records their status. It then loads the local file and raises OnAsmLoaded. When a
 * server call fails but a local copy exists, the error is pooled and the local copy is used; when
 * no copy exists, all pooled errors are thrown as one chain.
 */
using System.Collections;
using System.ServiceModel;
using Alphard.Server;
using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using Alphard.Lib;
using NORSAVAN.Lib;
using System.Threading;
using System.Collections.Generic;


namespace Alphard.Client
{
    public delegate void DownloadInProgressEventHandler(object sender, DownloadInProgressEventArgs e);
    public delegate void DownloadCompletedEventHandler(object sender, DownloadCompletedEventArgs e);
    public delegate void AsmLoadedEventHandler(object sender, AsmLoadedEventArgs e);
    
    public class AsmLoader
    {
        /// <summary>
        /// Null while disconnected; Reconnect replaces it after a failed call or a faulted or
        /// closed channel.
        /// </summary>
        private AlphardServiceClient alphardProxy = null;
        private string alphardServerAddress = string.Empty;
        private int alphardServerPort = -1;
        /// <summary>
        /// Created in Connect and nulled by Disconnect; path building, update checks and status
        /// marking all go through it.
        /// </summary>
        private AsmUpdate assemblyUpdate = null;
        /// <summary>
        /// Holds failures tolerated because a local copy existed; each successful server call
        /// clears it, so a later fatal error reports only failures since then.
        /// </summary>
        private ExceptionPooler exceptionPool = new ExceptionPooler();
        /// <summary>
        /// At most one background load is tracked; starting another aborts this one first.
        /// </summary>
        private Thread downloadThread = null;
        /// <summary>
        /// Set when a server call throws, so the next Reconnect rebuilds the proxy and the next
        /// Connect reconnects even to the same address.
        /// </summary>
        private bool proxyError = false;
        /// <summary>
        /// True only while AbortDownloadThread waits on the thread, so the thread's catch block
        /// stays silent about the abort.
        /// </summary>
        private bool downloadThreadAbortion = false;

        public AsmLoader(BinaryConfig par_binConfig)
        {
            binConfig = par_binConfig;
        }

        /// <summary>
        /// Returns early only when the proxy is Opened, no error is flagged, and the address and
        /// port match. A freshly built proxy stays in the Created state until its first call, so
        /// calling Connect again before any call rebuilds it.
        /// </summary>
        public void Connect(string par_alphardServerAddress, int par_alphardServerPort)
        {
            if (!IsReconnectNeeded(par_alphardServerAddress, par_alphardServerPort))
                return;

            PrepareConnection(par_alphardServerAddress, par_alphardServerPort);
            OpenProxy();
            assemblyUpdate = new AsmUpdate(binConfig, alphardServerAddress);
        }

        /// <summary>
        /// Stops the background thread before dropping assemblyUpdate and the proxy, since that
        /// thread reads both.
        /// </summary>
        public void Disconnect()
        {
            BreakBackgroundOperation();
            assemblyUpdate = null;
            CloseProxy();
        }

        /// <summary>
        /// Disconnect here also aborts any running background load and clears the pooled errors
        /// before the new address is stored.
        /// </summary>
        private void PrepareConnection(string par_alphardServerAddress, int par_alphardServerPort)
        {
            Disconnect();
            alphardServerAddress = par_alphardServerAddress;
            alphardServerPort = par_alphardServerPort;
        }

        /// <summary>
        /// A proxy in the Created or Opened state is kept unless the last call failed; any other
        /// case gets a new proxy.
        /// </summary>
        private void Reconnect()
        {
            if (!proxyError)
                if ((alphardProxy.State != System.ServiceModel.CommunicationState.Faulted) && (alphardProxy.State != System.ServiceModel.CommunicationState.Closed)
                        && (alphardProxy.State != System.ServiceModel.CommunicationState.Closing))
                    return;
            CloseProxy();
            OpenProxy();
        }

        private void BreakBackgroundOperation()
        {
            AbortDownloadThread();
            exceptionPool.Clear();
        }

        private void OpenProxy()
        {
            alphardProxy = new AlphardServiceClient("BasicHttpBinding_IAlphardService", new System.ServiceModel.EndpointAddress("http://" + alphardServerAddress + ":" + alphardServerPort.ToString() + "/Privonor/AlphardService"));
            proxyError = false;
        }

        private void CloseProxy()
        {
            if (alphardProxy == null)
                return;

            // Abort tears the channel down without waiting, and any exception it throws is
            // swallowed, so closing never fails.
            if (alphardProxy.State != System.ServiceModel.CommunicationState.Closed)
            {
                try
                {
                    alphardProxy.Abort();
                }
                catch
                {}
            }

            alphardProxy = null;
            proxyError = false;
        }

        /// <summary>
        /// The field is cleared first, so a new thread can be stored at once. The flag is raised
        /// around Abort and Join so the dying thread skips ShowError. Join makes the method return
        /// only after that thread has ended, and finally lowers the flag even if Join throws.
        /// </summary>
        private void AbortDownloadThread()
        {
            Thread downloadThread_TO_BREAK = downloadThread;
            downloadThread = null;

            if (downloadThread_TO_BREAK == null) 
            {
            }
            else
            {
                try
                {
                    downloadThreadAbortion = true;
                    downloadThread_TO_BREAK.Abort();
                    downloadThread_TO_BREAK.Join();
                }
                finally
                {
                    downloadThreadAbortion = false;
                }
            } 
        }

        /// <summary>
        /// The address is compared case-insensitively and the port exactly; a flagged error forces
        /// a reconnect regardless.
        /// </summary>
        private bool IsReconnectNeeded(string par_alphardServerAddress, int par_alphardServerPort)
        {
            if (proxyError)
                return true;
            
            if (IsConnected())
            {
                if (alphardServerAddress.ToLower() == par_alphardServerAddress.ToLower() && alphardServerPort == par_alphardServerPort)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        private bool IsConnected()
        {
            if (alphardProxy == null)
            {
                return false;
            }
            else
            {
                if (alphardProxy.State == System.ServiceModel.CommunicationState.Opened)
                    return true;
                else
                    return false;
            }
        }

        public string CreateFilePathName(string urlName)
        {
            if (assemblyUpdate == null)
                throw new Exception("BUG : to create file path name via this function, you must connect to WELTERO Alphard Server first.");
            return assemblyUpdate.CreateFilePathName(urlName);
        }

        /// <summary>
        /// Earlier background work is aborted and pooled errors are cleared first. Both arguments
        /// travel in one object array because the thread start takes a single object. All events
        /// from this load are raised on the new thread, not the caller's.
        /// </summary>
        public void LoadAssemblyAsynch(string assemblyUrlName, object parameter)
        {
            BreakBackgroundOperation();
            downloadThread = new Thread(LoadAssembly_fr_other_thread);
            object[] asmUrlNameAndParameter = CreateThreadParameter(assemblyUrlName, parameter);
            downloadThread.Start(asmUrlNameAndParameter);
        }

        private object[] CreateThreadParameter(string assemblyUrlName, object parameter)
        {
            return new object[] { assemblyUrlName, parameter};
        }

        /// <summary>
        /// The loaded assembly is discarded here, so the caller gets it only through OnAsmLoaded;
        /// any failure goes to ShowError unless it comes from an abort.
        /// </summary>
        private void LoadAssembly_fr_other_thread(object par_asmUrlNameAndParameter)
        {
            try
            {
                string assemblyUrlName;
                object parameter;
                Get_LoadAssembly_Parameter(par_asmUrlNameAndParameter, out assemblyUrlName, out parameter);
                LoadAssembly(assemblyUrlName, parameter);
            }
            catch (Exception ex)
            {
                if (!downloadThreadAbortion)
                    ShowError(ex);
            }
        }

        /// <summary>
        /// Falls back to a message box only when nobody subscribes to OnError.
        /// </summary>
        private void ShowError(Exception ex)
        {
            if (OnError != null)
                OnError(this, new ErrorEventArgs(ex));
            else
                MessageBox.Show(ex.ToString(), "AsmLoader", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void Get_LoadAssembly_Parameter(object par_asmUrlNameAndParameter, out string assemblyUrlName, out object parameter)
        {
            object[] asmUrlNameAndParameter = (object[])par_asmUrlNameAndParameter;
            assemblyUrlName = (string)asmUrlNameAndParameter[0];
            parameter = asmUrlNameAndParameter[1];            
        }

        /// <summary>
        /// The same lower-cased path that UpdateApplication checked is loaded, and parameter is
        /// passed unchanged to the event.
        /// </summary>
        public Assembly LoadAssembly(string assemblyUrlName, object parameter)
        {
            UpdateApplication(assemblyUrlName);

            string assemblyPathName = assemblyUpdate.CreateFilePathName(assemblyUrlName);

            Assembly assemblyLoaded = Assembly.LoadFrom(assemblyPathName);

            Call_OnAsmLoadedCompleted(assemblyLoaded, parameter);

            return assemblyLoaded;            
        }

        /// <summary>
        /// No server contact happens when the update policy reports the local copy as current.
        /// </summary>
        public void UpdateApplication(string assemblyUrlName)
        {
            if (!assemblyUpdate.IsAsmNeedUpdate(assemblyUrlName))
                return;
            DownloadApplication_with_suffix_name_added(assemblyUrlName, string.Empty);
        }

        /// <summary>
        /// The server returns the assembly's reference list, and each listed file is checked and
        /// downloaded as needed. If that request fails while a local copy exists, the assembly is
        /// marked current in memory only and is not persisted. A session policy then skips it, and
        /// its last-updated time becomes now. OnDownloadCompleted fires on both paths; a missing
        /// local copy makes the error throw instead.
        /// </summary>
        private void DownloadApplication_with_suffix_name_added(string assemblyUrlName, string suffixName)
        {
            AssemblyInfo[] assemblyList = null;
            bool successGetAsmInfo = true;

            try
            {
                Reconnect();
                assemblyList = alphardProxy.GetAsmReferencesInformation(assemblyUrlName);
                exceptionPool.Clear();
            }
            catch (Exception ex)
            {
                proxyError = true;
                ThrowErrorIfFileDoesntExist(assemblyUrlName, ex);
                successGetAsmInfo = false;
            }

            if (successGetAsmInfo)
            {
                // Every listed assembly is marked current, including those that were not
                // downloaded, and then the list is written out once.
                DownloadListOfFileToBeUpdated(assemblyList, suffixName);
                MarkAsmUptodateInThisInstance(assemblyList);
            }
            else
            {
                assemblyUpdate.MarkAsmUptodateInThisInstance(assemblyUrlName);
            }

            Call_OnDownloadCompleted(assemblyUrlName);
        }

        private void DownloadListOfFileToBeUpdated(AssemblyInfo[] assemblyInfoList, string suffixName)
        {
            List<AssemblyInfo> assemblyToBeUpdatedList = GetListOfAssemblyInfoToBeUpdated(assemblyInfoList);
            DownloadListOfFile(assemblyToBeUpdatedList, suffixName);
        }

        private void MarkAsmUptodateInThisInstance(AssemblyInfo[] assemblyInfoList)
        {
            foreach (AssemblyInfo assemblyInfo in assemblyInfoList)
                assemblyUpdate.MarkAsmUptodateInThisInstance(assemblyInfo.urlName);
            assemblyUpdate.PersistAsmStatusList();
        }

        private List<AssemblyInfo> GetListOfAssemblyInfoToBeUpdated(AssemblyInfo[] assemblyInfoList)
        {
            List<AssemblyInfo> assemblyToBeUpdatedList = new List<AssemblyInfo>();
            for (int assemblyInfoIndex = 0; assemblyInfoIndex < assemblyInfoList.Length; assemblyInfoIndex++)
            {
                AddAssemblyInfoWhenNeedUpdate(assemblyToBeUpdatedList, assemblyInfoList[assemblyInfoIndex]);
            }
            return assemblyToBeUpdatedList;
        }

        /// <summary>
        /// The policy is checked first, so an entry it calls current is skipped even if its version
        /// is older. A missing local file is added without comparing versions; otherwise the entry
        /// is added only when the server version is newer.
        /// </summary>
        private void AddAssemblyInfoWhenNeedUpdate(List<AssemblyInfo> assemblyToBeUpdatedList, AssemblyInfo assemblyInfo)
        {
            if (!assemblyUpdate.IsAsmNeedUpdate(assemblyInfo.urlName))
                return;

            if (!assemblyUpdate.IsFileExist(assemblyInfo.urlName))
            {
                assemblyToBeUpdatedList.Add(assemblyInfo);
                return;
            }
            
            if (IsVersionOutOfDate(assemblyInfo.urlName, assemblyInfo.version))
                assemblyToBeUpdatedList.Add(assemblyInfo);
        }

        /// <summary>
        /// Only a positive result when comparing the server version against the local one counts as
        /// out of date; an equal or lower result keeps the local file.
        /// </summary>
        private bool IsVersionOutOfDate(string assemblyUrlName, string asmServerVersion)
        {
            string orgAssemblyPath = assemblyUpdate.CreateFilePathName(assemblyUrlName);
            string orgAssemblyVer = AlphardVersion.GetVersionDateString(orgAssemblyPath);

            if (AlphardVersion.CompareVersionDateString(asmServerVersion, orgAssemblyVer) > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// An initial 0% event is raised before the totals are computed. Each file is saved under
        /// its URL name plus the suffix, which UpdateApplication passes as empty, so files replace
        /// their local copies in place.
        /// </summary>
        private void DownloadListOfFile(List<AssemblyInfo> assemblyToBeUpdatedList, string suffixUrlName)
        {
            Call_OnDownloadInProgress(0, 0, 0, TimeSpan.Zero);
            ResetDownloadProgress(assemblyToBeUpdatedList);

            foreach (AssemblyInfo assemblyToBeUpdated in assemblyToBeUpdatedList)
                DownloadFile(assemblyToBeUpdated.urlName, assemblyToBeUpdated.urlName + suffixUrlName, true);
        }

        /// <summary>
        /// The total comes from the sizes announced by the server, not from the bytes actually
        /// received.
        /// </summary>
        private void ResetDownloadProgress(List<AssemblyInfo> assemblyToBeUpdatedList)
        {
            startTime = System.DateTime.Now;
            sizeDownloaded = 0;
            totalSize = 0;
            foreach (AssemblyInfo assemblyToBeUpdated in assemblyToBeUpdatedList)
                totalSize += assemblyToBeUpdated.size;
        }

        private void ReportProgress(int latestDownloaded)
        {
            sizeDownloaded += latestDownloaded;
            int progressPercent = CalcProgressPercent();
            TimeSpan timeElapsed = System.DateTime.Now.Subtract(startTime);
            Call_OnDownloadInProgress(progressPercent, sizeDownloaded, totalSize, timeElapsed);
        }

        /// <summary>
        /// An empty list gives a total of zero and reports 100. Otherwise, 300 of 1200 bytes gives
        /// 300*100/1200 = 25. The result is capped at 100 when the chunks exceed the announced
        /// sizes.
        /// </summary>
        private int CalcProgressPercent()
        {
            if (totalSize == 0)
            {
                return 100;
            }
            else
            {
                int progressPercent = (int)((sizeDownloaded * 100) / totalSize);
                if (progressPercent > 100)
                    progressPercent = 100;
                return progressPercent;
            }
        }

        /// <summary>
        /// The public overloads ignore the update policy and always download, and they raise no
        /// progress events.
        /// </summary>
        public void DownloadFile(string assemblyUrlName)
        {
            DownloadFile(assemblyUrlName, assemblyUrlName);
        }

        public void DownloadFile(string assemblyUrlName, string targetAssemblyUrlName)
        {
            DownloadFile(assemblyUrlName, targetAssemblyUrlName, false);
        }

        /// <summary>
        /// A ticket from the server identifies the transfer, and chunks are requested until the
        /// server reports it is done. The list alternates each buffer with its valid byte count,
        /// since a buffer may be longer than its data. The file is written only after every chunk
        /// has arrived, so a failed transfer leaves the existing file untouched.
        /// </summary>
        private void DownloadFile(string assemblyUrlName, string targetAssemblyUrlName, bool reportProgress)
        {
            ArrayList chunkList = null;
            bool success = true;

            try
            {
                Reconnect();
                Guid ticket = alphardProxy.GetAsmDownloadTicket(assemblyUrlName);

                chunkList = new ArrayList();
                bool isDone;

                do
                {
                    int readCount;
                    byte[] data = alphardProxy.GetAsmContent(out readCount, out isDone, ticket);
                    chunkList.Add(data);
                    chunkList.Add(readCount);
                    if (reportProgress)
                        ReportProgress(readCount);
                } while (!isDone);
                exceptionPool.Clear();
            }
            catch (Exception ex)
            {
                proxyError = true;
                ThrowErrorIfFileDoesntExist(assemblyUrlName, ex);
                success = false;
            }

            if (success)
                CreateFileFromChunkList(chunkList, targetAssemblyUrlName);

        }

        /// <summary>
        /// The old file is renamed with a suffix and a timestamp to the second; if that name is
        /// taken, the loop retries until the clock reaches a new second.
        /// </summary>
        private void MoveExistingFile(string asmTargetFileName)
        {
            if (File.Exists(asmTargetFileName))
            {
                while (true)
                {
                    string movedFileName = asmTargetFileName + ".msgoblok_" + System.DateTime.Now.ToString("yyyy_MM_dd_hh_mm_ss");
                    if (!File.Exists(movedFileName))
                    {
                        File.Move(asmTargetFileName, movedFileName);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Errors while preparing the target go through the pool rule, but errors while writing
        /// propagate. The finally block closes the stream only when writing threw, because the
        /// success path nulls it after closing.
        /// </summary>
        private void CreateFileFromChunkList(ArrayList chunkList, string targetAssemblyUrlName)
        {
            FileStream outputFile = null;
            try
            {
                bool success = true;
                try
                {
                    string asmTargetFileName = UrlFileNameConverter.ConvertUrlToFileName(targetAssemblyUrlName);
                    CreateFolderIfNotExist(asmTargetFileName);
                    string asmTargetPathName = assemblyUpdate.CreateFilePathName(targetAssemblyUrlName);
                    MoveExistingFile(asmTargetPathName);
                    outputFile = new FileStream(asmTargetPathName, FileMode.Create, FileAccess.Write);
                }
                catch (Exception ex)
                {
                    ThrowErrorIfFileDoesntExist(targetAssemblyUrlName, ex);
                    success = false;
                }

                if (success)
                {
                    WriteChunkList(chunkList, outputFile);
                    outputFile.Close();
                    outputFile = null;
                }
            }
            finally
            {
                if (outputFile != null)
                    outputFile.Close();
            }
        }

        /// <summary>
        /// A local copy lets the failure be pooled and the work continue with that copy; without
        /// one, every pooled error is thrown as a single chain.
        /// </summary>
        private void ThrowErrorIfFileDoesntExist(string assemblyUrlName, Exception ex)
        {
            if (!assemblyUpdate.IsFileExist(assemblyUrlName))
            {
                exceptionPool.ThrowException(ex);
            }
            else
            {
                exceptionPool.Pool(ex);
            }
        }

        /// <summary>
        /// The folder is clientBinaryPath, then the server address, then the relative folder of the
        /// converted URL name; CreateDirectory also creates any missing parent folders.
        /// </summary>
        private void CreateFolderIfNotExist(string asmTargetFileName)
        {
            string asmRelativeFolder = Path.GetDirectoryName(asmTargetFileName);
            string asmTargetPath = Path.Combine(binConfig.clientBinaryPath, alphardServerAddress);
            asmTargetPath = Path.Combine(asmTargetPath, asmRelativeFolder);

            if (!Directory.Exists(asmTargetPath))
                Directory.CreateDirectory(asmTargetPath);
        }

        /// <summary>
        /// Steps by two because the entries alternate between a buffer and its count.
        /// </summary>
        private void WriteChunkList(ArrayList chunkList, FileStream outputFile)
        {
            for (int chunkIndex = 0; chunkIndex < chunkList.Count; chunkIndex += 2)
            {
                byte[] data = (byte[])chunkList[chunkIndex];
                int readCount = (int)chunkList[chunkIndex + 1];
                outputFile.Write(data, 0, readCount);
            }
        }

        public event DownloadInProgressEventHandler OnDownloadInProgress;
        public event DownloadCompletedEventHandler OnDownloadCompleted;
        public event AsmLoadedEventHandler OnAsmLoaded;
        public event System.IO.ErrorEventHandler OnError;

        /// <summary>
        /// The start time and both byte counters are reset for each list download and then updated
        /// chunk by chunk through ReportProgress.
        /// </summary>
        private BinaryConfig binConfig;
        private DateTime startTime;
        private long sizeDownloaded;
        private long totalSize;

        private void Call_OnDownloadInProgress(int progressPercent, long sizeDownloaded, long totalSize, TimeSpan timeElapsed)
        {
            if (OnDownloadInProgress != null)
                OnDownloadInProgress(this, new DownloadInProgressEventArgs(progressPercent, sizeDownloaded, totalSize, timeElapsed));
        }

        private void Call_OnDownloadCompleted(string urlName)
        {
            if (OnDownloadCompleted != null)
                OnDownloadCompleted(this, new DownloadCompletedEventArgs(urlName));
        }

        private void Call_OnAsmLoadedCompleted(Assembly asmLoaded, object parameter)
        {
            if (OnAsmLoaded != null)
                OnAsmLoaded(this, new AsmLoadedEventArgs(asmLoaded, parameter));
        }
    }

    /// <summary>
    /// parameter is the object given to LoadAssembly or LoadAssemblyAsynch, handed back untouched.
    /// </summary>
    public class AsmLoadedEventArgs : EventArgs
    {
        public Assembly asmLoaded {get; private set;}
        public Object parameter { get; private set; }
        public AsmLoadedEventArgs(Assembly par_asmLoaded, Object par_parameter)
        {
            asmLoaded = par_asmLoaded;
            parameter = par_parameter;
        }
    }

    public class DownloadCompletedEventArgs : EventArgs
    {
        public string downloadUrlName{ get; private set;}
        public DownloadCompletedEventArgs(string par_urlName)
        {
            downloadUrlName = par_urlName;
        }
    }

    public class DownloadInProgressEventArgs : EventArgs
    {
        public int progressPercent { get; private set; }
        public long sizeDownloaded { get; private set; }
        public long totalSize { get; private set; }
        public TimeSpan timeElapsed { get; private set; }

        public DownloadInProgressEventArgs(int par_progressPercent, long par_sizeDownloaded, long par_totalSize, TimeSpan par_timeElapsed)
        {
            progressPercent = par_progressPercent;
            sizeDownloaded = par_sizeDownloaded;
            totalSize = par_totalSize;
            timeElapsed = par_timeElapsed;
        }

        /// <summary>
        /// Elapsed time is truncated to whole seconds and the division is done in long, so 2500
        /// bytes over 2.9 s gives 2500/2 = 1250. Under one second the result is 0.
        /// </summary>
        public decimal CalcSpeed()
        {
            decimal bytePerSec;
            long secondsElapsed = (long)timeElapsed.TotalSeconds;
            if (secondsElapsed > 0)
                bytePerSec = (sizeDownloaded / secondsElapsed);
            else
                bytePerSec = 0;
            return bytePerSec;
        }

        /// <summary>
        /// Rates above 1 MiB/s are shown in MB with two decimals, so 1572864 B/s gives 1.50 MB/s;
        /// lower rates are shown as whole KB, so 512000 B/s gives 500 KB/s.
        /// </summary>
        public string CalcSpeedString()
        {
            decimal amountDownloadedPerSecond = CalcSpeed();
            string speedText;
            if (amountDownloadedPerSecond > (1024 * 1024))
                speedText = (amountDownloadedPerSecond / (1024 * 1024)).ToString("#,0.00") + " MB/s";
            else
                speedText = (amountDownloadedPerSecond / 1024).ToString("#,0") + " KB/s";
            return speedText;
        }
      }


}
