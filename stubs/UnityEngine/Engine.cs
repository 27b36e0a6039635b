// Stand-in of the Unity engine: the player loop that Unity runs (one frame per Step at 60 fps),
// Time, coroutines, Invoke, deferred Destroy, Instantiate's deep copy and SceneManager.
// Engine.Step, Engine.Reset and SceneManager.RegisterScene are the host's only entry points here.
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
        public const float FrameTime = 1f / 60f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> registered = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        private static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        public static int frameCount { get; private set; }

        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float due, rate;
            public bool cancelled;
        }

        /// <summary>Destroys every object and clears the loop, time and input: a fresh engine.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList()) DestroyNow(go);
            objects.Clear(); registered.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
            Time.Reset();
            Input.EndFrame();
            Physics.Reset();
            SceneManager.Reset();
            frameCount = 0;
        }

        /// <summary>Runs one frame in Unity's order.</summary>
        public static void Step()
        {
            SceneManager.LoadPending();
            Time.Advance();
            RunStarts();
            // The physics step runs once every frame; Unity runs fixed steps on their own
            // interval, zero or more per frame.
            Physics.Step();
            foreach (var mb in Live()) Call(mb, "Update");
            RunCoroutines();
            RunInvokes();
            foreach (var anim in registered.OfType<Animator>().ToList())
                if (anim && anim.enabled && anim.gameObject.activeInHierarchy) anim.Step(Time.deltaTime);
            foreach (var mb in Live()) Call(mb, "LateUpdate");
            RunDestroys();
            Input.EndFrame();
            frameCount++;
        }

        private static IEnumerable<MonoBehaviour> Live() =>
            registered.OfType<MonoBehaviour>().Where(mb => mb && mb.started && mb.enabled && mb.gameObject.activeInHierarchy).ToList();

        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var mb in registered.OfType<MonoBehaviour>().ToList())
                {
                    if (!mb || mb.started || !mb.awoken || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                    mb.started = true;
                    any = true;
                    if (Call(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine);
                }
            }
        }

        internal static void Register(Component c) => registered.Add(c);

        internal static void Awaken(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.awoken) return;
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToList())
            {
                if (c is MonoBehaviour mb && !mb.awoken) Awaken(mb);
                else if (c is MonoBehaviour on && on.enabled) Call(on, "OnEnable");
            }
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (c.awoken && c.enabled) Call(c, "OnDisable");
                foreach (var co in coroutines.Where(co => co.owner == c)) co.done = true;
            }
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        /// <summary>Calls a message method found by name, private ones and base classes' included.</summary>
        internal static object Call(MonoBehaviour mb, string name, object arg = null)
        {
            if (!methods.TryGetValue((mb.GetType(), name), out var method))
            {
                for (var t = mb.GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1)
                        .OrderByDescending(m => arg == null ? -m.GetParameters().Length : m.GetParameters().Length)
                        .FirstOrDefault();
                methods[(mb.GetType(), name)] = method;
            }
            if (method == null) return null;
            try
            {
                var parameters = method.GetParameters();
                if (parameters.Length == 0) return method.Invoke(mb, null);
                var type = parameters[0].ParameterType;
                return method.Invoke(mb, new[] { arg ?? (type.IsValueType ? Activator.CreateInstance(type) : null) });
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        // Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            // A coroutine on an inactive object is dropped without a message; Unity also refuses
            // it but logs an error.
            if (!owner.gameObject.activeInHierarchy) { c.done = true; return c; }
            coroutines.Add(c);
            Resume(c);
            return c;
        }

        private static void Resume(Coroutine c)
        {
            if (!c.routine.MoveNext()) { c.done = true; return; }
            c.wait = c.routine.Current;
            c.waitFrame = frameCount;
            if (c.wait is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
            else if (c.wait is WaitForSecondsRealtime r) c.resumeAt = Time.realtimeSinceStartup + r.seconds;
        }

        private static bool Ready(Coroutine c)
        {
            if (c.waitFrame == frameCount) return false;
            switch (c.wait)
            {
                case WaitForSeconds _: return Time.time >= c.resumeAt;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= c.resumeAt;
                case WaitUntil u: return u.predicate();
                case Coroutine inner: return inner.done;
                // Any other yielded value resumes on the next frame, a nested IEnumerator
                // included; Unity runs a yielded IEnumerator as a nested coroutine and waits for
                // it to finish.
                default: return true;
            }
        }

        private static void RunCoroutines()
        {
            foreach (var c in coroutines.ToList())
            {
                if (!c.done && !c.owner) c.done = true;
                if (!c.done && Ready(c)) Resume(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        private static void RunInvokes()
        {
            foreach (var i in invokes.ToList())
            {
                if (i.cancelled || !i.owner) { i.cancelled = true; continue; }
                if (Time.time < i.due) continue;
                if (i.rate < 0) i.cancelled = true;
                else i.due += i.rate;
                Call(i.owner, i.method);
            }
            invokes.RemoveAll(i => i.cancelled);
        }

        // Destroy
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj) destroys.Add((obj, Time.time + delay));
        }

        private static void RunDestroys()
        {
            foreach (var d in destroys.Where(d => d.time <= Time.time).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyComponent(c);
                go.transform.parentTransform?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
            c.destroyed = true;
            registered.Remove(c);
        }

        // Instantiate: a deep copy of the hierarchy whose references inside it point at the copies.
        internal static Object Clone(Object original, Vector3? position = null, Quaternion? rotation = null)
        {
            if (original is ScriptableObject so)
            {
                var copy = (Object)Activator.CreateInstance(so.GetType());
                // Fields are copied by reference, so a list field is shared with the original;
                // Unity copies serialized data, giving the clone its own list.
                CopyFields(so, copy, typeof(Object), o => o);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(source, null, map);
            root.name = source.name + "(Clone)";
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                // Only references to Objects inside the copied hierarchy are remapped; other
                // reference fields, lists included, stay shared with the original, which is why
                // Animator and Renderer renew theirs in OnCloned, while Unity's serialized copy
                // gives each clone its own.
                CopyFields(pair.Key, pair.Value, typeof(Component), o => o is Object u && map.TryGetValue(u, out var m) ? m : o);
                ((Component)pair.Value).OnCloned();
            }
            if (root.activeInHierarchy) Activate(root);
            return original is GameObject ? root : map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.active = source.activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            if (parent != null) { go.transform.parentTransform = parent; parent.children.Add(go.transform); }
            foreach (var c in source.components.Skip(1).Where(c => !c.destroyed))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy.go = go;
                go.components.Add(copy);
                Register(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        private static void CopyFields(object from, object to, Type stopAt, Func<object, object> remap)
        {
            for (var t = from.GetType(); t != null && t != stopAt; t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour) || t == typeof(Behaviour)) continue;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(to, remap(f.GetValue(from)));
            }
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Same as deltaTime; Unity's is smoothed over recent frames, though with fixed frames here
        /// the two would agree.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1;

        internal static void Advance()
        {
            // Every frame lasts exactly 1/60 s, and realtimeSinceStartup advances by the same step
            // rather than by the clock; Unity measures each frame, so its deltaTime varies.
            unscaledDeltaTime = Engine.FrameTime;
            deltaTime = Engine.FrameTime * timeScale;
            time += deltaTime;
            realtimeSinceStartup += unscaledDeltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0;
            timeScale = 1;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int waitFrame;
        internal float resumeAt;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, (int index, Action build)> scenes = new Dictionary<string, (int, Action)>();
        private static Scene active = new Scene { name = "", buildIndex = -1 };
        private static Scene? pending;

        /// <summary>Told of every scene loaded, after its objects are built.</summary>
        public static event Action<Scene> sceneLoaded;

        /// <summary>Host: a scene that LoadScene can reach by name or build index.</summary>
        public static void RegisterScene(string name, int buildIndex, Action build) => scenes[name] = (buildIndex, build);

        public static Scene GetActiveScene() => active;

        /// <summary>
        /// A name never registered still loads: every root object not kept on load is destroyed and
        /// nothing is built, where Unity logs an error and keeps the current scene.
        /// </summary>
        public static void LoadScene(string sceneName) =>
            pending = new Scene { name = sceneName, buildIndex = scenes.TryGetValue(sceneName, out var s) ? s.index : -1 };

        public static void LoadScene(int sceneBuildIndex) =>
            pending = new Scene { name = scenes.FirstOrDefault(s => s.Value.index == sceneBuildIndex).Key ?? "", buildIndex = sceneBuildIndex };

        internal static void LoadPending()
        {
            if (pending == null) return;
            active = pending.Value;
            pending = null;
            foreach (var go in Engine.objects.Where(o => o.transform.parent == null && !o.keepOnLoad).ToList())
                Engine.DestroyNow(go);
            if (scenes.TryGetValue(active.name, out var s)) s.build();
            sceneLoaded?.Invoke(active);
        }

        internal static void Reset()
        {
            active = new Scene { name = "", buildIndex = -1 };
            pending = null;
        }
    }
}
