// The engine stand-in's own loop (not a Unity API): it keeps the live objects, calls the
// MonoBehaviour messages in Unity's order, runs coroutines and Invoke timers, destroys at the end
// of a frame, copies hierarchies for Instantiate, and fills unassigned serialized references when a
// scene is built or a placeholder prefab is copied. The start (player/) and the tests drive it.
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
        public const float FrameStep = 1f / 30f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly HashSet<Component> awoken = new HashSet<Component>();
        static readonly HashSet<Component> started = new HashSet<Component>();
        static readonly HashSet<Component> enabledCalled = new HashSet<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(float at, Action action)> timers = new List<(float, Action)>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        static int building;
        static readonly List<Component> pendingAwake = new List<Component>();

        class InvokeEntry
        {
            public MonoBehaviour Target;
            public string Method;
            public float At;
            public float Repeat;
        }

        /// <summary>Pending work that real time must finish (web requests); the loop waits for it.</summary>
        public static int PendingIO;

        internal static void Register(GameObject g) => objects.Add(g);

        public static IEnumerable<GameObject> AllObjects() => objects.Where(g => !g.destroyed).ToList();

        internal static int RootIndex(Transform t) => objects.Where(g => !g.destroyed && g.transform.parent == null).ToList().IndexOf(t.gameObject);

        public static IEnumerable<GameObject> Roots() => objects.Where(g => !g.destroyed && g.transform.parent == null).ToList();

        internal static Transform TransformOf(Object o) => o is GameObject g ? g.transform : o is Component c ? c.transform : null;

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject g in objects.ToArray())
            {
                if (g.destroyed || (!includeInactive && !g.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (Component c in g.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled)) yield return c;
            }
        }

        internal static GameObject FindByName(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject r in Roots())
                    if (r.name == parts[0] && r.activeInHierarchy)
                    {
                        Transform t = r.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return objects.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.name == name);
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                if (m != null) break;
            }
            methodCache[(type, name)] = m;
            return m;
        }

        internal static object CallMessage(MonoBehaviour target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            object[] args = m.GetParameters().Length == 1 ? new[] { arg } : new object[0];
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        static void Message(Component c, string name)
        {
            if (!(c is MonoBehaviour mb)) return;
            object result = CallMessage(mb, name, null);
            if (result is IEnumerator e && !mb.destroyed) StartCoroutine(mb, e);
        }

        // ---- lifecycle ----

        internal static void ComponentAdded(Component c)
        {
            if (building > 0) { pendingAwake.Add(c); return; }
            if (c.gameObject.activeInHierarchy) Wake(c);
        }

        static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (awoken.Add(c)) Message(c, "Awake");
            if (!c.destroyed && c is Behaviour b && b.enabledFlag && c.gameObject.activeInHierarchy && enabledCalled.Add(c)) Message(c, "OnEnable");
        }

        static void Sleep(Component c)
        {
            if (enabledCalled.Remove(c)) Message(c, "OnDisable");
        }

        internal static void ActiveChanged(GameObject g, bool active)
        {
            if (building > 0) return;
            List<Component> comps = new List<Component>();
            Gather(g.transform, comps, active);
            foreach (Component c in comps)
            {
                if (active) Wake(c);
                else
                {
                    Sleep(c);
                    if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
                }
            }
        }

        static void Gather(Transform t, List<Component> into, bool activating)
        {
            if (activating && !t.gameObject.activeSelfFlag) return;
            into.AddRange(t.gameObject.components.Where(c => !(c is Transform)));
            foreach (Transform child in t.children.ToArray()) Gather(child, into, activating);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (building > 0 || !b.gameObject.activeInHierarchy) return;
            if (b.enabledFlag) Wake(b);
            else Sleep(b);
        }

        /// <summary>Builds objects without waking them, then fills references and wakes them in order.</summary>
        public static void Build(Action create)
        {
            building++;
            int firstNew = objects.Count;
            try
            {
                create();
                for (int i = firstNew; i < objects.Count; i++) FillReferences(objects[i]);
            }
            finally { building--; }
            if (building > 0) return;
            List<Component> wake = pendingAwake.ToList();
            pendingAwake.Clear();
            foreach (Component c in wake) if (c.gameObject.activeInHierarchy) Wake(c);
        }

        // ---- frames ----

        /// <summary>Work handed to the main thread by outside libraries (socket events); run at each frame's start.</summary>
        public static event Action BeforeFrame;

        /// <summary>The main thread's SynchronizationContext, as the engine installs one: what is posted to it runs at a frame's start.</summary>
        sealed class MainThreadContext : System.Threading.SynchronizationContext
        {
            readonly System.Collections.Concurrent.ConcurrentQueue<(System.Threading.SendOrPostCallback, object)> posted = new System.Collections.Concurrent.ConcurrentQueue<(System.Threading.SendOrPostCallback, object)>();
            public override void Post(System.Threading.SendOrPostCallback d, object state) => posted.Enqueue((d, state));
            internal void Run() { while (posted.TryDequeue(out var work)) work.Item1(work.Item2); }
        }

        static readonly MainThreadContext mainThreadContext = new MainThreadContext();

        public static void Frame()
        {
            if (System.Threading.SynchronizationContext.Current != mainThreadContext) System.Threading.SynchronizationContext.SetSynchronizationContext(mainThreadContext);
            // Game time moves by exactly FrameStep on each frame, whatever real time has passed.
            // In Unity, a frame's time step follows how long the frame really took.
            Time.Advance(FrameStep);
            BeforeFrame?.Invoke();
            mainThreadContext.Run();
            foreach (Component c in LiveBehaviours())
                if (!started.Contains(c) && awoken.Contains(c) && IsRunning(c)) { started.Add(c); Message(c, "Start"); }
            // FixedUpdate, and the physics step that follows it, run exactly once per frame in
            // this stub. Unity runs them on their own fixed timestep, which can be zero, one or
            // several times in a frame.
            foreach (Component c in LiveBehaviours()) if (started.Contains(c) && IsRunning(c)) Message(c, "FixedUpdate");
            Physics.Step(AllObjects());
            foreach (Component c in LiveBehaviours()) if (started.Contains(c) && IsRunning(c)) Message(c, "Update");
            RunTimers();
            StepCoroutines(false);
            foreach (Component c in LiveBehaviours()) if (started.Contains(c) && IsRunning(c)) Message(c, "LateUpdate");
            StepCoroutines(true);
            GUI.drawing = new List<string>();
            // OnGUI is called once per frame here. Unity calls it several times per frame, once
            // for each GUI event such as layout and repaint.
            foreach (Component c in LiveBehaviours()) if (started.Contains(c) && IsRunning(c)) Message(c, "OnGUI");
            GUI.Drawn = GUI.drawing;
            FlushDestroy();
            SceneManager.ProcessPending();
            Input.EndFrame();
        }

        public static void RunFrames(int count) { for (int i = 0; i < count; i++) Frame(); }

        public static void RunSeconds(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end) { Frame(); WaitForIO(); }
        }

        /// <summary>Runs frames until nothing has waited on real I/O for ten frames, up to a limit of real time.</summary>
        public static void RunUntilIdle(float maxRealSeconds = 15f)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(maxRealSeconds);
            for (int quiet = 0; quiet < 10 && DateTime.UtcNow < end;)
            {
                Frame();
                if (PendingIO > 0) { quiet = 0; System.Threading.Thread.Sleep(1); }
                else quiet++;
            }
        }

        static void WaitForIO() { if (PendingIO > 0) System.Threading.Thread.Sleep(2); }

        static bool IsRunning(Component c) => !c.destroyed && c is Behaviour b && b.enabledFlag && c.gameObject.activeInHierarchy;

        static List<Component> LiveBehaviours()
        {
            List<Component> list = new List<Component>();
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.activeInHierarchy)
                    list.AddRange(g.components.Where(c => c is MonoBehaviour && !c.destroyed));
            return list;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName = null)
        {
            Coroutine co = new Coroutine(owner, routine, methodName);
            if (!owner.isActiveAndEnabled && owner.gameObject != null && !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                co.Done = true;
                return co;
            }
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.Owner == owner && which(c)) { c.Done = true; coroutines.Remove(c); }
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.Done || co.Owner.destroyed) { co.Done = true; coroutines.Remove(co); continue; }
                if (co.WaitingFor is WaitForEndOfFrame) { if (endOfFrame) Advance(co); continue; }
                if (endOfFrame || co.StartedFrame == Time.frameCount) continue;
                if (Ready(co)) Advance(co);
            }
        }

        static bool Ready(Coroutine co)
        {
            object w = co.WaitingFor;
            switch (w)
            {
                case null: return true;
                case WaitForSeconds s: return Time.time >= co.WaitStart + s.Seconds;
                case WaitForSecondsRealtime r: return Time.realtimeSinceStartup >= co.WaitStartReal + r.waitTime;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine inner: return inner.Done;
                case UnityEngine.Networking.UnityWebRequestAsyncOperation web: return web.webRequest.Poll();
                case AsyncOperation op: return op.isDone;
                case System.Threading.Tasks.Task t: return t.IsCompleted;
                default: return true;
            }
        }

        static void Advance(Coroutine co)
        {
            while (true)
            {
                bool more;
                try { more = co.Routine.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (!more || co.Done) { co.Done = true; coroutines.Remove(co); return; }
                object y = co.Routine.Current;
                co.StartedFrame = Time.frameCount;
                co.WaitStart = Time.time;
                co.WaitStartReal = Time.realtimeSinceStartup;
                if (y is IEnumerator nested)
                {
                    co.WaitingFor = StartCoroutine(co.Owner, nested);
                    if (((Coroutine)co.WaitingFor).Done) continue;
                    return;
                }
                co.WaitingFor = y;
                if (y is Coroutine inner && inner.Done) continue;
                
                return;
            }
        }

        // ---- timers and Invoke ----

        internal static void AfterSeconds(float seconds, Action action) => timers.Add((Time.time + seconds, action));

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat) =>
            invokes.Add(new InvokeEntry { Target = target, Method = method, At = Time.time + time, Repeat = repeat });

        internal static void CancelInvokes(MonoBehaviour target, string method) =>
            invokes.RemoveAll(i => i.Target == target && (method == null || i.Method == method));

        internal static bool IsInvoking(MonoBehaviour target, string method) =>
            invokes.Any(i => i.Target == target && (method == null || i.Method == method));

        static void RunTimers()
        {
            foreach (var t in timers.Where(t => t.at <= Time.time).ToList()) { timers.Remove(t); t.action(); }
            foreach (InvokeEntry i in invokes.ToList())
            {
                if (i.Target.destroyed) { invokes.Remove(i); continue; }
                if (i.At > Time.time || !i.Target.isActiveAndEnabled) continue;
                if (i.Repeat > 0) i.At += i.Repeat; else invokes.Remove(i);
                CallMessage(i.Target, i.Method, null);
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object o) { if (!toDestroy.Contains(o)) toDestroy.Add(o); }

        static void FlushDestroy()
        {
            while (toDestroy.Count > 0)
            {
                Object o = toDestroy[0];
                toDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        /// <summary>
        /// A Transform passed here destroys its whole GameObject. Unity refuses to destroy a
        /// Transform component and logs an error instead.
        /// </summary>
        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject g)
            {
                foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in g.components.ToArray()) DestroyComponent(c);
                g.transform.parentTransform?.children.Remove(g.transform);
                g.destroyed = true;
                objects.Remove(g);
            }
            else if (o is Transform t) DestroyNow(t.gameObject);
            else if (o is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            Sleep(c);
            if (awoken.Contains(c)) Message(c, "OnDestroy");
            c.destroyed = true;
            awoken.Remove(c); started.Remove(c);
            if (c is MonoBehaviour mb) { StopCoroutines(mb, x => true); CancelInvokes(mb, null); }
        }

        /// <summary>Destroys the scene's objects but those kept by DontDestroyOnLoad.</summary>
        internal static void UnloadScene()
        {
            foreach (GameObject g in Roots().Where(g => !g.dontDestroyOnLoad)) DestroyNow(g);
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                // Any other Object is copied field by field, so the copy shares any lists, arrays
                // or other reference-typed fields with the original. Unity's Instantiate
                // serializes and deserializes the object, which gives the copy its own
                // collections.
                Object copy = (Object)CloneMember(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = TransformOf(original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject result = null;
            Build(() =>
            {
                result = CopyTree(source, map);
                result.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Value is Component c && !(c is Transform)) Repoint(c, map);
                if (parent != null) result.transform.SetParent(parent, worldStays);
            });
            if (original is GameObject) return result;
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name, true);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.activeSelfFlag = source.activeSelfFlag || source.isPrefab;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.isPlaceholder = source.isPlaceholder;
            RectTransform st = (RectTransform)source.transform, ct = (RectTransform)copy.transform;
            ct.localPosition = st.localPosition; ct.localRotation = st.localRotation; ct.localScale = st.localScale;
            ct.sizeDelta = st.sizeDelta; ct.anchorMin = st.anchorMin; ct.anchorMax = st.anchorMax; ct.pivot = st.pivot;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component cc = IsEngineType(c.GetType()) ? (Component)MemberwiseCopy(c) : NewCopy(c);
                cc.destroyed = false;
                cc.AttachTo(copy);
                copy.components.Add(cc);
                map[c] = cc;
                pendingAwake.Add(cc);
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.gameObject.isPrefab) continue; // a prefab that the copied object refers to stays an asset
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.parentTransform = copy.transform;
                copy.transform.children.Add(cc.transform);
            }
            return copy;
        }

        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static object MemberwiseCopy(object o) => memberwise.Invoke(o, null);

        static object CloneMember(object o) => MemberwiseCopy(o);

        /// <summary>A project component's copy, as Unity makes one: a new object (its field initializers run) given what the engine serializes and the engine's own state.</summary>
        static Component NewCopy(Component c)
        {
            Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
            for (Type t = c.GetType(); t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && (IsEngineType(t) || IsSerialized(f))) f.SetValue(copy, f.GetValue(c));
            return copy;
        }

        static void Repoint(Component c, Dictionary<object, object> map)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.FieldType.IsValueType) continue;
                    object v = f.GetValue(c);
                    if (v == null) continue;
                    if (map.TryGetValue(v, out object mapped)) { f.SetValue(c, mapped); continue; }
                    if (v is UnityEngine.Events.UnityEventBase ev) { f.SetValue(c, ev.CopyFor(map)); continue; }
                    if (v is Array arr && !f.FieldType.GetElementType().IsValueType)
                    {
                        Array copy = (Array)arr.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is object e && !e.GetType().IsValueType && map.TryGetValue(e, out object m)) copy.SetValue(m, i);
                        f.SetValue(c, copy);
                    }
                    else if (v is IList list && f.FieldType.IsGenericType && !f.FieldType.GetGenericArguments()[0].IsValueType && IsSerialized(f))
                    {
                        IList copy = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (object e in list) copy.Add(e != null && !e.GetType().IsValueType && map.TryGetValue(e, out object m) ? m : CopySerialized(e, map));
                        f.SetValue(c, copy);
                    }
                }
        }

        /// <summary>A serialized plain object in a list is the copy's own, its events and references pointed at the copy.</summary>
        static object CopySerialized(object e, Dictionary<object, object> map)
        {
            if (e == null || e is Object || e.GetType().IsValueType || !e.GetType().IsDefined(typeof(SerializableAttribute))) return e;
            object copy = MemberwiseCopy(e);
            foreach (FieldInfo f in e.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                object v = f.GetValue(copy);
                if (v is UnityEngine.Events.UnityEventBase ev) f.SetValue(copy, ev.CopyFor(map));
                else if (v != null && !f.FieldType.IsValueType && map.TryGetValue(v, out object mapped)) f.SetValue(copy, mapped);
            }
            return copy;
        }

        // ---- filling unassigned references ----

        static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        internal static bool IsEngineType(Type t) => t.Assembly == typeof(Engine).Assembly;

        /// <summary>Fills each unassigned serialized field of the object's project components, as a scene would.</summary>
        public static void FillReferences(GameObject g)
        {
            if (g.destroyed) return;
            foreach (Component c in g.components.ToArray())
                if (c is MonoBehaviour && !IsEngineType(c.GetType())) FillComponent(c);
        }

        static void FillComponent(Component c)
        {
            for (Type t = c.GetType(); t != null && !IsEngineType(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    object v = f.GetValue(c);
                    bool empty = v is ICollection collection && collection.Count == 0;
                    if (v is Object uo ? uo != null : v != null && !empty) continue;
                    object filled = FieldOverride?.Invoke(c, f) ?? (empty ? null : MakeValue(f.FieldType, f.Name, c, 0));
                    if (filled != null && filled != LeaveEmpty) f.SetValue(c, filled);
                }
        }

        /// <summary>
        /// An unassigned GameObject or component reference gets a placeholder child, an existing
        /// object of that type, or a newly made one. Unity leaves such a reference null when it
        /// loads a scene.
        /// </summary>
        static object MakeValue(Type type, string fieldName, Component owner, int depth)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type == typeof(GameObject)) return Placeholder(owner, fieldName);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract && !typeof(Transform).IsAssignableFrom(type) && type != typeof(Component) && type != typeof(MonoBehaviour) && type != typeof(Behaviour))
                    return IsEngineType(type) ? null : FindObjects(type, true).FirstOrDefault();
                if (typeof(Transform).IsAssignableFrom(type) || type == typeof(Component) || type == typeof(MonoBehaviour) || type == typeof(Behaviour))
                    return Placeholder(owner, fieldName).transform;
                if (IsEngineType(type)) return Placeholder(owner, fieldName).AddComponent(type);
                Object existing = FindObjects(type, true).FirstOrDefault();
                if (existing != null) return existing;
                GameObject made = new GameObject(type.Name);
                Component comp = made.AddComponent(type);
                if (building == 0) FillReferences(made);
                return comp;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (!IsEngineType(type) || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
                Object asset = (Object)Activator.CreateInstance(type);
                asset.name = fieldName;
                return asset;
            }
            if (!type.IsValueType && !type.IsAbstract && !type.IsInterface && type.IsDefined(typeof(SerializableAttribute)) && !IsEngineType(type) && depth < 3 &&
                type.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(type))
            {
                object o = Activator.CreateInstance(type);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (IsSerialized(f) && f.GetValue(o) == null && !typeof(Object).IsAssignableFrom(f.FieldType))
                    {
                        object v = MakeValue(f.FieldType, f.Name, owner, depth + 1);
                        if (v != null) f.SetValue(o, v);
                    }
                return o;
            }
            return null;
        }

        static GameObject Placeholder(Component owner, string fieldName)
        {
            GameObject g = new GameObject(fieldName, true) { isPlaceholder = true };
            g.transform.SetParent(owner.transform, false);
            return g;
        }

        /// <summary>The host's scene data for a field that a blank placeholder would not serve (array sizes, prefabs' components).</summary>
        public static Func<Component, FieldInfo, object> FieldOverride;

        /// <summary>What FieldOverride answers for a field that the scene leaves unassigned.</summary>
        public static readonly object LeaveEmpty = new object();

        /// <summary>A placeholder child of the owner carrying the components; a prefab one stays out of play until copied.</summary>
        public static GameObject MakePlaceholder(Component owner, string name, bool active, bool prefab, params Type[] components)
        {
            GameObject g = Placeholder(owner, name);
            g.activeSelfFlag = active && !prefab;
            g.isPrefab = prefab;
            foreach (Type t in components) g.AddComponent(t);
            return g;
        }

        /// <summary>A value of the field's type taken from a placeholder: the object, its transform or a component.</summary>
        public static object ValueFor(Type fieldType, GameObject g)
        {
            if (fieldType == typeof(GameObject)) return g;
            if (typeof(Transform).IsAssignableFrom(fieldType)) return g.transform;
            return g.GetComponent(fieldType) ?? g.AddComponent(fieldType);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly string MethodName;
        internal bool Done;
        internal object WaitingFor;
        internal int StartedFrame;
        internal float WaitStart;
        internal float WaitStartReal;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner; Routine = routine; MethodName = methodName;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// WaitForFixedUpdate has no case of its own in the coroutine loop's readiness check, so it
    /// resumes like a null yield, after Update in the next frame. Unity resumes it after the next
    /// FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        readonly float until;
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.realtimeSinceStartup + time; }
        /// <summary>
        /// The wait counts from construction and ignores later changes to waitTime, whereas Unity
        /// starts counting when keepWaiting is first read. For this type, the coroutine loop here
        /// does not read keepWaiting at all; it measures waitTime from the moment of the yield.
        /// </summary>
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public bool isDone => done;
        /// <summary>
        /// Progress is only ever 0 or 1 in this class. Unity reports intermediate values while an
        /// operation is running.
        /// </summary>
        public virtual float progress => done ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        /// <summary>
        /// In this stub, a handler added after Finish never runs. Unity calls a handler that is
        /// registered after completion right away.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Finish() { done = true; completed?.Invoke(this); }
    }
}
