// Stand-in for Steamworks.NET (Steam service): skeleton.
namespace Steamworks { public static class SteamAPI { } }
