/*
 * xUnit tests of the Alphard.Lib helpers: file version stamps and how they are ordered, the home
 * address file that ServerClientContract writes and reads back, named AlphardServerConfig
 * configurations, and conversion between URL names and file names. Each test class drives one
 * helper through its public calls only and checks the values they return.
 */
using System;
using System.Diagnostics;
using System.IO;
using Alphard.Lib;
using Xunit;

namespace AlphardClient.Tests
{
    public class AlphardVersionTests
    {
        [Fact]
        public void StampOfFileHoldsItsVersionAndLastWriteTime()
        {
            // The xUnit assembly is used because it is a file that carries a file version.
            string path = typeof(Assert).Assembly.Location;
            DateTime lastWrite = File.GetLastWriteTime(path);

            string stamp = AlphardVersion.GetVersionDateString(path);

            // A stamp is the file version, then ".D", then the write time, as in
            // "2.4.0.0.D20240131.235958".
            Assert.StartsWith(FileVersionInfo.GetVersionInfo(path).FileVersion + ".D", stamp);
            // The stamp keeps whole seconds only, so the expected time drops the sub-second ticks:
            // a write at 10:00:00.7 reads back as 10:00:00.
            Assert.Equal(lastWrite.AddTicks(-(lastWrite.Ticks % TimeSpan.TicksPerSecond)), AlphardVersion.GetVersionDateTime(stamp));
        }

        [Fact]
        public void StampOfFileWithoutVersionIsItsDateAlone()
        {
            // A fresh temp file is empty and has no version resource, so its stamp is the date
            // part alone.
            string path = Path.GetTempFileName();
            File.SetLastWriteTime(path, new DateTime(2024, 1, 31, 23, 59, 58));

            // 31 January 2024 23:59:58 becomes "D" + "20240131" + "." + "235958".
            Assert.Equal("D20240131.235958", AlphardVersion.GetVersionDateString(path));
        }

        [Fact]
        public void VersionWinsOverDateAndDateBreaksTie()
        {
            // The version is compared first: 2.0 beats 1.9 even though its date is five years
            // earlier.
            Assert.True(AlphardVersion.CompareVersionDateString("2.0.0.0.D20200101.000000", "1.9.0.0.D20250101.000000") > 0);
            // With equal versions, the date decides, here by a single second.
            Assert.True(AlphardVersion.CompareVersionDateString("1.0.0.0.D20240101.000000", "1.0.0.0.D20240101.000001") < 0);
            Assert.Equal(0, AlphardVersion.CompareVersionDateString("1.0.0.0.D20240101.000000", "1.0.0.0.D20240101.000000"));
        }

        [Fact]
        public void StampWithoutVersionComparesByDate()
        {
            // A stamp with no version is compared by date alone against a versioned one, in both
            // argument orders: 2 January beats version 9.0 of 1 January.
            Assert.True(AlphardVersion.CompareVersionDateString("D20240102.000000", "9.0.0.0.D20240101.000000") > 0);
            Assert.True(AlphardVersion.CompareVersionDateString("9.0.0.0.D20240101.000000", "D20240102.000000") < 0);
        }
    }

    public class ServerClientContractTests
    {
        [Fact]
        public void HomeAddressFileIsReadBackByNewContract()
        {
            string folder = TestFolders.Create();
            ServerClientContract contract = new ServerClientContract(folder);
            contract.listeningIP = "127.0.0.1";
            contract.listeningPort = 12001;
            contract.webServerPort = "8080";
            contract.parentListeningIP = "localhost";
            contract.parentListeningPort = 12002;

            contract.CreateHomeAddressFile();
            // A second contract over the same folder reads the file in its constructor, so every
            // field below comes from disk.
            ServerClientContract readBack = new ServerClientContract(folder);

            Assert.True(File.Exists(Path.Combine(folder, ServerClientContract.DEFAULT_HOME_ADDRESS_FILE)));
            Assert.Equal("127.0.0.1", readBack.listeningIP);
            Assert.Equal(12001, readBack.listeningPort);
            Assert.Equal("8080", readBack.webServerPort);
            Assert.Equal("localhost", readBack.parentListeningIP);
            Assert.Equal(12002, readBack.parentListeningPort);

            // An IPv6 address is written in brackets and keeps the fields after it in place.
            contract.listeningIP = "::1";
            // An address that is already in brackets is kept as it is, not bracketed a second
            // time.
            contract.parentListeningIP = "[fe80::1]";
            contract.CreateHomeAddressFile();
            readBack = new ServerClientContract(folder);

            Assert.Equal("[::1]", readBack.listeningIP);
            Assert.Equal(12001, readBack.listeningPort);
            Assert.Equal("8080", readBack.webServerPort);
            Assert.Equal("[fe80::1]", readBack.parentListeningIP);
            Assert.Equal(12002, readBack.parentListeningPort);
        }
    }

    public class AlphardServerConfigTests
    {
        [Fact]
        public void NamedConfigurationsAreKeptApartAndListed()
        {
            string first = "tests-first";
            string second = "tests-second";

            AlphardServerConfig config = new AlphardServerConfig();
            config.listeningPort = 1001;
            config.binaryFolder = "one";
            config.Save(first);
            config.listeningPort = 1002;
            config.binaryFolder = "two";
            config.Save(second);

            AlphardServerConfig loaded = new AlphardServerConfig();
            // The name is given in upper case here, yet the configuration saved under the
            // lower-case name is found.
            loaded.Load(first.ToUpper());
            Assert.Equal(1001, loaded.listeningPort);
            Assert.Equal("one", loaded.binaryFolder);
            loaded.Load(second);
            Assert.Equal(1002, loaded.listeningPort);

            // A name that was never saved loads the defaults: port 12000 and the folder asserted
            // below.
            loaded.Load("unknown-" + Guid.NewGuid().ToString("N"));
            Assert.Equal(12000, loaded.listeningPort);
            Assert.Equal("C:\\BOSNET\\Bin", loaded.binaryFolder);

            Assert.Contains(first, loaded.GetConfigurationNameList());
            Assert.Contains(second, loaded.GetConfigurationNameList());
            Assert.Equal(Environment.UserName, loaded.GetConfigOwner());
        }
    }

    public class UrlFileNameConverterTests
    {
        [Fact]
        public void UrlAndFileNameConvertBothWays()
        {
            Assert.Equal("sub\\dir\\a.dll", UrlFileNameConverter.ConvertUrlToFileName("sub/dir/a.dll"));
            Assert.Equal("sub/dir/a.dll", UrlFileNameConverter.ConvertFileNameToUrl("sub\\dir\\a.dll"));
        }

        [Fact]
        public void FullFileNameDropsEmptySubFolders()
        {
            // The doubled backslash leaves an empty folder name, which is dropped; separators are
            // mapped to '\' so the check holds whichever separator is returned.
            string fullName = UrlFileNameConverter.GetAsmFullFileName("srv", "a\\\\b\\x.dll");

            Assert.Equal("srv\\a\\b\\x.dll", fullName.Replace('/', '\\'));
            Assert.Equal("srv\\x.dll", UrlFileNameConverter.GetAsmFullFileName("srv", "x.dll").Replace('/', '\\'));
        }
    }
}
