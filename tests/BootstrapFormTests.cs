/*
 * Exercises the Bootstrap window, the configurator dialog and the built AlphardClient.exe the way
 * a user would. Window tests create the forms in-process and drive their controls by name through
 * Find. Command-line tests start the built executable with RunBootstrap and need it to close by
 * itself. Launch tests start a ServedLoader, save its settings so the bootstrap reaches that
 * server and client folder, then use ReadLaunched to wait for the launched program's launched.txt.
 * The xUnit collection keeps these tests from running in parallel with others that share the saved
 * per-user settings.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Alphard.Client;
using Alphard.Lib;
using Xunit;

namespace AlphardClient.Tests
{
    /// <summary>
    /// The window and the program as a user runs them; they need a display (xvfb-run where there
    /// is no screen).
    /// </summary>
    [Collection("per-user settings")]
    public class BootstrapFormTests
    {
        [Fact]
        public void StartShowsWelcomeRuntimeAndApplicationList()
        {
            // An empty argument array gives default parameters, which is what a plain start with
            // no command line sees; DoEvents lets the messages queued by Show run before the
            // controls are read.
            using (BootstrapForm form = new BootstrapForm(AppParameterParser.Parse(new string[0])))
            {
                form.Show();
                Application.DoEvents();

                Assert.Equal("Alphard Bootstrap", form.Text);
                Assert.StartsWith("Welcome to Alphard Bootstrap", Find(form, "welcomeLabel").Text);
                Assert.StartsWith("Running on Microsoft.NET version : ", Find(form, "runtimeVersionLabel").Text);
                Assert.Equal("Bootstrap is ready!", Find(form, "dashboardLabel").Text);
                // The combo box already shows AlphardBrowser as the default choice, and
                // AlphardServerConfig is one of its other entries.
                ComboBox appList = (ComboBox)Find(form, "appUrlComboBox");
                Assert.Equal("AlphardBrowser", appList.Text);
                Assert.Contains("AlphardServerConfig", appList.Items.Cast<object>());
            }
        }

        [Fact]
        public void ConfiguratorOkSavesEnteredValuesAndCancelSavesNothing()
        {
            string clientFolder = Path.Combine(TestFolders.Create(), "client");

            // The dialog gets a fresh BinaryConfig, and the values are checked through another
            // instance and Load, so this tests what is persisted and not the object in memory.
            using (frmAlphardConfigurator dialog = new frmAlphardConfigurator(new BinaryConfig()))
            {
                dialog.Show();
                Find(dialog, "clientBinaryPathTextBox").Text = clientFolder;
                Find(dialog, "alphardServerAddrTextBox").Text = "127.0.0.1";
                Find(dialog, "alphardServerPortTextBox").Text = "12001";
                Find(dialog, "webServerPortTextBox").Text = "8080";
                ((ComboBox)Find(dialog, "binaryUpdateTypeComboBox")).SelectedItem = BinaryUpdateEnum.DayInterval;
                Find(dialog, "binaryUpdateIntervalTextBox").Text = "3";
                ((Button)Find(dialog, "okButton")).PerformClick();

                Assert.True(dialog.IsUserFillConfiguration());
            }

            BinaryConfig saved = new BinaryConfig();
            saved.Load();
            Assert.True(saved.IsHasBeenConfigured());
            Assert.True(Directory.Exists(clientFolder));
            Assert.Equal(clientFolder, saved.clientBinaryPath);
            Assert.Equal("127.0.0.1", saved.alphardServerAddr);
            Assert.Equal(12001, saved.alphardServerPort);
            Assert.Equal(8080, saved.webServerPort);
            Assert.Equal(BinaryUpdateEnum.DayInterval, saved.binaryUpdateType);
            Assert.Equal(3, saved.binaryUpdateInterval);

            // A second dialog on a fresh BinaryConfig shows the saved path, so the dialog fills
            // its fields from the saved settings.
            using (frmAlphardConfigurator dialog = new frmAlphardConfigurator(new BinaryConfig()))
            {
                dialog.Show();
                Assert.Equal(clientFolder, Find(dialog, "clientBinaryPathTextBox").Text);
                Find(dialog, "alphardServerPortTextBox").Text = "12002";
                ((Button)Find(dialog, "cancelButton")).PerformClick();

                Assert.False(dialog.IsUserFillConfiguration());
            }

            // Reloading still gives 12001 and not 12002, so Cancel wrote nothing.
            saved.Load();
            Assert.Equal(12001, saved.alphardServerPort);
        }

        [Fact]
        public void LaunchFromWindowStartsApplicationInClientFolderWithParameters()
        {
            // Only AlphardBrowser.exe is served; the client folder starts empty.
            using (ServedLoader served = new ServedLoader(BinaryUpdateEnum.EveryOpenAlphard, "AlphardBrowser.exe"))
            using (BootstrapForm form = new BootstrapForm(new AppParameter()))
            {
                // Saving writes the loader's server address, port and client folder to the
                // per-user settings that the bootstrap uses.
                served.BinConfig.Save();
                form.Show();
                // A quoted program name followed by two words; the expected "[x] [y]" shows that
                // the quotes are removed from the name and the rest become arguments.
                Find(form, "appUrlComboBox").Text = "\"AlphardBrowser\" x y";
                ((Button)Find(form, "launchButton")).PerformClick();

                // The launch finishes on its own time, so messages are pumped in a loop until the
                // label reports success or 60 seconds pass.
                Assert.True(SpinWait.SpinUntil(() =>
                {
                    Application.DoEvents();
                    return Find(form, "dashboardLabel").Text == "Alphard Browser has been launched successfully.";
                }, 60000));
                Assert.True(Find(form, "launchButton").Enabled);
                // The launched copy writes each argument in brackets, then "in" and its working
                // folder, which must be the client folder for the server address.
                Assert.Equal("[x] [y] in " + served.ClientFolder, ReadLaunched(served.ClientFolder));
                form.Close();
            }
        }

        [Fact]
        public void CommandLineLaunchStartsApplicationAndClosesWindow()
        {
            using (ServedLoader served = new ServedLoader(BinaryUpdateEnum.EveryVisit, "AlphardBrowser.exe"))
            {
                served.BinConfig.Save();

                // RunBootstrap fails unless the process exits, so this also checks that a
                // command-line launch closes the window.
                RunBootstrap("launch:AlphardBrowser a b");

                Assert.Equal("[a] [b] in " + served.ClientFolder, ReadLaunched(served.ClientFolder));
            }
        }

        [Fact]
        public void ServiceHostComesFromHomeAddressFileAndGetsPeer()
        {
            using (ServedLoader served = new ServedLoader(BinaryUpdateEnum.EveryVisit))
            {
                // The browser executable is served under the service host's name so that the
                // launched program writes the same launched.txt.
                File.Copy(ServedLoader.BuiltFile("AlphardBrowser.exe"), Path.Combine(served.ServedFolder, "AlphardServiceHost.exe"));
                // Nothing listens on the configured port: only the home address reaches the server.
                served.BinConfig.alphardServerPort = 1;
                served.BinConfig.Save();
                // The home address file is written next to the built files with the server's real
                // address and port; it is the only route to the server, because the saved port is
                // 1.
                ServerClientContract contract = new ServerClientContract(AppDomain.CurrentDomain.BaseDirectory);
                contract.parentListeningIP = ServedLoader.ADDRESS;
                contract.parentListeningPort = served.Port;
                contract.CreateHomeAddressFile();

                try
                {
                    RunBootstrap("launch:AlphardServiceHost x");
                }
                finally
                {
                    // Removed even when the run fails, so that later launches do not find this
                    // address.
                    File.Delete(ServedLoader.BuiltFile(ServerClientContract.DEFAULT_HOME_ADDRESS_FILE));
                }

                // The service host receives "/peer" after the given argument.
                Assert.Equal("[x] [/peer] in " + served.ClientFolder, ReadLaunched(served.ClientFolder));
            }
        }

        private static void RunBootstrap(string argument)
        {
            // The whole argument is quoted so that "launch:" with its spaces reaches the bootstrap
            // as one argument.
            using (Process bootstrap = Process.Start(ServedLoader.BuiltFile("AlphardClient.exe"), "\"" + argument + "\""))
            {
                // A process still open after 60 seconds is killed so that it does not outlive the
                // test, and the test then fails.
                bool closed = bootstrap.WaitForExit(60000);
                if (!closed)
                    bootstrap.Kill();
                Assert.True(closed, "The bootstrap window did not close.");
            }
        }

        private static string ReadLaunched(string folder)
        {
            string launched = Path.Combine(folder, "launched.txt");
            // Waits up to 30 seconds for a final newline, so that a partly written file is not
            // read.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(launched) && File.ReadAllText(launched).EndsWith(Environment.NewLine), 30000));
            return File.ReadAllText(launched).TrimEnd();
        }

        private static Control Find(Form form, string name)
        {
            // Searches nested controls too; indexing [0] throws when no control has the name.
            return form.Controls.Find(name, true)[0];
        }
    }
}
