/*
 * Builds and compares version-date strings for files: the file's version resource, if it has one,
 * then "D" and the file's last write time in yyyyMMdd.HHmmss form. When comparing two such
 * strings, the version parts are compared first as System.Version values. If either string has no
 * version part, or the versions are equal, the last write times after the 'D' decide.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace Alphard.Lib
{
    /// <summary>
    /// Class AlphardVersion
    /// </summary>
    public class AlphardVersion
    {
        /// <summary>
        /// The output of this format holds only digits and a dot, so the last 'D' in a version-date
        /// string is always the separator before the date.
        /// </summary>
        const string FILE_DATE_FORMAT = "yyyyMMdd.HHmmss";
        
        static public string GetVersionDateString(string fileName)
        {
            long size;
            // Callers of this overload do not need the size, so it is discarded.
            return GetVersionDateString(fileName, out size);
        }
        
        static public string GetVersionDateString(string fileName, out long size) 
        {
            FileInfo fi = new FileInfo(fileName);
            FileVersionInfo fv = FileVersionInfo.GetVersionInfo(fileName);
            size = fi.Length;
            return CreateVersionDateString(fi, fv);
        }
        
        static public DateTime GetVersionDateTime(string versionDateString)
        {
            string datePart = GetDatePart(versionDateString);
            return CreateDateTime(datePart);
        }
        
        static string CreateVersionDateString(FileInfo fileInfo, FileVersionInfo fileVersionInfo)
        {
            string fileVersion = fileVersionInfo.FileVersion;     
            // FileVersion is null when the file has no version resource; treating it as empty
            // yields just "D" plus the date.
            if (fileVersion == null) fileVersion = string.Empty;

            if (fileVersion.Trim() != string.Empty)
                return fileVersion.Trim() + ".D" + GetLastWriteString(fileInfo);
            else 
                return "D" + GetLastWriteString(fileInfo); 
        }
        
        static string GetVersionPart(string versionDate)
        {
            int iDtPartSeparator = versionDate.LastIndexOf('D');
            // A 'D' at index 0, or none at all, means there is no version part, and "" makes the
            // version comparison count as equal.
            if (iDtPartSeparator > 0)
            {
                int iVerMod = versionDate.IndexOf('(');
                // Text in parentheses before the date is cut off. Substring stops one character
                // before the cut, dropping the '.' before 'D' or the space before '(': "1.2.D..."
                // gives "1.2", and "1.2 (x).D..." also gives "1.2".
                if (iVerMod >= 0 && iVerMod < iDtPartSeparator) iDtPartSeparator = iVerMod;
            
                return versionDate.Substring(0, iDtPartSeparator - 1);
            }
            else return "";
        }

        static string GetDatePart(string versionDate)
        {
            int iDtPartSeparator = versionDate.LastIndexOf('D');
            // Everything after the last 'D'; with no 'D' at all, LastIndexOf gives -1 and the
            // whole string is returned.
            return versionDate.Substring(iDtPartSeparator + 1, versionDate.Length - iDtPartSeparator - 1);
        }
        static string GetLastWriteString(FileInfo fileInfo)
        {
            return fileInfo.LastWriteTime.ToString(FILE_DATE_FORMAT);
        }
        
        static public int CompareVersionDateString(string versionDate1, string versionDate2)
        {
            int iRetCompareVersion = CompareVersionPartString(versionDate1, versionDate2);
            if (iRetCompareVersion != 0) return iRetCompareVersion;
            
            return CompareDatePart(versionDate1, versionDate2);            
        }
        
        static int CompareVersionPartString(string versionDate1, string versionDate2)
        {
            string versionPart1 = GetVersionPart(versionDate1);
            string versionPart2 = GetVersionPart(versionDate2);
            
                        
            // A missing version on either side counts as a tie, so the dates alone decide.
            if (versionPart1 == "" || versionPart2 == "") return 0;
            
            return CompareVersionPartString_just_compare(versionPart1, versionPart2);
        }
        
        static int CompareVersionPartString_just_compare(string versionPart1, string versionPart2)
        {
            // Only the text before the first space is kept, so "1.2.3 beta" becomes "1.2.3"; the
            // Version constructor throws on anything other than 2 to 4 numeric parts.
            FixVersionPart(ref versionPart1);
            FixVersionPart(ref versionPart2);

            Version ver1 = new Version(versionPart1);
            Version ver2 = new Version(versionPart2);
            
            return ver1.CompareTo(ver2);
        }
        
        static void FixVersionPart(ref string versionPart)
        {
            string[] versionParts = versionPart.Split(' ');

            if (versionParts.Length > 1) versionPart = versionParts[0];
        }
        
        static int CompareDatePart(string versionDate1, string versionDate2)
        {
            string datePart1 = GetDatePart(versionDate1);
            string datePart2 = GetDatePart(versionDate2);
                        
            DateTime time1 = CreateDateTime(datePart1);
            DateTime time2 = CreateDateTime(datePart2);
            
            return time1.CompareTo(time2);
        }
        
        static DateTime CreateDateTime(string datePart)
        {
            // The offsets follow FILE_DATE_FORMAT: 0-3 year, 4-5 month, 6-7 day, 8 the dot, 9-10
            // hour, 11-12 minute and 13-14 second. The date part must therefore be at least 15
            // characters long.
            return new DateTime(
                Convert.ToInt32(datePart.Substring(0, 4)),
                Convert.ToInt32(datePart.Substring(4, 2)),
                Convert.ToInt32(datePart.Substring(6, 2)),
                Convert.ToInt32(datePart.Substring(9, 2)),
                Convert.ToInt32(datePart.Substring(11, 2)),
                Convert.ToInt32(datePart.Substring(13, 2)));
        }

    }
}
