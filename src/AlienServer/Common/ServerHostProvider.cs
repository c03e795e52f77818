/*
 * Maps a ServerHostTypes value to the host:port string used to connect.
 */
namespace AlienServer.Common
{
    public static class ServerHostProvider
    {
        public static string GetServerHostAddressByType(ServerHostTypes hostType)
        {
            switch (hostType)
            {
                case ServerHostTypes.Local:
                    return "localhost:5055";
                case ServerHostTypes.Develop:
                    return "dev-server.example:5055";
                case ServerHostTypes.DevelopZZZ:
                    return "test-server.example:5055";
                case ServerHostTypes.ZLocal:
                    return "203.0.113.10:5055";
            }
            // Reached for any value the switch does not match, such as (ServerHostTypes)9, which
            // gets the same string as Local.
            return "localhost:5055";
        }
    }
}
