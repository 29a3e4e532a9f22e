// Stand-in for the Unity engine's player loop: frames, messages, Invoke, coroutines, Destroy, scenes and stand-in web servers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameStep = 1f / 30f;
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<(int frame, Action action)> later = new List<(int, Action)>();
        static readonly List<Action> endOfFrame = new List<Action>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly Dictionary<string, Func<string, byte[]>> webServers = new Dictionary<string, Func<string, byte[]>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static (int index, AsyncOperation op)? pendingLoad;
        internal static bool building;
        internal static int frame;
        internal static int activeScene;

        /// <summary>Layer names as the project's settings give them; index 8 is the first user layer.</summary>
        public static readonly string[] layerNames = new string[32];
        /// <summary>Exceptions thrown by the game's code, logged as Unity logs them.</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();
        public static bool quitRequested;
        /// <summary>Raised by Reset, so that stand-ins drop the state they keep for the data folder.</summary>
        internal static event Action OnReset;

        internal sealed class Invocation
        {
            public readonly MonoBehaviour target; public readonly string method; public float time; public readonly float repeat;
            public Invocation(MonoBehaviour target, string method, float time, float repeat) { this.target = target; this.method = method; this.time = time; this.repeat = repeat; }
        }

        public static void AddScene(string name, Action build) => scenes.Add((name, build));
        public static void RegisterWebServer(string host, Func<string, byte[]> serve) => webServers[host] = serve;
        internal static Func<string, byte[]> WebServer(string host) => webServers.TryGetValue(host, out var s) ? s : null;
        internal static void Later(Action action, int frames = 1) => later.Add((frame + frames, action));
        internal static void AtEndOfFrame(Action action) => endOfFrame.Add(action);
        internal static string SceneName(int index) => scenes[index].name;
        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);

        /// <summary>Destroys every object and forgets all scenes' state, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList()) DestroyNow(go);
            objects.Clear(); pendingStart.Clear(); invokes.Clear(); coroutines.Clear(); toDestroy.Clear(); later.Clear(); endOfFrame.Clear();
            exceptions.Clear(); pendingLoad = null; quitRequested = false; Time.time = 0;
            OnReset?.Invoke();
        }

        public static void LoadFirstScene() => Load(0, null);

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 0.0001f && !quitRequested; t += FrameStep) Frame();
        }

        /// <summary>
        /// Unlike Unity's loop, there is no FixedUpdate, LateUpdate, physics or rendering. Each
        /// frame runs Start, Update, Later actions, due Invoke calls, coroutines, end-of-frame
        /// work, deferred destruction and then a requested scene load. Time.time advances by a
        /// fixed 1/30 s.
        /// </summary>
        public static void Frame()
        {
            frame++;
            Time.time += FrameStep;
            foreach (var b in pendingStart.ToList())
            {
                if (!b || b.started || !b.isActiveAndEnabled) continue;
                pendingStart.Remove(b);
                b.started = true;
                Send(b, "Start");
            }
            foreach (var go in objects.ToList())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var b in go.components.OfType<Behaviour>().ToList())
                        if (b.started && b.isActiveAndEnabled) Send(b, "Update");
            foreach (var l in later.Where(l => l.frame <= frame).ToList()) { later.Remove(l); Guard(l.action); }
            foreach (var i in invokes.Where(i => i.time <= Time.time).OrderBy(i => i.time).ToList())
            {
                if (!i.target) { invokes.Remove(i); continue; }
                if (i.repeat < 0) invokes.Remove(i); else i.time += Math.Max(i.repeat, FrameStep);
                if (i.target.gameObject.activeInHierarchy) Send(i.target, i.method);
            }
            foreach (var co in coroutines.ToList())
                if (!co.done && !(co.wait is WaitForEndOfFrame) && co.resumeFrame <= frame && Ready(co)) Step(co);
            foreach (var a in endOfFrame.ToList()) { endOfFrame.Remove(a); Guard(a); }
            foreach (var co in coroutines.ToList())
                if (!co.done && co.wait is WaitForEndOfFrame) Step(co);
            coroutines.RemoveAll(c => c.done);
            foreach (var o in toDestroy.ToList()) DestroyNow(o);
            toDestroy.Clear();
            if (pendingLoad is var (index, op) && (op == null || op.startFrame < frame))
            {
                pendingLoad = null;
                Load(index, op);
            }
        }

        static bool Ready(Coroutine co) => co.wait switch
        {
            WaitForSeconds _ => Time.time >= co.resumeTime - 0.0001f,
            YieldInstruction y => !y.Waiting,
            _ => true,
        };

        internal static void Step(Coroutine co)
        {
            while (true)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Log(e); co.done = true; return; }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = top.Current;
                co.resumeFrame = frame + 1;
                if (co.wait is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
                return;
            }
        }

        internal static void StopCoroutines(GameObject go)
        {
            foreach (var co in coroutines.Where(c => c.owner.gameObject == go)) co.done = true;
        }

        internal static void RequestLoad(int index, AsyncOperation op) => pendingLoad = (index, op);

        static void Load(int index, AsyncOperation op)
        {
            foreach (var go in objects.ToList())
                if (!go.destroyed && go.transform.parent is null && !go.keptOnLoad) DestroyNow(go);
            activeScene = index;
            int first = objects.Count;
            building = true;
            try { scenes[index].build(); }
            finally { building = false; }
            foreach (var go in objects.Skip(first).ToList())
                if (go.transform.parent is null && go.activeInHierarchy) Activate(go, true);
            if (op != null) op.isDone = true;
        }

        internal static Component Attach(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            return c;
        }

        internal static void Wake(Component c)
        {
            if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
            if (c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy && !c.destroyed)
            {
                Send(c, "OnEnable");
                if (!b.started) pendingStart.Add(b);
            }
        }

        /// <summary>Runs the messages of an object whose place in the active hierarchy changed, and of its children.</summary>
        internal static void Activate(GameObject go, bool active)
        {
            if (building) return;
            foreach (var c in go.components.ToList())
            {
                if (active) Wake(c);
                else if (c.awoken && c is Behaviour b && b.enabled) Send(c, "OnDisable");
            }
            if (!active) StopCoroutines(go);
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) Activate(child.gameObject, active);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Activate(go, false);
                Release(go);
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c.awoken && c is Behaviour b && b.isActiveAndEnabled) Send(c, "OnDisable");
                if (c.awoken) Send(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Release(GameObject go)
        {
            foreach (var child in go.transform.children.ToList()) Release(child.gameObject);
            foreach (var c in go.components.ToList())
            {
                if (c.awoken) Send(c, "OnDestroy");
                c.destroyed = true;
            }
            StopCoroutines(go);
            go.destroyed = true;
            objects.Remove(go);
        }

        internal static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            bool wasBuilding = building;
            building = true;
            var copy = new GameObject(source.name) { layer = source.layer };
            building = wasBuilding;
            if (!source.activeSelf) copy.SetActive(false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components.Where(c => !(c is Transform)))
                map[c] = Attach(copy, c.GetType());
            foreach (var child in source.transform.children)
            {
                var childCopy = Clone(child.gameObject, map);
                childCopy.transform.parent = copy.transform;
                childCopy.transform.localPosition = child.localPosition;
            }
            return copy;
        }

        /// <summary>Copies the serialized fields, pointing references inside the copied hierarchy at the copy.</summary>
        internal static void CopyFields(Dictionary<Object, Object> map)
        {
            object Remap(object v)
            {
                if (v is Object o && map.TryGetValue(o, out var m)) return m;
                if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
                {
                    var copy = (Array)a.Clone();
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i)), i);
                    return copy;
                }
                // Any other value, such as a List or an int array, is shared with the original
                // here; Unity's Instantiate gives the clone its own copies of serialized
                // collections.
                return v;
            }
            // The walk stops at MonoBehaviour, so Behaviour's enabled flag is not copied and a
            // disabled component's clone comes out enabled; Unity's Instantiate keeps it disabled.
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                for (var t = pair.Key.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || t.Assembly == typeof(EngineHost).Assembly || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)))
                            f.SetValue(pair.Value, Remap(f.GetValue(pair.Key)));
        }

        /// <summary>Calls a message by name on a component, private methods included; exceptions are logged.</summary>
        internal static void Send(Component c, string name, object arg = null)
        {
            var key = (c.GetType(), name);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = c.GetType(); t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                methods[key] = m;
            }
            if (m == null) return;
            var result = Guard(() => m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }));
            // Here any message that returns an enumerator is run as a coroutine; Unity does this
            // only for Start and some event messages, and it rejects Update as a coroutine.
            if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
        }

        static object Guard(Func<object> call)
        {
            try { return call(); }
            catch (TargetInvocationException e) { Log(e.InnerException); }
            catch (Exception e) { Log(e); }
            return null;
        }
        static void Guard(Action call) => Guard(() => { call(); return null; });

        static void Log(Exception e)
        {
            exceptions.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
    }
}
