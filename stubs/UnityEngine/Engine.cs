// Stand-in for the Unity engine, not the engine: the player loop that the host drives. One call runs
// a frame, one clears the world; scenes are made by builders the host registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal sealed class SceneData
        {
            public string name;
            public bool loaded;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double at)> doomed = new List<(Object, double)>();
        static readonly List<Action> sceneRequests = new List<Action>();
        static SceneData keep = new SceneData { name = "DontDestroyOnLoad", loaded = true };
        static SceneData assets = new SceneData { name = "Assets" };
        static SceneData building;
        static double time, fixedTime;
        static int frame, fixedStep;

        /// <summary>One builder per scene name, as the host registers them.</summary>
        public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();

        internal static SceneData Active => building ?? (scenes.Count > 0 ? scenes[0] : keep);

        /// <summary>Clears the world between runs: objects, scenes, time, input, events and the
        /// in-memory PlayerPrefs (read again from their file).</summary>
        public static void Reset()
        {
            foreach (var g in objects.ToArray()) g.destroyed = true;
            foreach (var g in objects) foreach (var c in g.components) c.destroyed = true;
            objects.Clear(); scenes.Clear(); coroutines.Clear(); doomed.Clear(); sceneRequests.Clear();
            SceneBuilders.Clear();
            keep = new SceneData { name = "DontDestroyOnLoad", loaded = true };
            assets = new SceneData { name = "Assets" };
            building = null;
            time = fixedTime = 0; frame = fixedStep = 0;
            Time.time = Time.deltaTime = 0; Time.timeScale = 1f;
            Input.Clear();
            SceneManager.ClearEvents();
            Application.ClearEvents();
            Physics2D.Clear();
            PlayerPrefs.Forget();
            AudioListener.volume = 1f;
            Screen.SetResolution(1920, 1080, true);
        }

        /// <summary>Builds assets (prefabs): kept outside every scene, they get no messages.</summary>
        public static void BuildAssets(Action build)
        {
            building = assets;
            try { build(); } finally { building = null; }
        }

        /// <summary>Runs one frame of 1/60 s of game time, scaled by Time.timeScale.</summary>
        public static void RunFrame()
        {
            frame++;
            var requests = sceneRequests.ToArray();
            sceneRequests.Clear();
            foreach (var r in requests) r();

            // In this stub every frame lasts exactly 1/60 s of game time times timeScale. Unity
            // instead measures deltaTime from the real frame duration.
            double dt = Time.timeScale / 60.0;
            time += dt;
            Time.time = (float)time;
            Time.deltaTime = (float)dt;

            foreach (var mb in Scripts())
                if (mb.awoken && !mb.started) { mb.started = true; mb.Send("Start"); }

            while (Time.timeScale > 0 && fixedTime + Time.fixedDeltaTime <= time + 1e-9)
            {
                fixedTime += Time.fixedDeltaTime;
                fixedStep++;
                foreach (var mb in Scripts()) if (mb.started) mb.Send("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Resume(c => c.fixedStep > 0 && c.fixedStep <= fixedStep);
            }

            foreach (var mb in Scripts()) if (mb.started) mb.Send("Update");
            Resume(c => c.fixedStep == 0 && c.frame <= frame && c.until <= time);

            foreach (var d in doomed.Where(d => d.at <= time + 1e-9).ToArray())
            {
                doomed.Remove(d);
                // Only GameObjects are destroyed here: a component given to Destroy is dropped
                // from the queue and stays attached. Unity instead removes that component.
                if (d.obj is GameObject g) DestroyNow(g);
            }
            Input.EndFrame();
        }

        /// <summary>One gizmo pass, as the editor's scene view draws.</summary>
        public static void DrawGizmos()
        {
            foreach (var mb in Scripts()) mb.Send("OnDrawGizmos");
        }

        /// <summary>An object of a loaded scene by name, active or not (active ones first).</summary>
        public static GameObject Named(string name)
        {
            var found = objects.Where(g => g.name == name && Root(g).sceneData.loaded).ToArray();
            return found.FirstOrDefault(g => g.activeInHierarchy) ?? found.FirstOrDefault();
        }

        internal static bool Live(GameObject g) => !g.destroyed && g.activeInHierarchy && Root(g).sceneData.loaded;

        internal static GameObject Root(GameObject g)
        {
            var t = g.transform;
            while (t.parent != null) t = t.parent;
            return t.gameObject;
        }

        internal static IEnumerable<T> Find<T>() where T : Object
        {
            foreach (var g in objects.ToArray())
            {
                if (!Live(g)) continue;
                if (g is T t) yield return t;
                foreach (var c in g.components.ToArray()) if (c is T tc) yield return tc;
            }
        }

        static MonoBehaviour[] Scripts() => Find<MonoBehaviour>().ToArray();

        internal static void Register(GameObject g)
        {
            g.sceneData = Active;
            objects.Add(g);
        }

        // Awake for every script of a live tree not awoken yet; deferred while a scene is built.
        internal static void AwakeTree(GameObject g)
        {
            if (building != null || !Live(g)) return;
            foreach (var c in g.components.ToArray())
                if (!c.awoken) { c.awoken = true; (c as MonoBehaviour)?.Send("Awake"); }
            foreach (var child in g.transform.children.ToArray()) AwakeTree(child.gameObject);
        }

        internal static void StopTree(GameObject g)
        {
            foreach (var c in g.components) (c as MonoBehaviour)?.StopAllCoroutines();
            foreach (var child in g.transform.children) StopTree(child.gameObject);
        }

        internal static void KeepOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (g != null) Root(g).sceneData = keep;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj != null) doomed.Add((obj, time + t));
        }

        static void DestroyNow(GameObject g)
        {
            if (g.destroyed) return;
            foreach (var child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
            foreach (var c in g.components.ToArray())
            {
                if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); if (mb.awoken) mb.Send("OnDestroy"); }
                c.destroyed = true;
            }
            g.destroyed = true;
            g.transform.SetParent(null);
            objects.Remove(g);
        }

        internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(original, null, map);
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            AwakeTree(copy);
            return copy;
        }

        static GameObject CloneTree(GameObject from, Transform parent, Dictionary<Object, Object> map)
        {
            var to = new GameObject(from.name) { tag = from.tag, layer = from.layer };
            map[from] = to;
            map[from.transform] = to.transform;
            to.transform.SetParent(parent);
            to.transform.localPos = from.transform.localPos;
            to.transform.localRot = from.transform.localRot;
            to.transform.localScale = from.transform.localScale;
            if (!from.activeSelf) to.SetActive(false);
            foreach (var c in from.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                to.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in from.transform.children) CloneTree(child.gameObject, to.transform, map);
            return to;
        }

        static readonly HashSet<Type> engineTypes = new HashSet<Type> { typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Object) };

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); !engineTypes.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly) continue;
                    var v = f.GetValue(from);
                    if (v is Object o && map.TryGetValue(o, out var mapped)) v = mapped;
                    else if (v is Array a)
                    {
                        var arr = (Array)a.Clone();
                        for (int i = 0; i < arr.Length; i++)
                            if (arr.GetValue(i) is Object e && map.TryGetValue(e, out var m)) arr.SetValue(m, i);
                        v = arr;
                    }
                    f.SetValue(to, v);
                }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            owner.routines.Add(c);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Resume(Func<Coroutine, bool> due)
        {
            coroutines.RemoveAll(c => c.done);
            foreach (var c in coroutines.ToArray())
                if (!c.done && Live(c.owner.gameObject) && due(c)) Step(c);
        }

        // Runs a coroutine up to its next yield; a yielded IEnumerator runs to its end first.
        static void Step(Coroutine c)
        {
            c.frame = 0; c.fixedStep = 0; c.until = 0;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogError(e); c.stack.Clear(); more = false; }
                if (c.done) return;
                if (!more)
                {
                    if (c.stack.Count > 0) c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; c.owner.routines.Remove(c); }
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator inner: c.stack.Push(inner); continue;
                    case WaitForSeconds w: c.until = time + w.seconds - 1e-9; c.frame = frame + 1; return;
                    case WaitForFixedUpdate _: c.fixedStep = fixedStep + 1; return;
                    default: c.frame = frame + 1; return;
                }
            }
        }

        internal static void LoadScene(string name, LoadSceneMode mode)
        {
            if (!SceneBuilders.TryGetValue(name, out var builder))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            sceneRequests.Add(() =>
            {
                if (mode == LoadSceneMode.Single) foreach (var s in scenes.ToArray()) Unload(s);
                var data = new SceneData { name = name, loaded = true };
                scenes.Add(data);
                building = data;
                try { builder(); } finally { building = null; }
                foreach (var g in objects.ToArray()) if (g.sceneData == data && g.transform.parent == null) AwakeTree(g);
                SceneManager.RaiseLoaded(new Scene(data), mode);
            });
        }

        internal static void UnloadScene(string name)
        {
            var data = scenes.FirstOrDefault(s => s.name == name);
            if (data == null) { Debug.LogError($"Scene '{name}' to unload is invalid"); return; }
            sceneRequests.Add(() => Unload(data));
        }

        static void Unload(SceneData data)
        {
            if (!scenes.Remove(data)) return;
            data.loaded = false;
            foreach (var g in objects.ToArray()) if (g.sceneData == data && g.transform.parent == null) DestroyNow(g);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal bool done;
        internal int frame, fixedStep;
        internal double until;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
    }

    public static class Application
    {
        /// <summary>Raised by Quit; the host ends its run on it.</summary>
        public static event Action quitting;
        public static void Quit() => quitting?.Invoke();
        internal static void ClearEvents() => quitting = null;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    /// <summary>
    /// This stub defines only these keys, with its own numbering. Unity's KeyCode has many more
    /// members and different values.
    /// </summary>
    public enum KeyCode { None, Space, A, D, S, Alpha1, Alpha2, Alpha3, Alpha4, BackQuote, Escape, LeftArrow, RightArrow, DownArrow }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>The host presses (true) and releases (false) keys here.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed) held.Remove(key);
        }

        internal static void EndFrame() => down.Clear();
        internal static void Clear() { held.Clear(); down.Clear(); }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>
        /// Only Jump, mapped to Space, exists here, and any other button name gives false. Unity
        /// throws an ArgumentException for a button not set up in the Input Manager.
        /// </summary>
        public static bool GetButtonDown(string button) => button == "Jump" && GetKeyDown(KeyCode.Space);

        /// <summary>
        /// GetAxis returns the raw value here, jumping straight between -1, 0 and 1. Unity smooths
        /// GetAxis over time.
        /// </summary>
        public static float GetAxis(string axis) => GetAxisRaw(axis);

        public static float GetAxisRaw(string axis)
        {
            // Only Horizontal exists here, so any other axis, Vertical included, gives 0. Unity
            // throws for an axis that is not set up, and by default reads Vertical from W, S and
            // the up and down arrows.
            if (axis != "Horizontal") return 0f;
            return (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1f : 0f);
        }
    }
}
