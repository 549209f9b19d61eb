using System.Configuration;

namespace MDPush
{
    /// <summary>
    /// Where the push server is: the URI of its calls, and the host and port of its push socket. They are
    /// settings (appSettings MDPush.ServerUri, MDPush.ServerAddress, MDPush.SocketPort of the program's
    /// .config) and point at this machine unless set.
    /// </summary>
    public static class MDContract
    {
        static MDContract()
        {
            var settings = ConfigurationManager.AppSettings;
            ServerUri = settings["MDPush.ServerUri"] ?? "http://127.0.0.1:8800/";
            ServerAddress = settings["MDPush.ServerAddress"] ?? "127.0.0.1";
            SocketPort = int.Parse(settings["MDPush.SocketPort"] ?? "8801");
        }

        public static string ServerUri { get; set; }
        public static string ServerAddress { get; set; }
        public static int SocketPort { get; set; }
    }
}
