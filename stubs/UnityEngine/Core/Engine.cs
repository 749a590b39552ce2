// Stand-in for the Unity engine (UnityEngine): the host-driven frame loop, messages, Time and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// Host API: drives frames, resets the scene and sends application events.
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> comps = new List<Component>();
        internal static List<Object> assets = new List<Object>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        private static List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        private static GameObject prefabRoot;
        private static bool clearing;
        /// Raised by Reset after the scene is gone, so stand-ins can drop their own state.
        internal static event Action Resetting;

        /// <summary>
        /// Every frame advances all clocks by this fixed step, unlike Unity, where deltaTime and
        /// unscaledDeltaTime measure the real time the last frame took.
        /// </summary>
        public static float FrameTime = 1f / 30f;
        public static GameObject PrefabRoot
        {
            get
            {
                if (prefabRoot == null)
                {
                    prefabRoot = new GameObject("Prefabs");
                    prefabRoot.active = false;
                }
                return prefabRoot;
            }
        }

        public static void Step()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.unscaledTime += FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            // 2D physics is simulated once per frame with the scaled frame delta, before Start and
            // Update, unlike Unity, which by default steps 2D physics on its fixed timestep as
            // part of FixedUpdate, zero or more times per frame.
            Physics2D.Simulate(Time.deltaTime);
            foreach (Component c in comps.ToArray())
            {
                if (c.live && !c.started && !c.destroyed)
                {
                    c.started = true;
                    Call(c, c.msgs.Start, null);
                }
            }
            Tick(m => m.Update);
            foreach (Coroutine c in routines.ToArray())
            {
                if (!c.done && !(c.wait is WaitForEndOfFrame) && Ready(c)) Resume(c);
            }
            Tick(m => m.LateUpdate);
            Camera.RenderScreen();
            foreach (Coroutine c in routines.ToArray())
            {
                if (!c.done && c.wait is WaitForEndOfFrame) Resume(c);
            }
            routines.RemoveAll(c => c.done);
            for (int i = 0; i < doomed.Count; i++)
            {
                if (doomed[i].Value <= Time.time)
                {
                    Object o = doomed[i].Key;
                    doomed.RemoveAt(i--);
                    DestroyNow(o);
                }
            }
        }
        public static void Run(float seconds)
        {
            for (float end = Time.unscaledTime + seconds - FrameTime / 2; Time.unscaledTime < end;) Step();
        }
        public static void Reset()
        {
            clearing = true;
            foreach (GameObject g in objects.ToArray())
            {
                if (g.transform.par == null) DestroyNow(g);
            }
            clearing = false;
            objects.Clear();
            comps.Clear();
            assets.Clear();
            routines.Clear();
            doomed.Clear();
            prefabRoot = null;
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            if (Resetting != null) Resetting();
        }
        public static void Quit()
        {
            Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }
        public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }
        private static void Broadcast(string msg, object arg)
        {
            foreach (Component c in comps.ToArray()) if (c.live) Send(c, msg, arg);
        }
        private static void Tick(Func<Msgs, MethodInfo> pick)
        {
            foreach (Component c in comps.ToArray())
            {
                MethodInfo m = pick(c.msgs);
                if (m != null && c.live && c.started && !c.destroyed) Call(c, m, null);
            }
        }

        internal static IEnumerable<T> All<T>(bool activeOnly)
        {
            IEnumerable<object> all = typeof(T) == typeof(GameObject) ? objects : comps.Concat<object>(assets);
            return all.Where(o => !((Object)o).destroyed && (!activeOnly || !(o is Component c) || c.go.activeInHierarchy)
                && (!activeOnly || !(o is GameObject g) || g.activeInHierarchy)).OfType<T>();
        }

        internal static bool Send(Component c, string name, object arg) => Call(c, c.msgs.Find(name), arg);
        internal static bool Call(object target, MethodInfo m, object arg)
        {
            if (m == null) return false;
            try
            {
                object r = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        internal static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, c.msgs.Awake, null);
            }
            if (c.On && !c.live && !c.destroyed && c.go.activeInHierarchy) Enable(c, true);
        }
        internal static void Enable(Component c, bool on)
        {
            c.live = on;
            Call(c, on ? c.msgs.OnEnable : c.msgs.OnDisable, null);
        }
        /// Sends the activation messages after a change that may have switched g's activeInHierarchy.
        internal static void Switch(GameObject g, bool was)
        {
            if (g.activeInHierarchy != was) Spread(g, !was);
        }
        private static void Spread(GameObject g, bool on)
        {
            foreach (Component c in g.comps.ToArray())
            {
                if (g.activeInHierarchy != on) return;
                if (on) Wake(c);
                else if (c.live)
                {
                    Enable(c, false);
                }
                if (!on) StopAll(c);
            }
            foreach (Transform k in g.transform.kids.ToArray())
            {
                if (k.go.active) Spread(k.go, on);
            }
        }
        private static void StopAll(Component c)
        {
            foreach (Coroutine r in routines) if (r.owner == c) r.done = true;
        }

        internal static void QueueDestroy(Object o, float t) { doomed.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }
        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                bool was = g.activeInHierarchy;
                g.inert = true;
                if (was) Spread(g, false);
                foreach (Transform k in g.transform.kids.ToArray()) DestroyNow(k.go);
                foreach (Component c in g.comps.ToArray()) Kill(c);
                g.destroyed = true;
                if (clearing) return;
                g.transform.parent?.kids.Remove(g.transform);
                objects.Remove(g);
            }
            else if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
            }
            else if (o is Component c)
            {
                if (c.live) Enable(c, false);
                Kill(c);
                c.go.comps.Remove(c);
            }
            else
            {
                o.destroyed = true;
                assets.Remove(o);
            }
        }
        private static void Kill(Component c)
        {
            StopAll(c);
            if (c.awoken) Call(c, c.msgs.OnDestroy, null);
            c.destroyed = true;
            if (!clearing) comps.Remove(c);
        }

        internal static void Resume(Coroutine c)
        {
            while (true)
            {
                bool more = false;
                try
                {
                    more = !c.done && c.it.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                if (!more)
                {
                    c.done = true;
                    foreach (Coroutine p in routines.ToArray()) if (p.wait == c && !p.done) Resume(p);
                    return;
                }
                object y = c.it.Current;
                c.frame = Time.frameCount;
                c.wait = y;
                if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
                else if (y is IEnumerator ie && !(y is CustomYieldInstruction)) c.wait = c.owner.StartCoroutine(ie);
                if (!(y is Coroutine || y is CustomYieldInstruction || y is IEnumerator) || !Ready(c)) return;
            }
        }
        private static bool Ready(Coroutine c)
        {
            object y = c.wait;
            try
            {
                if (y is Coroutine n) return n.done;
                if (y is CustomYieldInstruction cy) return !cy.keepWaiting;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                c.done = true;
                return false;
            }
            return Time.frameCount > c.frame && (!(y is WaitForSeconds) || Time.time >= c.until - 1e-4f);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale = 1;
    }

    /// The messages a component type answers, found by name on its own type first, then its bases.
    internal sealed class Msgs
    {
        private static readonly Dictionary<Type, Msgs> cache = new Dictionary<Type, Msgs>();
        private readonly Dictionary<string, MethodInfo> found = new Dictionary<string, MethodInfo>();
        private readonly Type type;
        internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy;

        private Msgs(Type t)
        {
            type = t;
            Awake = Find("Awake"); OnEnable = Find("OnEnable"); Start = Find("Start"); Update = Find("Update");
            LateUpdate = Find("LateUpdate"); OnDisable = Find("OnDisable"); OnDestroy = Find("OnDestroy");
        }
        internal static Msgs Of(Type t)
        {
            if (!cache.TryGetValue(t, out Msgs m)) cache[t] = m = new Msgs(t);
            return m;
        }
        internal MethodInfo Find(string name)
        {
            if (found.TryGetValue(name, out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            }
            return found[name] = m;
        }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator it;
        internal bool done;
        internal object wait;
        internal int frame;
        internal float until;
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float end;
        public WaitForSecondsRealtime(float seconds) { end = Time.unscaledTime + seconds; }
        /// <summary>
        /// unscaledTime here only advances by FrameTime on each Step, so this waits a number of
        /// simulated frames, unlike Unity, whose WaitForSecondsRealtime measures wall-clock time.
        /// </summary>
        public override bool keepWaiting => Time.unscaledTime < end;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> f;
        public WaitUntil(Func<bool> predicate) { f = predicate; }
        public override bool keepWaiting => !f();
    }
}
