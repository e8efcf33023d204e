// Stand-in for Google Play Games: the platform that the engine's Social API signs in through.
using StandIn;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled { get; set; }

        public static void Activate()
        {
            SocialHost.Activated = true;
        }
    }
}

namespace GooglePlayGames.BasicApi { static class Imported { } }

namespace GooglePlayGames.BasicApi.Events { static class Imported { } }
