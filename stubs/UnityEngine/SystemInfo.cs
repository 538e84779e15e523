// Stand-in for UnityEngine.SystemInfo (Unity engine API): facts about the machine from .NET.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
    }
}
