using System;

namespace Alphard.Client
{
    /// <summary>
    /// Turns command-line arguments into the application to launch and its parameter string.
    /// </summary>
    public static class AppParameterParser
    {
        public const string LAUNCH_PARAMETER = "launch:";

        /// <summary>
        /// Every argument must start with "launch:" or the whole parse throws. When several are
        /// given the last one wins; with none, the returned object keeps its defaults.
        /// </summary>
        public static AppParameter Parse(string[] args)
        {
            AppParameter appParameter = new AppParameter();

            for (int i = 0; i < args.Length; i++)
            {
                string appUrl = GetValueOfParameter(args[i], LAUNCH_PARAMETER);

                if (appUrl != null)
                {
                    // The first space splits the value into the application name and the rest,
                    // e.g. "launch:DOM a b" gives "DOM" and "a b".
                    int index = appUrl.IndexOf(" ");

                    if (index < 0)
                    {
                        appParameter.appUrlToLaunch = appUrl;
                        appParameter.appParameter = string.Empty;
                    }
                    else
                    {
                        appParameter.appUrlToLaunch = appUrl.Substring(0, index);
                        appParameter.appParameter = appUrl.Substring(index + 1);
                    }
                }
                else throw new Exception("Invalid parameter.");
            }

            return appParameter;
        }

        private static string GetValueOfParameter(string arg, string parameter)
        {
            // The prefix match ignores case, but only at position 0.
            if (arg.ToLower().IndexOf(parameter.ToLower()) == 0)
                return GetValueOfArgument(arg, parameter);
            else return null;
        }

        private static string GetValueOfArgument(string arg, string parameter)
        {
            // Only the leading prefix is removed; the rest keeps its case.
            return arg.Substring(parameter.Length);
        }
    }

}
