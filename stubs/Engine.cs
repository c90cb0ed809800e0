// Stand-in for the Unity engine's player loop (UnityEngine): it runs the scripts' messages, coroutines,
// tweens, physics, destroys and scene loads frame by frame. `Engine` is the stand-in's own API for the
// start program and the tests; Unity has no such class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The frame loop. Step runs one frame; scenes and assets are registered by the start program.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        internal static string activeScene = "";
        internal static int frame;

        static int holdDepth;
        static List<GameObject> held = new List<GameObject>();
        static List<Action> later = new List<Action>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> timedDestroy = new List<KeyValuePair<float, Object>>();
        static string pendingScene;
        static HashSet<KeyCode> keysNext = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static bool Holding
        {
            get { return holdDepth > 0; }
        }

        /// <summary>Registers a scene builder; LoadScene(name) runs it with the scripts' calls held.</summary>
        public static void AddScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>
        /// Registers an asset for Resources.Load. The builder runs at once with calls held; a
        /// GameObject it returns becomes a prefab: outside every scene, with no lifecycle.
        /// </summary>
        public static void AddAsset(string path, Func<Object> build)
        {
            holdDepth++;
            Object asset;
            try
            {
                asset = build();
            }
            finally
            {
                holdDepth--;
            }
            if (asset is GameObject go)
            {
                foreach (var g in Hierarchy(go))
                {
                    g.isAsset = true;
                    live.Remove(g);
                    held.Remove(g);
                }
            }
            assets[path] = asset;
        }

        /// <summary>Holds a key down for the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            keysNext.Add(key);
        }

        /// <summary>Runs the given seconds as frames of 1/30 s.</summary>
        public static void Run(float seconds)
        {
            var frames = Math.Max(1, (int)Math.Round(seconds * 30f));
            for (var i = 0; i < frames; i++)
            {
                Step(1f / 30f);
            }
        }

        /// <summary>One frame: Start, physics, Update, tweens, coroutines, end of frame, destroys, scene loads.</summary>
        public static void Step(float dt)
        {
            frame++;
            Time.frameCount = frame;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            keys = keysNext;
            keysNext = new HashSet<KeyCode>();

            var actions = later;
            later = new List<Action>();
            foreach (var action in actions)
            {
                Guard(action);
            }

            RunStarts();
            // Physics moves forward once per frame by the frame's scaled deltaTime here, whereas
            // Unity steps physics in fixed timesteps that can run zero, one or several times in a
            // frame.
            Physics.Step(Time.deltaTime);
            // Update is the only per-frame message this loop sends: FixedUpdate and LateUpdate are
            // never called in this stub, unlike Unity, which calls FixedUpdate with each physics
            // step and LateUpdate after every Update pass.
            foreach (var b in Behaviours())
            {
                if (b.started && b.enabledCalled && b.gameObject.activeInHierarchy)
                {
                    Send(b, "Update");
                }
            }
            RunStarts();
            DG.Tweening.DOTween.Update(Time.deltaTime);
            RunRoutines(false);
            RunRoutines(true);

            for (var i = timedDestroy.Count - 1; i >= 0; i--)
            {
                if (timedDestroy[i].Key <= Time.time)
                {
                    pendingDestroy.Add(timedDestroy[i].Value);
                    timedDestroy.RemoveAt(i);
                }
            }
            FlushDestroys();
            RunLoads();
        }

        /// <summary>Destroys everything and forgets scenes and assets (tests start from here).</summary>
        public static void Reset()
        {
            Application.isPlaying = false;
            foreach (var go in live.Where(g => g.transform.parent == null).ToList())
            {
                DestroyNow(go);
            }
            live.Clear();
            held.Clear();
            routines.Clear();
            later.Clear();
            pendingDestroy.Clear();
            timedDestroy.Clear();
            loads.Clear();
            scenes.Clear();
            assets.Clear();
            Resources.cache.Clear();
            DG.Tweening.DOTween.tweens.Clear();
            Physics.contacts.Clear();
            keys.Clear();
            keysNext.Clear();
            pendingScene = null;
            activeScene = "";
            Time.time = 0f;
            Time.timeScale = 1f;
            AudioListener.volume = 1f;
            GoogleMobileAds.Api.MobileAds.SetLoadsFail(false);
            GooglePlayGames.PlayGamesPlatform.SetRefuseSignIn(false);
            Application.isPlaying = true;
        }

        internal static void Later(Action action)
        {
            later.Add(action);
        }

        internal static void LoadScene(string name)
        {
            pendingScene = name;
        }

        static void RunLoads()
        {
            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                OpenScene(name, LoadSceneMode.Single);
            }
            while (loads.Count > 0)
            {
                var op = loads[0];
                // In this stub, pending async loads gain a fixed 0.3 of progress each frame,
                // capped at 0.9, whatever the scene holds. In Unity, progress follows the real
                // loading work. Only the first queued load can activate, so a later load waits for
                // every load ahead of it, even one that has reached 0.9.
                if (op.progress < 0.9f)
                {
                    foreach (var o in loads)
                    {
                        o.progress = Math.Min(0.9f, o.progress + 0.3f);
                    }
                    break;
                }
                if (!op.allowSceneActivation)
                {
                    break;
                }
                loads.RemoveAt(0);
                OpenScene(op.sceneName, op.mode);
                op.progress = 1f;
                op.isDone = true;
            }
        }

        static void OpenScene(string name, LoadSceneMode mode)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.Log("Scene '" + name + "' couldn't be loaded: it is not registered");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in live.Where(g => g.transform.parent == null && !g.dontDestroy).ToList())
                {
                    DestroyNow(go);
                }
                activeScene = name;
            }
            Build(build);
        }

        /// <summary>Runs a builder with calls held, then gives each active object Awake and OnEnable in creation order.</summary>
        static void Build(Action build)
        {
            holdDepth++;
            try
            {
                build();
            }
            finally
            {
                holdDepth--;
            }
            if (holdDepth > 0)
            {
                return;
            }
            var created = held;
            held = new List<GameObject>();
            foreach (var go in created)
            {
                if (!go.destroyed && go.activeInHierarchy)
                {
                    Wake(go);
                }
            }
        }

        internal static void Register(GameObject go)
        {
            live.Add(go);
            if (Holding)
            {
                held.Add(go);
            }
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform.children.ToList())
            {
                foreach (var g in Hierarchy(child.gameObject))
                {
                    yield return g;
                }
            }
        }

        static IEnumerable<Behaviour> Behaviours()
        {
            foreach (var go in live.ToList())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var c in go.components.ToList())
                {
                    if (c is Behaviour b && !b.destroyed)
                    {
                        yield return b;
                    }
                }
            }
        }

        static void RunStarts()
        {
            for (var pass = 0; pass < 10; pass++)
            {
                var any = false;
                foreach (var b in Behaviours())
                {
                    if (!b.started && b.enabledCalled)
                    {
                        b.started = true;
                        any = true;
                        Send(b, "Start");
                    }
                }
                if (!any)
                {
                    return;
                }
            }
        }

        /// <summary>Awake (once) and OnEnable for one object's behaviours, unless calls are held.</summary>
        internal static void Wake(GameObject go)
        {
            if (Holding || go.isAsset)
            {
                return;
            }
            foreach (var c in go.components.ToList())
            {
                if (c is Behaviour b)
                {
                    WakeBehaviour(b);
                }
            }
        }

        internal static void WakeBehaviour(Behaviour b)
        {
            if (Holding || b.destroyed || b.go.isAsset || !b.go.activeInHierarchy)
            {
                return;
            }
            if (!b.awakened)
            {
                b.awakened = true;
                Send(b, "Awake");
            }
            if (b.m_Enabled && !b.enabledCalled && !b.destroyed && b.go.activeInHierarchy)
            {
                b.enabledCalled = true;
                Send(b, "OnEnable");
            }
        }

        internal static void SleepBehaviour(Behaviour b)
        {
            if (b.enabledCalled)
            {
                b.enabledCalled = false;
                Send(b, "OnDisable");
            }
            if (b is MonoBehaviour m)
            {
                m.StopAllCoroutines();
            }
        }

        /// <summary>Calls after an object's activeInHierarchy may have changed, over its hierarchy.</summary>
        internal static void ActiveChanged(GameObject root, bool wasActive)
        {
            var nowActive = root.activeInHierarchy;
            if (wasActive == nowActive || root.isAsset)
            {
                return;
            }
            foreach (var go in Hierarchy(root).ToList())
            {
                if (nowActive && go.activeInHierarchy)
                {
                    Wake(go);
                }
                else if (!nowActive && go.activeSelf)
                {
                    foreach (var c in go.components.ToList())
                    {
                        if (c is Behaviour b)
                        {
                            SleepBehaviour(b);
                        }
                    }
                }
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null))
            {
                return;
            }
            if (t > 0f)
            {
                timedDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
            }
            else
            {
                pendingDestroy.Add(obj);
            }
        }

        static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (var obj in list)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                var all = Hierarchy(go).ToList();
                foreach (var g in all)
                {
                    foreach (var c in g.components.ToList())
                    {
                        if (c is Behaviour b)
                        {
                            SleepBehaviour(b);
                        }
                    }
                }
                foreach (var g in all)
                {
                    foreach (var c in g.components.ToList())
                    {
                        if (c is Behaviour b && b.awakened)
                        {
                            Send(b, "OnDestroy");
                        }
                        c.destroyed = true;
                    }
                    g.destroyed = true;
                    live.Remove(g);
                }
                var parent = go.transform.m_Parent;
                if (parent != null)
                {
                    parent.children.Remove(go.transform);
                }
            }
            else if (obj is Component comp && !(obj is Transform))
            {
                if (comp is Behaviour b)
                {
                    SleepBehaviour(b);
                    if (b.awakened)
                    {
                        Send(b, "OnDestroy");
                    }
                }
                comp.destroyed = true;
                comp.go.components.Remove(comp);
            }
            else
            {
                // A Transform ends up here and is only flagged as destroyed, while its object and
                // hierarchy stay live; Unity refuses to destroy a Transform and logs an error
                // instead.
                obj.destroyed = true;
            }
        }

        /// <summary>Sends a message by name (private methods too); an exception is logged, as Unity does.</summary>
        internal static void Send(Behaviour target, string message, params object[] args)
        {
            var method = Find(target.GetType(), message, args.Length);
            if (method == null)
            {
                return;
            }
            Guard(() => method.Invoke(target, args));
        }

        static MethodInfo Find(Type type, string name, int count)
        {
            if (methods.TryGetValue((type, name), out var found))
            {
                return found;
            }
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == count);
                if (found != null)
                {
                    break;
                }
            }
            methods[(type, name)] = found;
            return found;
        }

        internal static bool Guard(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null)
                {
                    e = e.InnerException;
                }
                var at = (e.StackTrace ?? "").Split('\n').FirstOrDefault()?.Trim();
                Debug.Log("Exception: " + e.GetType().Name + ": " + e.Message + " " + at);
                return false;
            }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            Advance(co);
            if (!co.done)
            {
                routines.Add(co);
            }
            return co;
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (var co in routines.ToList())
            {
                if (co.done || co.owner == null || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                var w = co.wait;
                bool ready;
                if (w is WaitForEndOfFrame)
                {
                    ready = endOfFrame;
                }
                else if (endOfFrame)
                {
                    ready = false;
                }
                else if (w is WaitForSeconds)
                {
                    ready = Time.time >= co.resumeAt;
                }
                else if (w is YieldInstruction y)
                {
                    ready = !y.KeepWaiting && co.frameYielded < frame;
                }
                else
                {
                    ready = co.frameYielded < frame;
                }
                if (ready)
                {
                    Advance(co);
                }
            }
            routines.RemoveAll(c => c.done);
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved = false;
                if (!Guard(() => moved = top.MoveNext()))
                {
                    co.done = true;
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                    }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = current;
                co.frameYielded = frame;
                if (current is WaitForSeconds s)
                {
                    co.resumeAt = Time.time + s.seconds;
                }
                return;
            }
        }
    }
}
