// Stand-in for IngameDebugConsole: skeleton.
namespace IngameDebugConsole { public static class DebugLogConsole { } }
