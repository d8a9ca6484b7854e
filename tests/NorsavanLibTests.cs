/*
 * Tests two library types. ConfigPersistance saves an object under a file name in the ZalreTra
 * user folder and reads it back through a new instance. AccessLock takes a monitor on a shared
 * object and reports whether it holds it through a ref flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NORSAVAN.Lib;
using Xunit;

namespace AlphardClient.Tests
{
    public class ConfigPersistanceTests
    {
        [Fact]
        public void ObjectIsSavedAndLoadedInUserFolder()
        {
            // A new unique name keeps files from earlier runs from making IsHasBeenConfigured
            // true.
            string name = Guid.NewGuid().ToString("N") + ".sav";
            ConfigPersistance persistance = new ConfigPersistance(name);
            Assert.False(persistance.IsHasBeenConfigured());

            persistance.SaveConfiguration(new List<string> { "a", "b" });

            // A second instance reads the data back, so it must come from the file and not from
            // memory.
            ConfigPersistance readBack = new ConfigPersistance(name);
            Assert.True(readBack.IsHasBeenConfigured());
            Assert.Equal(new List<string> { "a", "b" }, (List<string>)readBack.LoadConfiguration());
            string savedFile = ZalreTra.ZalreTra.GetUserFolderPath("privonor.com") + "\\" + name;
            Assert.True(File.Exists(savedFile));
            File.Delete(savedFile);
        }

        [Fact]
        public void UserFolderIsPerUserAndRefusesEmptyCompany()
        {
            // Assert.Throws requires exactly System.Exception, not a subclass.
            Assert.Equal("\\Belnodex\\" + Environment.UserName + "\\company.example", ZalreTra.ZalreTra.GetUserFolderPath("company.example"));
            Assert.Throws<Exception>(() => ZalreTra.ZalreTra.GetUserFolderPath(string.Empty));
        }
    }

    public class AccessLockTests
    {
        [Fact]
        public void LockIsHeldUntilReleased()
        {
            object lockObject = new object();
            AccessLock accessLock = new AccessLock(lockObject);
            bool getAccess = false;

            accessLock.LockAccess(ref getAccess);
            Assert.True(getAccess);
            // Monitor lets its owning thread enter again, so only another thread can show that the
            // lock is held.
            Assert.False(CanEnterFromOtherThread(lockObject));

            accessLock.ReleaseAccess(ref getAccess);
            Assert.False(getAccess);
            Assert.True(CanEnterFromOtherThread(lockObject));
        }

        private static bool CanEnterFromOtherThread(object lockObject)
        {
            bool entered = false;
            // TryEnter without a timeout returns at once, and a lock it gets is released at once
            // so that the test's own release is unaffected.
            Thread other = new Thread(() => { entered = Monitor.TryEnter(lockObject); if (entered) Monitor.Exit(lockObject); });
            other.Start();
            other.Join();
            return entered;
        }
    }
}
