namespace Alphard.Client
{
    /// <summary>
    /// The application to launch and its parameter string; an empty name means no auto-launch.
    /// </summary>
    public class AppParameter
    {
        public string appUrlToLaunch = string.Empty;
        public string appParameter = string.Empty;
    }
}
