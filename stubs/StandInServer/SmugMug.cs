// PLACEHOLDER: the SmugMug work writes the SmugMug API stand-in here.
namespace StandInServer
{
    internal static class SmugMug
    {
        public static bool Handle(System.Net.HttpListenerContext ctx, string dataDir) { return false; }
    }
}
