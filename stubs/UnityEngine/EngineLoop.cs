// Stand-in for Unity's player loop (engine runtime): lifecycle messages, frames on a fixed frame time, deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs the scene one frame at a time: Start, Update, coroutines, tickers (DOTween, UniTask), LateUpdate,
    /// end-of-frame coroutines, then the objects destroyed during the frame.
    /// </summary>
    public static class EngineLoop
    {
        private const float DefaultFrameTime = 1f / 60f;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Func<bool>> tickers = new List<Func<bool>>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly HashSet<Object> pendingSet = new HashSet<Object>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> messageCache =
            new Dictionary<(Type, string, int), MethodInfo>();

        private static bool inStep;
        private static bool quitRequested;
        private static readonly LoopContext context = new LoopContext();

        // Clock, kept in double so long runs do not drift.
        internal static double time;
        internal static double unscaledTime;
        internal static int frameCount;
        internal static float deltaTime = DefaultFrameTime;
        internal static float unscaledDeltaTime = DefaultFrameTime;
        internal static float timeScale = 1f;

        /// <summary>Seconds per frame (default 1/60).</summary>
        public static float FrameTime = DefaultFrameTime;

        /// <summary>True after Quit() ran (Application.Quit asks for it at the end of the frame).</summary>
        public static bool HasQuit { get; private set; }

        // ---- the frame ----

        public static void Step()
        {
            if (inStep)
            {
                return;
            }
            inStep = true;
            System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                frameCount++;
                // Each frame advances by the fixed FrameTime rather than measured time, unlike
                // Unity, where deltaTime is the real time since the last frame, scaled by
                // timeScale.
                unscaledDeltaTime = FrameTime;
                deltaTime = FrameTime * timeScale;
                unscaledTime += unscaledDeltaTime;
                time += deltaTime;

                MonoBehaviour[] snap = behaviours.ToArray();
                foreach (MonoBehaviour mb in snap)
                {
                    if (mb.live && !mb.started && !mb.destroyed)
                    {
                        mb.started = true;
                        Send(mb, "Start");
                    }
                }
                // Only Start, Update and LateUpdate are sent each frame here. This stub has no
                // FixedUpdate or physics callbacks, which Unity's player loop calls.
                SendToStarted(snap, "Update");

                Coroutines.RunFrame();

                Func<bool>[] ticks = tickers.ToArray();
                foreach (Func<bool> tick in ticks)
                {
                    bool keep = true;
                    try
                    {
                        keep = tick();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    if (!keep)
                    {
                        tickers.Remove(tick);
                    }
                }
                context.RunPosted();

                SendToStarted(snap, "LateUpdate");

                Coroutines.RunEndOfFrame();
                ProcessDestroys();
            }
            finally
            {
                inStep = false;
            }
            if (quitRequested)
            {
                Quit();
            }
        }

        private static void SendToStarted(MonoBehaviour[] snap, string message)
        {
            foreach (MonoBehaviour mb in snap)
            {
                if (mb.live && mb.started && !mb.destroyed)
                {
                    Send(mb, message);
                }
            }
        }

        /// <summary>Steps frames until that many seconds of unscaled time have passed.</summary>
        public static void Run(float seconds)
        {
            double end = unscaledTime + seconds - FrameTime * 0.001;
            while (unscaledTime < end && !HasQuit)
            {
                Step();
            }
        }

        /// <summary>Called once a frame after coroutines and before LateUpdate; return false to be removed.</summary>
        public static void AddTicker(Func<bool> tick)
        {
            if (tick != null)
            {
                tickers.Add(tick);
            }
        }

        /// <summary>OnApplicationQuit on all live behaviours, then every object is destroyed (OnDisable, OnDestroy).</summary>
        public static void Quit()
        {
            quitRequested = false;
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.live && !mb.destroyed)
                {
                    Send(mb, "OnApplicationQuit");
                }
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && ReferenceEquals(go._transform._parent, null))
                {
                    DestroyNow(go);
                }
            }
            ProcessDestroys();
            PlayerPrefs.Save();
            tickers.Clear();
            Coroutines.Clear();
            objects.Clear();
            behaviours.Clear();
            HasQuit = true;
        }

        /// <summary>
        /// For tests and the host: drops every object, ticker and coroutine without messages, Time back to 0,
        /// timeScale 1, FrameTime 1/60; loaded assets and unsaved PlayerPrefs are forgotten (reloaded from disk).
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            behaviours.Clear();
            tickers.Clear();
            pendingDestroy.Clear();
            pendingSet.Clear();
            Coroutines.Clear();
            Resources.ClearCache();
            PlayerPrefs.Forget();
            time = 0;
            unscaledTime = 0;
            frameCount = 0;
            FrameTime = DefaultFrameTime;
            deltaTime = DefaultFrameTime;
            unscaledDeltaTime = DefaultFrameTime;
            timeScale = 1f;
            HasQuit = false;
            quitRequested = false;
            inStep = false;
            context.Clear();
            System.Threading.SynchronizationContext.SetSynchronizationContext(context);
        }

        /// <summary>
        /// The loop thread's synchronization context: what async void methods post (continuations, exceptions)
        /// runs in the next frame, and an exception is logged, as in Unity.
        /// </summary>
        private sealed class LoopContext : System.Threading.SynchronizationContext
        {
            private readonly List<KeyValuePair<System.Threading.SendOrPostCallback, object>> posted =
                new List<KeyValuePair<System.Threading.SendOrPostCallback, object>>();

            public override void Post(System.Threading.SendOrPostCallback d, object state)
            {
                lock (posted)
                {
                    posted.Add(new KeyValuePair<System.Threading.SendOrPostCallback, object>(d, state));
                }
            }

            public override void Send(System.Threading.SendOrPostCallback d, object state)
            {
                d(state);
            }

            public void RunPosted()
            {
                KeyValuePair<System.Threading.SendOrPostCallback, object>[] run;
                lock (posted)
                {
                    run = posted.ToArray();
                    posted.Clear();
                }
                foreach (var item in run)
                {
                    try
                    {
                        item.Key(item.Value);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }

            public void Clear()
            {
                lock (posted)
                {
                    posted.Clear();
                }
            }
        }

        /// <summary>For the host and tests: sends a message (e.g. "OnMouseDown") to the live behaviours of one object.</summary>
        public static void SendMessage(GameObject target, string methodName, params object[] args)
        {
            foreach (Component c in target.components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null && mb.live && !mb.destroyed)
                {
                    // A receiver is found only when its parameter count equals the argument count.
                    // Unity's SendMessage also calls a method with no parameters and drops the
                    // value, but such a method is not found here.
                    Send(mb, methodName, args);
                }
            }
        }

        internal static void RequestQuit()
        {
            quitRequested = true;
        }

        // ---- registry ----

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void RegisterBehaviour(MonoBehaviour mb)
        {
            behaviours.Add(mb);
        }

        internal static IEnumerable<Object> FindLive(Type type)
        {
            bool wantObject = typeof(GameObject).IsAssignableFrom(type);
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (wantObject)
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        // ---- lifecycle ----

        internal static void Activate(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb._gameObject.activeInHierarchy)
            {
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
                if (mb.destroyed || !mb._gameObject.activeInHierarchy)
                {
                    return;
                }
            }
            Enable(mb);
        }

        // The object goes inactive or is destroyed: its coroutines stop too.
        private static void Deactivate(MonoBehaviour mb)
        {
            Coroutines.StopAll(mb);
            Disable(mb);
        }

        // Only the behaviour is switched: its coroutines go on.
        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.awoken || !mb._gameObject.activeInHierarchy)
            {
                return;
            }
            if (mb._enabled)
            {
                Enable(mb);
            }
            else
            {
                Disable(mb);
            }
        }

        private static void Enable(MonoBehaviour mb)
        {
            if (mb._enabled && !mb.live)
            {
                mb.live = true;
                Send(mb, "OnEnable");
            }
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (mb.live)
            {
                mb.live = false;
                Send(mb, "OnDisable");
            }
        }

        // The active-in-hierarchy state of go (and so of its active descendants) became 'now'.
        internal static void HierarchyActiveChanged(GameObject go, bool now)
        {
            foreach (Component c in go.components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed)
                {
                    continue;
                }
                if (now)
                {
                    Activate(mb);
                }
                else
                {
                    Deactivate(mb);
                }
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                GameObject cg = child._gameObject;
                if (cg._activeSelf && !cg.destroyed)
                {
                    HierarchyActiveChanged(cg, now);
                }
            }
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj)
        {
            if (pendingSet.Add(obj))
            {
                pendingDestroy.Add(obj);
            }
        }

        // Objects are only destroyed here (or by Quit and Reset, which empty the lists), so the lists are swept
        // only after a batch.
        private static void ProcessDestroys()
        {
            if (pendingDestroy.Count == 0)
            {
                return;
            }
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                pendingSet.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        private static void DestroyNow(Object o)
        {
            if (o.destroyed)
            {
                return;
            }
            var go = o as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            var t = o as Transform;
            if (t != null)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            var c = o as Component;
            if (c != null)
            {
                var mb = c as MonoBehaviour;
                if (mb != null)
                {
                    Deactivate(mb);
                    if (mb.awoken)
                    {
                        Send(mb, "OnDestroy");
                    }
                }
                c.destroyed = true;
                if (!ReferenceEquals(c._gameObject, null))
                {
                    c._gameObject.components.Remove(c);
                }
                DestroyOwnedPlaceholders(c);
                return;
            }
            o.destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        Deactivate(mb);
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null && mb.awoken && !mb.destroyed)
                    {
                        Send(mb, "OnDestroy");
                    }
                }
            }
            Transform p = go._transform._parent;
            if (!ReferenceEquals(p, null))
            {
                p._children.Remove(go._transform);
                go._transform._parent = null;
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components)
                {
                    c.destroyed = true;
                }
                g.destroyed = true;
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components)
                {
                    DestroyOwnedPlaceholders(c);
                }
            }
        }

        // Blank objects made for a component's fields go with it (they stand for its prefab's insides).
        private static void DestroyOwnedPlaceholders(Component c)
        {
            foreach (GameObject p in c.ownedPlaceholders)
            {
                if (!p.destroyed)
                {
                    ScheduleDestroy(p);
                }
            }
            c.ownedPlaceholders.Clear();
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go._transform._children)
            {
                Collect(child._gameObject, all);
            }
        }

        // ---- messages (found by name, any visibility, the most derived declaration) ----

        internal static void Send(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMessage(mb.GetType(), name, args == null ? 0 : args.Length, typeof(MonoBehaviour));
            if (m == null)
            {
                return;
            }
            object result = Invoke(mb, m, args);
            // Any message whose method returns an enumerator is started as a coroutine here. In
            // Unity, Update and the other per-frame messages cannot be coroutines.
            var routine = result as IEnumerator;
            if (routine != null && !mb.destroyed)
            {
                mb.StartCoroutine(routine);
            }
        }

        internal static void SendToScriptable(ScriptableObject so, string name)
        {
            MethodInfo m = FindMessage(so.GetType(), name, 0, typeof(ScriptableObject));
            if (m != null)
            {
                Invoke(so, m, null);
            }
        }

        private static object Invoke(Object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args != null && args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
            }
            return null;
        }

        private static MethodInfo FindMessage(Type type, string name, int argc, Type stopAt)
        {
            var key = (type, name, argc);
            MethodInfo found;
            if (messageCache.TryGetValue(key, out found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type k = type; k != null && k != stopAt && k != typeof(Object); k = k.BaseType)
            {
                foreach (MethodInfo m in k.GetMethods(flags))
                {
                    if (m.Name == name && !m.IsAbstract && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            messageCache[key] = found;
            return found;
        }
    }
}
