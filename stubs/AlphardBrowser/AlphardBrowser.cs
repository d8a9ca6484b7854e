// Stand-in for the application that the bootstrap downloads and starts (the real Alphard Browser
// is another program): it shows what was started, with what and where, and appends that as a
// line to launched.txt in its working folder.
using System;
using System.IO;

namespace Stubs
{
    public static class AlphardBrowser
    {
        public static void Main(string[] args)
        {
            string line = "[" + string.Join("] [", args) + "] in " + Environment.CurrentDirectory;
            Console.WriteLine(line);
            File.AppendAllText("launched.txt", line + Environment.NewLine);
        }
    }
}
