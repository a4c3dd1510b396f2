using System;

namespace ME.Network.Common
{
    public class NetworkConstants
    {
        // Every address comes from ROADSMASH_SERVER (http://127.0.0.1:PORT); unset, the game plays offline
        public static class Common
        {
            public const int CURRENT_BUILD = 100;

            // NSController sends to the splitter unchecked, so offline it names a host that cannot exist (RFC 2606)
            private const string OFFLINE = "http://offline.invalid";

            // Set from the splitter's DURL
            public static string DATA_SERVER_URL = null;
            public static string FILE_SERVER_URL = null;

            public static string SERVER
            {
                get
                {
                    string server = Environment.GetEnvironmentVariable("ROADSMASH_SERVER");
                    return string.IsNullOrEmpty(server) ? null : server.TrimEnd('/');
                }
            }

            public static string[] SPLITTER_URLS
            {
                get { return new string[] { (SERVER ?? OFFLINE) + "/splitter" }; }
            }

            public static string CACHE_SERVER
            {
                get { return SERVER == null ? null : SERVER + "/cache"; }
            }

            public static string LEADERBOARD_SERVER
            {
                get { return SERVER == null ? null : SERVER + "/leaderboard"; }
            }

            // The pool of multiplayer rooms: players of one build race each other
            public static string GetMultiplayerServerKey()
            {
                return "roadsmash." + CURRENT_BUILD;
            }
        }
    }
}
