/*
 * Lets a user pick or type an application, makes sure a client configuration exists, downloads the
 * application through an AsmLoader and starts it as a separate process. A Launch click, or an
 * automatic launch when the constructor got a non-empty name, runs SetAppToLaunch to split the
 * combo text into executable and arguments, then InitBootstrap to configure and connect a fresh
 * loader and hook its progress events. A worker thread then downloads and runs the application.
 * The worker and the loader events reach the controls only through Dashboard and the
 * BeginInvoke-based helpers, and closing the form aborts any running worker before disconnecting
 * the loader.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using System.IO;

using Alphard.Forms;
using Alphard.Lib;

namespace Alphard.Client
{
    public partial class BootstrapForm : AlphardWindowsForm
    {
        private const string URL_FOLDER = "";
        private const string ALPHARD_APP = "AlphardBrowser";
        private const string EXECUTABLE = ".exe";
        private const string ALPHARD_SERVICE_HOST = "AlphardServiceHost";
        private const string ALPHARD_SERVICE_CONFIG = "AlphardServerConfig";

        /// <summary>
        /// Wraps a progress bar and a label so any thread can update them. Each public method
        /// writes directly when already on the control's thread and otherwise queues the write with
        /// BeginInvoke, which returns without waiting for it.
        /// </summary>
        private class Dashboard
        {
            private ProgressBar progressBar;
            private Label label;

            public Dashboard(ProgressBar par_progressBar, Label par_label)
            {
                progressBar = par_progressBar;
                label = par_label;
            }

            public void UpdateProgressBar(int progressPercent)
            {
                if (!progressBar.InvokeRequired)
                {
                    UpdateProgressBar_without_sync(progressPercent);
                }
                else
                {
                    // The int is boxed to object to fit the delegate built from
                    // UpdateProgressBar_without_sync, whose parameter is object.
                    progressBar.BeginInvoke(new OneParamMethodInvoker(UpdateProgressBar_without_sync), progressPercent);
                }
            }

            private void UpdateProgressBar_without_sync(object par_progressPercent)
            {
                int progressPercent = (int)par_progressPercent;
                // Scales a percent to the bar's Maximum, multiplying before dividing so integer
                // math keeps precision; e.g. 40 percent with Maximum 200 gives 40*200/100 = 80.
                // With the default Minimum of 0, a percent outside 0..100 makes the Value setter
                // throw.
                progressBar.Value = progressPercent * progressBar.Maximum / 100;
            }

            public void UpdateMessage(string message)
            {
                if (!label.InvokeRequired)
                {
                    UpdateMessage_without_thread_synch(message);
                }
                else
                {
                    label.BeginInvoke(new OneParamMethodInvoker(UpdateMessage_without_thread_synch), message);
                }
            }

            private void UpdateMessage_without_thread_synch(object message)
            {
                label.Text = (string)message;
            }
        }



        /// <summary>
        /// The worker thread that downloads and starts the application; it is null when no launch
        /// has run or after an abort.
        /// </summary>
        private Thread downloadThread = null;
        private Dashboard downloadDashboard;
        private BinaryConfig binConfig = new BinaryConfig();
        private AppParameter appToLaunch;
        private AsmLoader assemblyLoader = null;
        private string appInDownloading;
        /// <summary>
        /// Set only while AbortDownloadThread is aborting the worker, so the worker's catch block
        /// stays silent about the abort.
        /// </summary>
        private bool threadAbortion = false;
        /// <summary>
        /// True when the command line named an application. In that mode the combo stays disabled
        /// and the form closes after the launch, whether it succeeds or fails.
        /// </summary>
        private bool isAutoLaunchApp = false;

        public BootstrapForm(AppParameter par_appParameter)
        {
            InitializeComponent();            
            appToLaunch = par_appParameter;

            // A non-empty name from the command line switches the form into automatic launch.
            if (appToLaunch.appUrlToLaunch != string.Empty )
                isAutoLaunchApp = true;
        }

        private void BootstrapForm_Load(object sender, EventArgs e)
        {
            try
            {
                this.runtimeVersionLabel.Text = "Running on Microsoft.NET version : " + Environment.Version.ToString();

                this.welcomeLabel.Text =
                    "Welcome to Alphard Bootstrap... this is the only application you ever need to download manually to run WELTERO Alphard system. The rest would be done seamlessly just like web browser does. To start, please click Configure to setup client configuration once, then click Launch to start Alphard Browser or other applications.";

                // The dashboard is built before InitAppUrlTextbox because the automatic path
                // clicks Launch at once, and that path writes messages through it.
                downloadDashboard = new Dashboard(downloadProgressBar, this.dashboardLabel);
                downloadDashboard.UpdateMessage("Bootstrap is ready!");

                InitAppUrlTextbox();
            }
            catch (Exception ex)
            {
                Program.ShowError(ex);
            }
        }

        private void BootstrapForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // The worker is stopped before the loader is disconnected and set to null, because
                // the worker still calls methods on that loader.
                AbortDownloadThread();
                DeinitBootstrap();
            }
            catch (Exception ex)
            {
                Program.ShowError(ex);
            }
        }

        /// <summary>
        /// Returns early when no worker exists or it has already finished. Otherwise threadAbortion
        /// is raised before Abort so the abort exception the worker catches is not reported. Join
        /// waits for the worker to finish unwinding, and the finally block clears the flag even if
        /// Join throws.
        /// </summary>
        private void AbortDownloadThread()
        {
            if (downloadThread == null)
                return;

            if (!downloadThread.IsAlive)
            {
                downloadThread = null;
                return;
            }

            downloadDashboard.UpdateMessage("Download thread is aborted... application would exit immediately.");

            try
            {
                threadAbortion = true;
                downloadThread.Abort();
                downloadThread.Join();
                downloadThread = null;
            }
            finally
            {
                threadAbortion = false;
            }
        }

        /// <summary>
        /// Automatic mode joins name and arguments with a space so SetAppToLaunch can split them
        /// again. For "DOM" with no arguments the text is "DOM ", which splits back to "DOM" and an
        /// empty argument string. btnLaunch_Click is called directly with a null EventArgs, which
        /// it never reads.
        /// </summary>
        private void InitAppUrlTextbox()
        {
            if (isAutoLaunchApp)
            {
                this.appUrlComboBox.Enabled = false;
                this.appUrlComboBox.Text = appToLaunch.appUrlToLaunch + " " + appToLaunch.appParameter;

                btnLaunch_Click(this, null);
            }
            else
            {
                FillWithAppList();
                this.appUrlComboBox.Enabled = true;
                this.appUrlComboBox.Text = ALPHARD_APP;
            }
        }

        /// <summary>
        /// A fixed list of suggestions; the user can still type any other name.
        /// </summary>
        private void FillWithAppList()
        {
            this.appUrlComboBox.Items.Add(ALPHARD_APP);
            this.appUrlComboBox.Items.Add("BnAppServer");
            this.appUrlComboBox.Items.Add("BnClientConfig");
            this.appUrlComboBox.Items.Add("BnServerConfig");
            this.appUrlComboBox.Items.Add("DOM");
            this.appUrlComboBox.Items.Add("moDisConnector");
            this.appUrlComboBox.Items.Add("ObjectSetup");
            this.appUrlComboBox.Items.Add("SMSetup");
            this.appUrlComboBox.Items.Add("SyncAgent");
            this.appUrlComboBox.Items.Add(ALPHARD_SERVICE_HOST);
            this.appUrlComboBox.Items.Add(ALPHARD_SERVICE_CONFIG);
        }

        /// <summary>
        /// Leaving the combo empty puts back the default application name.
        /// </summary>
        private void appUrlText_Leave(object sender, EventArgs e)
        {
            try
            {
                if (this.appUrlComboBox.Text == string.Empty)
                    this.appUrlComboBox.Text = ALPHARD_APP;
            }
            catch (Exception ex)
            {
                Program.ShowError(ex);
            }
        }

        /// <summary>
        /// Called from both the UI thread and the worker, so it marshals the same way Dashboard
        /// does.
        /// </summary>
        private void EnableControlButtons(bool enabled)
        {
            if (!InvokeRequired)
            {
                EnableControlButtons_without_sync(enabled);
            }
            else
            {
                this.BeginInvoke( new OneParamMethodInvoker(EnableControlButtons_without_sync) , enabled );
            }
        }

        private void EnableControlButtons_without_sync(object par_enabled)
        {
            bool enabled = (bool)par_enabled;

            // In automatic mode the combo is never re-enabled.
            if (!isAutoLaunchApp)
                this.appUrlComboBox.Enabled = enabled;

            this.configureButton.Enabled = enabled;
            this.launchButton.Enabled = enabled;
        }

        /// <summary>
        /// Fills appToLaunch from the combo text. For "AlphardServiceHost x" this gives executable
        /// "AlphardServiceHost.exe" and arguments "x /peer". For "\"My App\" -a" the split falls
        /// after the closing quote, the quotes are then removed, and the result is "My App.exe"
        /// with "-a".
        /// </summary>
        private void SetAppToLaunch()
        {
            int index = GetIndexOfAppUrlToLaunch(this.appUrlComboBox.Text);

            if (index < 0)
            {
                appToLaunch.appUrlToLaunch = this.appUrlComboBox.Text;
                appToLaunch.appParameter = string.Empty;
            }
            else
            {
                appToLaunch.appUrlToLaunch = this.appUrlComboBox.Text.Substring(0, index);
                appToLaunch.appParameter = this.appUrlComboBox.Text.Substring(index + 1);
            }

            // Any name containing the service-host name, in any case, gets " /peer" appended to
            // its arguments. With no other arguments this leaves a leading space.
            if ( appToLaunch.appUrlToLaunch.ToLower().Contains( ALPHARD_SERVICE_HOST.ToLower() ) )
                appToLaunch.appParameter += " /peer";

            appToLaunch.appUrlToLaunch = appToLaunch.appUrlToLaunch.Replace("\"", "");    

            // The check ignores case, so "DOM.EXE" is not given a second extension.
            if (!appToLaunch.appUrlToLaunch.ToLower().EndsWith(EXECUTABLE))
                appToLaunch.appUrlToLaunch += EXECUTABLE;
        }

        /// <summary>
        /// Returns the index of the space that separates name from arguments, or -1 when there is
        /// none. A quote counts only if it comes before the first space; the split then moves to
        /// the first space after the matching quote. An unmatched quote throws. Text with no space
        /// returns -1 even when quoted, so the whole text becomes the name.
        /// </summary>
        private int GetIndexOfAppUrlToLaunch(string appUrl)
        {
            int index = appUrl.IndexOf(" ");
            int indexOfQuote = appUrl.IndexOf("\"");
            
            if ( indexOfQuote >= 0 && indexOfQuote < index )
            {
                int next = appUrl.IndexOf("\"", indexOfQuote + 1 );

                if (next < 0)
                {
                    throw new Exception("Invalid Character \"");
                }

                index = appUrl.IndexOf(" ", next);
            }

            return index;
        }

        /// <summary>
        /// Buttons are disabled only when InitBootstrap succeeds. The worker re-enables them after
        /// a manual launch, or after a failure.
        /// </summary>
        private void btnLaunch_Click(object sender, EventArgs e)
        {
            try
            {
                SetAppToLaunch();

                if (InitBootstrap())
                {
                    EnableControlButtons(false);
                    RunLaunchApplicationThread();
                }
                else
                {
                    string friendlyname = GetAppFriendlyname(appToLaunch.appUrlToLaunch);
                    downloadDashboard.UpdateMessage(friendlyname + " launching is cancelled.");
                }
            }
            catch (FaultException exFault)
            {
                Program.ShowError(exFault);
            }
            catch (Exception ex)
            {
                Program.ShowError(ex);
            }
        }

        private void btnConfigure_Click(object sender, EventArgs e)
        {
            try
            {
                if (AskUserToFillConfiguration())
                    downloadDashboard.UpdateMessage("Configuration updated.");
                else
                    downloadDashboard.UpdateMessage("Configuration is cancelled.");
            }
            catch (Exception ex)
            {
                Program.ShowError(ex);
            }
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                Program.ShowError(ex);
            }
        }

        /// <summary>
        /// When no configuration exists yet, the user is asked for one, and cancelling returns
        /// false before any loader is built. Service-host and server-config names connect to the
        /// address read from a ServerClientContract in the startup folder. Every other name
        /// connects to the configured server.
        /// </summary>
        private bool InitBootstrap()
        {
            bool configurated = binConfig.IsHasBeenConfigured();

            if (!configurated)
            {
                configurated = AskUserToFillConfiguration();

                if (!configurated)
                    return false;
            }

            binConfig.Load();

            if ( appToLaunch.appUrlToLaunch.ToLower().Contains( ALPHARD_SERVICE_HOST.ToLower() ) 
                 || appToLaunch.appUrlToLaunch.ToLower().Contains( ALPHARD_SERVICE_CONFIG.ToLower() ) )
            {
                InitAsmLoaderForDownloadASH();
            }
            else
            {
                InitAsmLoader();
            }

            // Each launch builds a new loader, so these handlers are attached only to the current
            // one and do not pile up across repeated launches.
            SetDownloadEventHandler();

            return true;
        }

        private void DeinitBootstrap()
        {
            DeinitAsmLoader();
        }

        /// <summary>
        /// The result comes from the dialog's own report of whether the configuration was filled
        /// in, not from ShowDialog's DialogResult.
        /// </summary>
        private bool AskUserToFillConfiguration()
        {
            using (frmAlphardConfigurator cfgDlg = new frmAlphardConfigurator( binConfig ))
            {
                cfgDlg.ShowDialog();

                return cfgDlg.IsUserFillConfiguration();
            }
        }

        /// <summary>
        /// A new thread is created for each launch. Threads are foreground by default, so this one
        /// keeps the process alive until it ends.
        /// </summary>
        private void RunLaunchApplicationThread()
        {
            downloadThread = new Thread(new ThreadStart(LaunchApplication));
            downloadThread.Start();
        }

        /// <summary>
        /// Runs on the worker. The download must finish before RunApplication, which builds the
        /// file path through the same loader.
        /// </summary>
        private void LaunchApplication()
        {
            try
            {
                DownloadApplication();
                RunApplication();

                if ( isAutoLaunchApp )
                {
                    Close_with_thread_synch();
                }
                else
                {
                    RefreshForAnotherLaunching();
                }
            }
            catch (Exception ex)
            {
                // During an abort, the ThreadAbortException lands here and is ignored, and the
                // runtime rethrows it at the end of the catch. Any other failure is shown, the
                // buttons come back, and automatic mode still closes the form.
                if (!threadAbortion)
                {
                    Program.ShowError(ex);

                    downloadDashboard.UpdateMessage("FAIL to launch " + GetAppUrlToLaunch() + ".");
                    EnableControlButtons(true);

                    if (isAutoLaunchApp)
                        Close_with_thread_synch();
                }
            }
        }

        private void RefreshForAnotherLaunching()
        {
            string appUrl = GetAppUrlToLaunch();
            this.downloadDashboard.UpdateMessage( GetAppFriendlyname(appUrl) + " has been launched successfully.");
            this.EnableControlButtons(true);
        }

        /// <summary>
        /// Close must run on the UI thread. From the worker it is queued with BeginInvoke and this
        /// method returns at once.
        /// </summary>
        private void Close_with_thread_synch()
        {
            if (!InvokeRequired)
            {
                this.Close();
            }
            else
            {
                this.BeginInvoke(new MethodInvoker(Close));
            }
        }

        private void DownloadApplication()
        {
            string appToDownload = GetAppUrlToLaunch();
            ShowDownloadingMessage(appToDownload);

            // Stored before UpdateApplication so the progress handler, which fires during the
            // download, can name the application.
            appInDownloading = appToDownload;

            assemblyLoader.UpdateApplication(appToDownload);
        }

        private void ShowDownloadingMessage(string appUrlToLaunch)
        {
            string appFriendlyName = GetAppFriendlyname(appUrlToLaunch);
            downloadDashboard.UpdateMessage("Now downloading " + appFriendlyName + " ... Please wait as this may take few seconds...");
        }

        /// <summary>
        /// Falls back to the default application name when the stored name is empty.
        /// </summary>
        private string GetAppUrlToLaunch()
        {
            string appToDownload;

            if ( appToLaunch.appUrlToLaunch == string.Empty )
                appToDownload = ALPHARD_APP;
            else
                appToDownload = appToLaunch.appUrlToLaunch;

            return appToDownload;
        }

        private void InitAsmLoader()
        {
            DeinitAsmLoader();

            assemblyLoader = new AsmLoader(binConfig);
            assemblyLoader.Connect(binConfig.alphardServerAddr, binConfig.alphardServerPort);
        }

        private void InitAsmLoaderForDownloadASH()
        {
            DeinitAsmLoader();

            ServerClientContract alphardGrandparentContract = new ServerClientContract(Application.StartupPath);

            assemblyLoader = new AsmLoader(binConfig);
            assemblyLoader.Connect(alphardGrandparentContract.parentListeningIP, alphardGrandparentContract.parentListeningPort);
        }

        /// <summary>
        /// Safe to call when no loader exists. Otherwise it disconnects the loader and drops it.
        /// </summary>
        private void DeinitAsmLoader()
        {
            if (assemblyLoader == null)
                return;

            assemblyLoader.Disconnect();
            assemblyLoader = null;
        }

        private void SetDownloadEventHandler()
        {
            assemblyLoader.OnDownloadCompleted += new DownloadCompletedEventHandler(asmLoader_OnDownloadCompleted);
            assemblyLoader.OnDownloadInProgress += new DownloadInProgressEventHandler(asmLoader_OnDownloadInProgress);
        }

        private void RunApplication()
        {
            string appToDownload = GetAppUrlToLaunch();
            ShowLaunchingMessage(appToDownload);

            string appPathName = assemblyLoader.CreateFilePathName(appToDownload);

            RunApplication(appPathName);
        }

        private void RunApplication(string appPathName)
        {
            // All arguments are passed as one string. The working directory is set to the
            // executable's folder so relative paths in the started program resolve there.
            // Process.Start returns without waiting for the program to exit.
            ProcessStartInfo psi = new ProcessStartInfo(appPathName, appToLaunch.appParameter);
            psi.WorkingDirectory = GetDirectoryOnly(appPathName);

            Process.Start(psi);
        }

        private string GetDirectoryOnly( string appPathName)
        {
            return new FileInfo(appPathName).DirectoryName;
        }

        private void ShowLaunchingMessage(string appUrlToLaunch)
        {
            string appFriendlyName = GetAppFriendlyname(appUrlToLaunch);
            downloadDashboard.UpdateMessage("Launching " + appFriendlyName + " ...");
        }

        private void asmLoader_OnDownloadCompleted(object sender, DownloadCompletedEventArgs e)
        {
            downloadDashboard.UpdateMessage("Installation is complete.");
        }

        /// <summary>
        /// Sizes are shown in KB using integer division, e.g. 1536000 bytes shows as 1500. The
        /// Dashboard calls marshal to the UI thread whatever thread raises this event.
        /// </summary>
        private void asmLoader_OnDownloadInProgress(object sender, DownloadInProgressEventArgs e)
        {
            downloadDashboard.UpdateProgressBar(e.progressPercent);

            string appFriendlyName = GetAppFriendlyname(appInDownloading);

            downloadDashboard.UpdateMessage("Now downloading " + appFriendlyName + " ... (" + e.progressPercent.ToString() + "% : " + (e.sizeDownloaded / 1024).ToString() + " / " + (e.totalSize / 1024).ToString() + " KB) (" + e.CalcSpeedString() + ")");
        }

        
        /// <summary>
        /// Both "alphardbrowser" and "AlphardBrowser.exe" map to "Alphard Browser", ignoring case.
        /// Other names lose ".exe" only on a case-sensitive match, so "DOM.exe" becomes "DOM" while
        /// "DOM.EXE" stays as it is.
        /// </summary>
        private string GetAppFriendlyname(string appCompleteName)
        {
            string appFriendlyName;

            if(appCompleteName.ToLower() == ALPHARD_APP.ToLower() )
                appFriendlyName = "Alphard Browser";
            else if (appCompleteName.ToLower() == (ALPHARD_APP.ToLower() + EXECUTABLE) )
                appFriendlyName = "Alphard Browser";
            else if (appCompleteName.EndsWith(EXECUTABLE) )
                appFriendlyName = appCompleteName.Substring(0, appCompleteName.Length - EXECUTABLE.Length);
            else
                appFriendlyName = appCompleteName;
            
            return appFriendlyName;
        }

        private void appUrlText_Enter(object sender, EventArgs e)
        {
            try
            {
                // Selects all text on focus so that typing replaces the current name.
                this.appUrlComboBox.SelectAll();
            }
            catch (Exception ex)
            {
                Program.ShowError(ex);
            }
        }
    }
}
