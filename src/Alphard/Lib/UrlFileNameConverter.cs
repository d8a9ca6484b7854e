/*
 * Converts between URL-style and Windows-style paths by swapping the slash characters, and builds
 * an assembly's full path under a server folder.
 */
using System.IO;

namespace Alphard.Lib
{
    public class UrlFileNameConverter
    {
        const char DIRECTORY_SEPARATOR = '\\';
        
        static public string ConvertUrlToFileName(string asmUrlName)
        {
            return asmUrlName.Replace(@"/", @"\");
        }
                
        static public string ConvertFileNameToUrl(string asmFileName)
        {
            return asmFileName.Replace(@"\", @"/");
        }
        
        static public string GetAsmFullFileName(string serverPath, string asmFileName)
        {
            string ret;
            // A bare file name is simply combined with serverPath.
            if (!(asmFileName.IndexOf(DIRECTORY_SEPARATOR) >= 0))
            {
                ret = System.IO.Path.Combine(serverPath, asmFileName);            
            }
            else
            {
                string relativeDir = System.IO.Path.GetDirectoryName(asmFileName);
                // The directory pieces are appended one at a time and empty pieces are skipped. A
                // leading separator such as "\lib\x.dll" therefore still ends up under serverPath
                // as serverPath\lib\x.dll, whereas Path.Combine would take the rooted path on its
                // own.
                string[] relativeDirParts = relativeDir.Split(DIRECTORY_SEPARATOR);
                
                ret = serverPath;
                foreach (string part in relativeDirParts)
                {
                    if (part != string.Empty) ret = ret + DIRECTORY_SEPARATOR + part;
                }
            
                string justFileName = System.IO.Path.GetFileName(asmFileName);
                ret = System.IO.Path.Combine(ret, justFileName);
            }
        
            return ret;        
        }
    }
}
