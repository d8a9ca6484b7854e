/*
 * Builds a folder path from a fixed root, the current user name and a company URI.
 */
using System;

namespace ZalreTra
{
    public class ZalreTra
    {
        public static string GetUserFolderPath(string companyUri)
        {
            // Only an empty string is rejected; a null URI is concatenated as empty text.
            if (companyUri == string.Empty)
                throw new Exception("BUG : company URI must be specified, for example : company.example");

            return "\\Belnodex\\" + Environment.UserName + "\\" + companyUri;
        }
    }
}
