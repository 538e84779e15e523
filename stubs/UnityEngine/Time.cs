// Stand-in for UnityEngine.Time (Unity engine API): the clock that EngineLoop advances each frame.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime
        {
            get { return EngineLoop.deltaTime; }
        }

        public static float time
        {
            get { return (float)EngineLoop.time; }
        }

        public static float timeScale
        {
            get { return EngineLoop.timeScale; }
            set { EngineLoop.timeScale = value; }
        }

        public static float unscaledDeltaTime
        {
            get { return EngineLoop.unscaledDeltaTime; }
        }

        public static float unscaledTime
        {
            get { return (float)EngineLoop.unscaledTime; }
        }

        public static int frameCount
        {
            get { return EngineLoop.frameCount; }
        }
    }
}
