// Stand-in for the engine's player loop, with a host API (not in the engine) to load a scene and run
// frames from a program or a test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    public static class Engine
    {
        static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<UnityEngine.Object> pendingDestroy = new List<UnityEngine.Object>();
        static readonly List<Action> later = new List<Action>();
        internal static bool loading;

        public static string DataPath { get; set; } = Path.Combine(Path.GetTempPath(), "standin-data");
        public static string Identifier { get; set; } = "com.example.ninjaarena";
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.Android;
        public static string DeviceId { get; } = "standin-device-0001";
        public static string AdvertisingId { get; } = "standin-ad-0001";
        public static readonly List<string> OpenedUrls = new List<string>();
        public static readonly List<string> Logs = new List<string>();
        public static readonly List<Exception> Errors = new List<Exception>();
        public static NetworkReachability Reachability { get; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        internal static void Register(GameObject go) => scene.Add(go);
        internal static IEnumerable<GameObject> SceneObjects() => scene.ToArray();

        // Unloads everything, clears time and host records, and reads PlayerPrefs again from DataPath.
        public static void Reset()
        {
            foreach (var go in scene.ToArray())
                if (go.transform.parent == null) DestroyNow(go);
            scene.Clear();
            pendingDestroy.Clear();
            later.Clear();
            Scheduler.Reset();
            Time.deltaTime = Time.time = Time.unscaledTime = 0;
            Time.frameCount = 0;
            Debug.logger = new UnityEngine.Logger();
            OpenedUrls.Clear();
            Logs.Clear();
            Errors.Clear();
            loading = false;
            Screen.Reset();
            PlayerPrefs.Reload();
            Periphery.Reset();
            FyberHost.Reset();
            Analytics.Reset();
            FacebookHost.Reset();
            OneSignalHost.Reset();
            SocialHost.Reset();
            ShareHost.Reset();
            CnInputHost.Reset();
        }

        // Objects made between BeginScene and EndScene wake together, in the order they were made,
        // as when the engine loads a scene.
        public static void BeginScene() => loading = true;

        public static void EndScene()
        {
            loading = false;
            foreach (var go in scene.ToArray())
                if (go.activeInHierarchy)
                    foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                        if (!mb.awoken && go.activeInHierarchy) Lifecycle.Wake(mb);
        }

        // Marks an object as an asset (a prefab): it is not in the scene and never wakes; copies are.
        public static GameObject Prefab(GameObject go)
        {
            go.isAsset = true;
            return go;
        }

        internal static void Later(Action action) => later.Add(action);

        public static void Step(float dt = 1 / 60f)
        {
            Time.frameCount++;
            Time.deltaTime = dt;
            Time.time += Time.deltaTime;
            Time.unscaledTime += dt;

            var due = later.ToArray();
            later.Clear();
            foreach (var a in due) Lifecycle.Guard(a);

            // Physics2D.Simulate is called once a frame with that frame's dt, and FixedUpdate is
            // never sent. Unity steps physics and calls FixedUpdate at a fixed timestep, zero or
            // more times a frame.
            Physics2D.Simulate(Time.deltaTime);
            Periphery.Step(dt);

            var behaviours = Live().ToArray();
            foreach (var mb in behaviours)
                if (!mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Lifecycle.Call(mb, "Start");
                }
            foreach (var mb in behaviours)
                if (mb.started && mb.isActiveAndEnabled) Lifecycle.Call(mb, "Update");
            Scheduler.Tick(false);
            foreach (var mb in Live().ToArray())
                if (mb.started && mb.isActiveAndEnabled) Lifecycle.Call(mb, "LateUpdate");
            Scheduler.Tick(true);

            var dead = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (var o in dead) DestroyNow(o);
        }

        public static void Run(float seconds, float dt = 1 / 60f)
        {
            int frames = (int)Math.Round(seconds / dt);
            for (int i = 0; i < frames; i++) Step(dt);
        }

        // The app goes to the background (true) or comes back (false).
        public static void Pause(bool paused)
        {
            foreach (var mb in Live().ToArray())
                if (mb.isActiveAndEnabled) Lifecycle.Call(mb, "OnApplicationPause", paused);
        }

        static IEnumerable<MonoBehaviour> Live() =>
            scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>());

        internal static void Destroy(UnityEngine.Object obj)
        {
            if (obj && !pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        internal static void DestroyNow(UnityEngine.Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.activeFlag) go.SetActive(false);
                foreach (var t in go.transform.SelfAndDescendants().Reverse().ToArray())
                {
                    foreach (var mb in t.gameObject.components.OfType<MonoBehaviour>().ToArray())
                        if (mb.awoken) Lifecycle.Call(mb, "OnDestroy");
                    foreach (var c in t.gameObject.components) c.destroyed = true;
                    t.gameObject.destroyed = true;
                    scene.Remove(t.gameObject);
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component c && !(obj is Transform))
            {
                // A script that woke earlier but whose object is now inactive gets no OnDestroy
                // here, while Unity sends OnDestroy to any script whose object was once active.
                if (c is MonoBehaviour mb && mb.awoken && c.gameObject.activeInHierarchy)
                {
                    if (mb.enabled) Lifecycle.Call(mb, "OnDisable");
                    Lifecycle.Call(mb, "OnDestroy");
                    Scheduler.StopAll(mb);
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }
    }

    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            methods[(type, name)] = m;
            return m;
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Call(MonoBehaviour mb, string name, object arg = null)
        {
            var m = Find(mb.GetType(), name);
            if (m == null || !mb) return;
            object result = null;
            try { result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            // Any message that returns an IEnumerator is started as a coroutine here, Update and
            // LateUpdate included. Unity does this for Start and some event messages but reports
            // an error for Update.
            if (result is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (Engine.loading || mb.awoken) return;
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        internal static List<(GameObject, bool)> Snapshot(Transform root) =>
            root.SelfAndDescendants().Select(t => (t.gameObject, t.gameObject.activeInHierarchy)).ToList();

        internal static void Apply(List<(GameObject go, bool was)> before)
        {
            foreach (var (go, was) in before)
            {
                bool now = go.activeInHierarchy;
                if (now == was || go.destroyed) continue;
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (now != go.activeInHierarchy) break;
                    if (now)
                    {
                        if (!mb.awoken) Wake(mb);
                        else if (mb.enabled && !Engine.loading) Call(mb, "OnEnable");
                    }
                    else if (mb.awoken && mb.enabled) Call(mb, "OnDisable");
                }
                if (!now) Scheduler.StopAll(go);
            }
        }
    }
}
