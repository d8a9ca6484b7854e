/*
 * Tests of the client's AsmLoader: downloading an application together with the assembly it
 * references, the four update policies, failure with and without a local copy, downloading under
 * another name, and loading with its events. Each test wraps a ServedLoader in using, so it is
 * disposed even when an assert fails. All of the tests sit in one collection with parallel runs
 * disabled, because they share the per-process status list and the per-user file named on
 * PerUserSettings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Alphard.Client;
using Xunit;

namespace AlphardClient.Tests
{
    /// <summary>
    /// AsmUpdate keeps one status list per process and one AsmStatusList.sav per user.
    /// </summary>
    [CollectionDefinition("per-user settings", DisableParallelization = true)]
    public class PerUserSettings
    {
    }

    /// <summary>
    /// Joining this collection makes xUnit run these tests one at a time, never alongside another
    /// test of the collection.
    /// </summary>
    [Collection("per-user settings")]
    public class AsmLoaderTests
    {
        [Fact]
        public void UpdateApplicationDownloadsItWithTheAssemblyItReferences()
        {
            using (ServedLoader served = new ServedLoader(BinaryUpdateEnum.EveryOpenAlphard, "AlphardServer.exe", "AlphardClient.exe"))
            {
                List<int> progress = new List<int>();
                string completed = null;
                served.Loader.OnDownloadInProgress += (sender, e) => progress.Add(e.progressPercent);
                served.Loader.OnDownloadCompleted += (sender, e) => completed = e.downloadUrlName;

                served.Loader.UpdateApplication("AlphardServer.exe");

                string appPathName = served.Loader.CreateFilePathName("AlphardServer.exe");
                // The local path is the client folder plus the lower-cased name:
                // "AlphardServer.exe" becomes "alphardserver.exe".
                Assert.Equal(Path.Combine(served.ClientFolder, "alphardserver.exe"), appPathName);
                Assert.Equal(new FileInfo(ServedLoader.BuiltFile("AlphardServer.exe")).Length, new FileInfo(appPathName).Length);
                // Only AlphardServer.exe was asked for, so this file can arrive only as one of its
                // references.
                Assert.True(File.Exists(Path.Combine(served.ClientFolder, "alphardclient.exe")));
                // The last progress report is 100, whatever the number of earlier ones.
                Assert.Equal(100, progress[progress.Count - 1]);
                Assert.Equal("AlphardServer.exe", completed);
            }
        }

        /// <summary>
        /// Each row gives a policy, an interval in days, and whether the second call, made right
        /// after the first, replaces the local copy; DayInterval replaces with -1 days but not with
        /// 1.
        /// </summary>
        [Theory]
        [InlineData(BinaryUpdateEnum.EveryVisit, 0, true)]
        [InlineData(BinaryUpdateEnum.EveryOpenAlphard, 0, false)]
        [InlineData(BinaryUpdateEnum.DayInterval, -1, true)]
        [InlineData(BinaryUpdateEnum.DayInterval, 1, false)]
        [InlineData(BinaryUpdateEnum.Never, 0, false)]
        public void UpdatePolicyDecidesWhetherNewerServerFileReplacesLocalOne(BinaryUpdateEnum binaryUpdateType, int binaryUpdateInterval, bool replaced)
        {
            using (ServedLoader served = new ServedLoader(binaryUpdateType, "AlphardBrowser.exe"))
            {
                served.BinConfig.binaryUpdateInterval = binaryUpdateInterval;
                served.Loader.UpdateApplication("AlphardBrowser.exe");

                string servedFile = Path.Combine(served.ServedFolder, "AlphardBrowser.exe");
                // The served file grows by five bytes and is stamped an hour ahead, so it is newer
                // and its length tells the two copies apart.
                File.AppendAllText(servedFile, "newer");
                File.SetLastWriteTime(servedFile, DateTime.Now.AddHours(1));
                served.Loader.UpdateApplication("AlphardBrowser.exe");

                long localLength = new FileInfo(served.Loader.CreateFilePathName("AlphardBrowser.exe")).Length;
                Assert.Equal(replaced, localLength == new FileInfo(servedFile).Length);
                // A replaced file leaves one backup named "alphardbrowser.exe.msgoblok_" plus a
                // suffix; a copy that is kept leaves none.
                Assert.Equal(replaced ? 1 : 0, Directory.GetFiles(served.ClientFolder, "alphardbrowser.exe.msgoblok_*").Length);
            }
        }

        [Fact]
        public void UnknownNameWithoutLocalCopyThrowsPooledException()
        {
            using (ServedLoader served = new ServedLoader(BinaryUpdateEnum.EveryVisit))
            {
                // No local copy and no such file on the server, so the call throws; the message
                // starts with "Exception pooled" and names the file.
                Exception ex = Assert.Throws<Exception>(() => served.Loader.UpdateApplication("Nope.exe"));

                Assert.StartsWith("Exception pooled", ex.Message);
                Assert.Contains("Nope.exe", ex.Message);
            }
        }

        [Fact]
        public void ServerDownWithLocalCopyThrowsNothing()
        {
            using (ServedLoader served = new ServedLoader(BinaryUpdateEnum.EveryVisit, "AlphardBrowser.exe"))
            {
                served.Loader.UpdateApplication("AlphardBrowser.exe");
                // From here on only the local copy from the first call exists; the call throws
                // nothing, and OnDownloadCompleted is still raised with the name.
                served.StopServer();
                string completed = null;
                served.Loader.OnDownloadCompleted += (sender, e) => completed = e.downloadUrlName;

                served.Loader.UpdateApplication("AlphardBrowser.exe");

                Assert.Equal("AlphardBrowser.exe", completed);
                Assert.True(File.Exists(served.Loader.CreateFilePathName("AlphardBrowser.exe")));
            }
        }

        [Fact]
        public void DownloadFileWritesUnderTargetName()
        {
            using (ServedLoader served = new ServedLoader(BinaryUpdateEnum.EveryVisit, "AlphardBrowser.exe"))
            {
                // The first argument names the served file, the second the file written into the
                // client folder.
                served.Loader.DownloadFile("AlphardBrowser.exe", "copy.exe");

                Assert.True(File.Exists(Path.Combine(served.ClientFolder, "copy.exe")));
            }
        }

        [Fact]
        public void LoadAssemblyRaisesOnAsmLoaded()
        {
            using (ServedLoader served = new ServedLoader(BinaryUpdateEnum.EveryVisit, "AlphardBrowser.exe"))
            {
                object parameter = new object();
                AsmLoadedEventArgs loaded = null;
                served.Loader.OnAsmLoaded += (sender, e) => loaded = e;

                // The returned assembly and the parameter object reach OnAsmLoaded unchanged, as
                // the Assert.Same checks show.
                Assembly assembly = served.Loader.LoadAssembly("AlphardBrowser.exe", parameter);

                Assert.Equal("AlphardBrowser", assembly.GetName().Name);
                Assert.Same(assembly, loaded.asmLoaded);
                Assert.Same(parameter, loaded.parameter);
            }
        }

        [Fact]
        public void ErrorInLoadAssemblyAsynchReachesOnError()
        {
            using (ServedLoader served = new ServedLoader(BinaryUpdateEnum.EveryVisit))
            {
                Exception error = null;
                ManualResetEvent raised = new ManualResetEvent(false);
                served.Loader.OnError += (sender, e) => { error = e.GetException(); raised.Set(); };

                // The asynch call hands its error to OnError rather than throwing here, so the
                // test waits up to 30 seconds for the event.
                served.Loader.LoadAssemblyAsynch("Nope.exe", null);

                Assert.True(raised.WaitOne(TimeSpan.FromSeconds(30)));
                Assert.Contains("Nope.exe", error.Message);
            }
        }
    }
}
