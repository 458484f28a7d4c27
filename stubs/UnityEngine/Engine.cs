// Stand-in for the Unity engine (UnityEngine): the frame loop on simulated time (Engine, the driver for the player and tests), Time, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float frameTime = 1f / 60f;
        public static event Action onFrame;

        static readonly List<GameObject> all = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<(Object obj, double due)> pendingDestroy = new List<(Object, double)>();
        static string pendingScene;
        static Vector2? tap;
        static bool inStep;
        internal static bool building;

        class Invocation { public MonoBehaviour owner; public string method; public double due; public float repeat; }

        public static IReadOnlyList<GameObject> objects => all.Where(g => g.inScene).ToList();

        internal static void Register(GameObject go) => all.Add(go);

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        // A GameObject outside the scene, like a prefab asset: it and the children put under it never wake,
        // update or get found, and survive scene loads; Instantiate copies it into the scene.
        public static GameObject CreatePrefab(string name) => new GameObject(name, true);

        public static void LoadScene(string name)
        {
            if (inStep) pendingScene = name; else DoLoad(name);
        }

        // SceneManager.LoadScene: always at the end of the next frame, so no caller's loop or handler loses its objects midway.
        internal static void RequestLoad(string name) => pendingScene = name;

        static void DoLoad(string name)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (var go in all.ToList())
                if (go.inScene && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            int first = all.Count;
            building = true;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { building = false; }
            foreach (var go in all.Skip(first).ToList())
                if (go.inScene && go.activeInHierarchy) WakeObject(go);
        }

        public static void Step()
        {
            inStep = true;
            try
            {
                Time.Advance();
                Input.BeginFrame();
                if (tap is Vector2 p) { tap = null; SendMouseDown(p); }
                var live = objects;
                foreach (var mb in Behaviours(live)) if (!mb.started) { mb.started = true; Send(mb, "Start"); }
                foreach (var mb in Behaviours(live)) if (mb.started) Send(mb, "Update");
                RunCoroutines();
                RunInvokes();
                // Physics steps here after Update, coroutines and invokes, once per frame; Unity
                // runs its physics step before Update, on a fixed timestep.
                Physics2D.Step();
                try { onFrame?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
                RunDestroys();
            }
            finally { inStep = false; }
            if (pendingScene != null) { var s = pendingScene; pendingScene = null; DoLoad(s); }
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Ceiling(seconds / frameTime - 1e-4);
            for (int i = 0; i < n; i++) Step();
        }

        public static void Tap(Vector2 worldPoint)
        {
            Input.Press(Camera.main.WorldToScreenPoint(worldPoint));
            tap = worldPoint;
            Step();
        }

        static void SendMouseDown(Vector2 p)
        {
            // Every active object whose enabled box contains the point gets OnMouseDown, even when
            // boxes overlap; Unity raycasts from the mouse and sends it only to the collider that
            // is hit first.
            foreach (var go in objects)
            {
                if (!go.activeInHierarchy) continue;
                var box = go.GetComponent<BoxCollider2D>();
                if (box == null || !box.enabled || !box.bounds.Contains(new Vector3(p.x, p.y, box.bounds.center.z))) continue;
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToList()) Send(mb, "OnMouseDown");
            }
        }

        public static void Reset()
        {
            foreach (var go in all) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            all.Clear(); scenes.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear();
            pendingScene = null; tap = null; building = false;
            Time.Reset(); Input.Reset(); PlayerPrefs.Drop(); Physics2D.Reset();
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type t, string name, int args)
        {
            var key = (t, name, args);
            if (methodCache.TryGetValue(key, out var m)) return m;
            for (var ty = t; ty != null && m == null; ty = ty.BaseType)
                m = ty.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                      .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
            return methodCache[key] = m;
        }

        internal static void Send(MonoBehaviour mb, string name, params object[] args)
        {
            var m = FindMethod(mb.GetType(), name, args.Length);
            if (m == null) return;
            try
            {
                var r = m.Invoke(mb, args.Length == 0 ? null : args);
                if (r is IEnumerator e) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static IEnumerable<MonoBehaviour> Behaviours(IEnumerable<GameObject> gos) =>
            gos.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList().Select(mb => (g, mb)))
               .Where(p => !p.mb.destroyed && p.g.inScene && p.g.activeInHierarchy && p.mb.enabled && p.mb.awoken).Select(p => p.mb);

        internal static void Wake(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            Send(mb, "Awake");
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        static IEnumerable<GameObject> ActiveSubtree(GameObject go)
        {
            if (!go.activeSelf) yield break;
            yield return go;
            foreach (var c in go.transform.children.ToList())
                foreach (var d in ActiveSubtree(c.gameObject)) yield return d;
        }

        static void WakeObject(GameObject root)
        {
            foreach (var g in ActiveSubtree(root).ToList())
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToList()) Wake(mb);
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            if (!go.inScene || building) return;
            if (nowActive) { WakeObject(go); return; }
            foreach (var g in ActiveSubtree(go).ToList())
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (mb.awoken && mb.enabled) Send(mb, "OnDisable");
                    StopCoroutines(mb);
                }
        }

        // ---- instantiate ----
        internal static T Clone<T>(T original, Transform parent, Vector3? pos, Quaternion? rot) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            // A ScriptableObject is copied with MemberwiseClone, so its lists, arrays and other
            // reference fields stay shared with the original; Unity's Instantiate copies
            // serialized fields into a new instance.
            if (original is ScriptableObject) return (T)memberwise.Invoke(original, null);
            var srcGo = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            bool wasBuilding = building;
            building = true;
            GameObject root;
            try { root = CloneTree(srcGo, map); }
            finally { building = wasBuilding; }
            root.name = srcGo.name + "(Clone)";
            foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform))) RemapFields(c, map);
            root.transform.SetParent(parent, false);
            if (pos.HasValue) root.transform.position = pos.Value; else if (parent == null) root.transform.position = srcGo.transform.position;
            if (rot.HasValue) root.transform.rotation = rot.Value; else if (parent == null) root.transform.rotation = srcGo.transform.rotation;
            if (root.inScene && root.activeInHierarchy && !building) WakeObject(root);
            return (T)map[original];
        }

        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            if (!src.activeSelf) go.SetActive(false);
            map[src] = go;
            var t = go.transform;
            t.localPosition = src.transform.localPosition; t.localRotation = src.transform.localRotation; t.localScale = src.transform.localScale;
            map[src.transform] = t;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                // MemberwiseClone copies every field, private and non-serialized ones included;
                // Unity gives such fields their initial values on the copy and copies only
                // serialized data.
                var copy = (Component)memberwise.Invoke(c, null);
                copy.go = go;
                if (copy is MonoBehaviour mb) { mb.awoken = false; mb.started = false; }
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var ch in src.transform.children.ToList())
                CloneTree(ch.gameObject, map).transform.SetParent(t, false);
            return go;
        }

        static void RemapFields(object target, Dictionary<Object, Object> map)
        {
            for (var ty = target.GetType(); ty != null && ty != typeof(Component); ty = ty.BaseType)
                foreach (var f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.FieldType.IsPrimitive || f.FieldType == typeof(string)) continue;
                    var v = f.GetValue(target);
                    if (v == null) continue;
                    var nv = CopyValue(v, map, 0);
                    if (!ReferenceEquals(nv, v)) f.SetValue(target, nv);
                }
        }

        // Object references inside the copied tree point to the copies; lists and arrays are copied.
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
            if (depth > 8) return v;
            if (v is Array a)
            {
                var na = (Array)a.Clone();
                for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(na.GetValue(i), map, depth + 1), i);
                return na;
            }
            var t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(e == null ? null : CopyValue(e, map, depth + 1));
                return nl;
            }
            // Any other reference, such as a plain nested class instance, stays shared between the
            // original and the copy; Unity gives serializable nested objects their own copies.
            return v;
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float t) => pendingDestroy.Add((obj, Time.timeDouble + t));

        static void RunDestroys()
        {
            var due = pendingDestroy.Where(p => p.due <= Time.timeDouble + 1e-6).ToList();
            pendingDestroy.RemoveAll(p => p.due <= Time.timeDouble + 1e-6);
            foreach (var p in due) if (!p.obj.destroyed) DestroyNow(p.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            // A Transform passed here is ignored without any message, while Unity logs an error
            // that destroying the transform component is not allowed.
            if (obj is GameObject go)
            {
                var tree = new List<GameObject>();
                void Collect(GameObject g) { tree.Add(g); foreach (var c in g.transform.children) Collect(c.gameObject); }
                Collect(go);
                foreach (var g in tree)
                {
                    bool active = g.inScene && g.activeInHierarchy;
                    foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
                        if (mb.awoken && !mb.destroyed)
                        {
                            if (active && mb.enabled) Send(mb, "OnDisable");
                            Send(mb, "OnDestroy");
                        }
                }
                go.transform._parent?.children.Remove(go.transform);
                go.transform._parent = null;
                foreach (var g in tree) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
                all.RemoveAll(g => g.destroyed);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    if (mb.enabled && c.gameObject.activeInHierarchy) Send(mb, "OnDisable");
                    Send(mb, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else if (!(obj is Transform)) obj.destroyed = true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines) if (ReferenceEquals(c.owner, owner)) c.done = true;
        }

        static void Advance(Coroutine co)
        {
            co.wait = null; co.lastFrame = Time.frameCount;
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is WaitForSeconds w) co.resumeAt = Time.timeDouble + w.seconds;
                co.wait = y;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            if (Time.frameCount <= co.lastFrame) return false;
            switch (co.wait)
            {
                case WaitForSeconds _: return Time.timeDouble >= co.resumeAt - 1e-6;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                bool ready;
                try { ready = Ready(co); } catch (Exception e) { Debug.LogException(e); co.done = true; continue; }
                if (ready) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            invokes.Add(new Invocation { owner = owner, method = method, due = Time.timeDouble + time, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToList())
            {
                if (!invokes.Contains(inv)) continue;
                if (inv.owner == null) { invokes.Remove(inv); continue; }
                if (Time.timeDouble < inv.due - 1e-6) continue;
                if (inv.repeat > 0) inv.due += inv.repeat; else invokes.Remove(inv);
                Send(inv.owner, inv.method);
            }
        }
    }

    public static class Time
    {
        internal static double timeDouble, unscaledTimeDouble;
        public static float time => (float)timeDouble;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1;
        internal static int frameCount;

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = Engine.frameTime;
            // Every frame lasts exactly frameTime, so deltaTime and unscaledDeltaTime never vary;
            // in Unity they follow the real time each frame takes.
            deltaTime = Engine.frameTime * timeScale;
            unscaledTimeDouble += Engine.frameTime;
            timeDouble += (double)Engine.frameTime * timeScale;
        }
        internal static void Reset() { timeDouble = unscaledTimeDouble = 0; deltaTime = unscaledDeltaTime = 0; timeScale = 1; frameCount = 0; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double resumeAt;
        internal int lastFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class AsyncOperation : YieldInstruction
    {
        public abstract bool isDone { get; }
    }
}
