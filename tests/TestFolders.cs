using System;
using System.IO;

namespace AlphardClient.Tests
{
    static class TestFolders
    {
        /// <summary>
        /// A new lower-case folder: AsmUpdate lower-cases the paths it downloads to.
        /// </summary>
        public static string Create()
        {
            string folder = Path.Combine(Path.GetTempPath(), "alphard-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
