// Stand-in for the Unity player loop: it is what the engine does around the game's scripts — the object registry,
// messages by name, scene loading, Instantiate, the frame loop on simulated time, Invoke and coroutines — plus the
// driver calls the example and the tests use to start scenes, feed input and reset between tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        // ---------- output ----------
        public static event Action<string> Printed;
        public static bool Echo = true;

        public static void Print(string line)
        {
            if (Echo) Console.WriteLine(line);
            Printed?.Invoke(line);
        }

        static string dataPath;
        /// <summary>
        /// The folder comes from ALMOST_THERE_DATA, or else a .almost-there folder in the user's
        /// home, and is created on first read, unlike Unity's persistentDataPath, which the
        /// platform chooses.
        /// </summary>
        public static string DataPath
        {
            get
            {
                if (dataPath == null)
                {
                    var env = Environment.GetEnvironmentVariable("ALMOST_THERE_DATA");
                    dataPath = !string.IsNullOrEmpty(env) ? env
                        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".almost-there");
                    Directory.CreateDirectory(dataPath);
                }
                return dataPath;
            }
        }

        public static event Action FrameUpdate;
        public static event Action<bool> ApplicationPaused;
        public static bool QuitRequested;

        // ---------- registry ----------
        static List<GameObject> gameObjects = new List<GameObject>();
        static List<Component> components = new List<Component>();
        internal static bool Building;

        internal static void Register(GameObject go) { gameObjects.Add(go); }

        public static List<T> AllObjects<T>()
        {
            var list = new List<T>();
            foreach (var c in components)
                if (c is T t && !c.destroyed) list.Add(t);
            return list;
        }

        public static List<GameObject> AllGameObjects() { return gameObjects.Where(g => !g.destroyed).ToList(); }

        internal static List<T> FindActive<T>() where T : Object
        {
            var list = new List<T>();
            if (typeof(T) == typeof(GameObject))
            {
                foreach (var g in gameObjects) if (g.activeInHierarchy) list.Add((T)(Object)g);
                return list;
            }
            foreach (var c in components)
                if (c is T t && !c.destroyed && c.go.activeInHierarchy) list.Add(t);
            return list;
        }

        internal static Component AttachComponent(GameObject go, Type type, bool runtime)
        {
            if (go.destroyed) return null;
            if (runtime)
            {
                foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                        if (req != null && !req.IsAbstract && go.GetComponent(req) == null && !typeof(Transform).IsAssignableFrom(req))
                            AttachComponent(go, req, true);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            components.Add(c);
            if (runtime && !Building && c is Behaviour b && go.activeInHierarchy) Wake(b);
            return c;
        }

        // ---------- messages ----------
        static Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            if (methodCache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                if (m != null) break;
            }
            methodCache[key] = m;
            return m;
        }

        internal static object Call(object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try
            {
                var ps = m.GetParameters();
                return m.Invoke(target, ps.Length == 0 ? null : new[] { args.Length > 0 ? args[0] : null });
            }
            catch (TargetInvocationException e)
            {
                Print("Exception in " + target.GetType().Name + "." + name + ": " + e.InnerException);
                return null;
            }
        }

        /// <summary>
        /// When no component has the method, nothing happens here, whereas Unity's SendMessage by
        /// default reports an error for a message with no receiver.
        /// </summary>
        public static void SendMessage(GameObject go, string method, object arg)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
                if (c is Behaviour && !c.destroyed) Call(c, method, arg);
        }

        public static void Broadcast(string method, object arg)
        {
            foreach (var c in components.ToArray())
                if (c is Behaviour b && !c.destroyed && b.go.activeInHierarchy) Call(c, method, arg);
        }

        // ---------- lifecycle ----------
        static void Wake(Behaviour b)
        {
            if (b.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (!b.destroyed && b.enabledField && !b.enabledCalled && b.go.activeInHierarchy)
            {
                b.enabledCalled = true;
                Call(b, "OnEnable");
            }
        }

        static void Sleep(Behaviour b)
        {
            if (!b.enabledCalled) return;
            b.enabledCalled = false;
            Call(b, "OnDisable");
        }

        static void Subtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var c in go.transformComponent.children.ToArray()) Subtree(c.go, into);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.destroyed || go.dying || go.active == value) return;
            bool was = go.activeInHierarchy;
            go.active = value;
            HierarchyChanged(go, was);
        }

        static void HierarchyChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (Building || was == now) return;
            var all = new List<GameObject>();
            Subtree(go, all);
            foreach (var g in all)
                foreach (var c in g.components.ToArray())
                {
                    if (!(c is Behaviour b)) continue;
                    if (now && g.activeInHierarchy) Wake(b);
                    else if (!now) Sleep(b);
                }
            if (!now)
                foreach (var co in coroutines)
                    if (co.owner.go != null && !co.owner.go.activeInHierarchy) co.done = true;
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.enabledField == value) return;
            b.enabledField = value;
            if (Building || b.destroyed) return;
            if (value && b.go.activeInHierarchy) Wake(b);
            else if (!value) Sleep(b);
        }

        internal static void Reparent(Transform t, Transform p, bool worldPositionStays)
        {
            if (t.destroyed || t.dying || t.parentTransform == p) return;
            bool was = t.go.activeInHierarchy;
            Vector3 pos = t.position, scale = t.lossyScale;
            Quaternion rot = t.rotation;
            if (t.parentTransform != null) t.parentTransform.children.Remove(t);
            t.parentTransform = p;
            if (p != null) p.children.Add(t);
            if (worldPositionStays)
            {
                t.position = pos;
                t.rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                t.localScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
            }
            HierarchyChanged(t.go, was);
        }

        // ---------- destroy ----------
        class PendingDestroy { public Object obj; public double at; }
        static List<PendingDestroy> pendingDestroys = new List<PendingDestroy>();

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj == null) return;
            pendingDestroys.Add(new PendingDestroy { obj = obj, at = Time.timeField + t });
        }

        static void ProcessDestroys()
        {
            var due = pendingDestroys.Where(p => p.at <= Time.timeField).ToList();
            foreach (var p in due) pendingDestroys.Remove(p);
            foreach (var p in due) DestroyNow(p.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null || obj.dying) return;
            if (obj is GameObject go) DestroyObjects(new List<GameObject> { go });
            else if (obj is Transform tr) DestroyObjects(new List<GameObject> { tr.go });
            else if (obj is Component c)
            {
                c.dying = true;
                if (c is Behaviour b)
                {
                    Sleep(b);
                    if (b.awoken) Call(b, "OnDestroy");
                }
                c.destroyed = true;
                c.go.components.Remove(c);
                components.Remove(c);
                DropSchedules();
            }
            else obj.destroyed = true;
        }

        static void DestroyObjects(List<GameObject> roots)
        {
            var all = new List<GameObject>();
            foreach (var r in roots) if (!r.dying) Subtree(r, all);
            foreach (var g in all) g.dying = true;
            foreach (var g in all) foreach (var c in g.components) c.dying = true;
            foreach (var g in all)
                foreach (var c in g.components.ToArray())
                    if (c is Behaviour b) Sleep(b);
            foreach (var g in all)
                foreach (var c in g.components.ToArray())
                    if (c is Behaviour b && b.awoken) Call(b, "OnDestroy");
            foreach (var r in roots)
            {
                var p = r.transformComponent.parentTransform;
                if (p != null && !p.dying) p.children.Remove(r.transformComponent);
            }
            foreach (var g in all)
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
            gameObjects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
            DropSchedules();
        }

        static void DropSchedules()
        {
            invokes.RemoveAll(i => i.owner.destroyed);
            foreach (var co in coroutines) if (co.owner.destroyed) co.done = true;
        }

        internal static void KeepOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.go;
            if (go == null) return;
            if (go.transformComponent.parentTransform != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.persistent = true;
        }

        // ---------- Instantiate ----------
        internal static Object Clone(Object original, Transform parent, bool worldSpace)
        {
            GameObject srcRoot = original as GameObject ?? (original as Component)?.go;
            if (srcRoot == null) throw new ArgumentException("Instantiate needs a GameObject or a Component");
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            bool wasBuilding = Building;
            Building = true;
            GameObject copy;
            try
            {
                copy = CopyStructure(srcRoot, null, map, pairs);
                foreach (var (src, dst) in pairs) CopyFields(src, dst, map);
                copy.name = srcRoot.name + "(Clone)";
                var ct = copy.transformComponent;
                if (parent != null)
                {
                    if (worldSpace)
                    {
                        Reparent(ct, parent, true);
                    }
                    else
                    {
                        ct.parentTransform = parent;
                        parent.children.Add(ct);
                    }
                }
                else
                {
                    ct.localPositionField = srcRoot.transformComponent.position;
                    ct.localRotationField = srcRoot.transformComponent.rotation;
                }
            }
            finally { Building = wasBuilding; }
            HierarchyChanged(copy, false);
            return map[original];
        }

        static GameObject CopyStructure(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name);
            go.layer = src.layer;
            go.tag = src.tag;
            go.active = src.active;
            map[src] = go;
            foreach (var c in src.components)
            {
                if (c.destroyed) continue;
                Component dc = c is Transform ? go.transformComponent : AttachComponent(go, c.GetType(), false);
                if (c is Transform && c.GetType() != go.transformComponent.GetType()) continue;
                map[c] = dc;
                pairs.Add((c, dc));
                if (c is Behaviour sb && dc is Behaviour db) db.enabledField = sb.enabledField;
            }
            if (parent != null)
            {
                go.transformComponent.parentTransform = parent;
                parent.children.Add(go.transformComponent);
            }
            foreach (var child in src.transformComponent.children.ToArray())
                CopyStructure(child.go, go.transformComponent, map, pairs);
            return go;
        }

        static readonly Assembly stubsAssembly = typeof(Engine).Assembly;

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == stubsAssembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!engineType && !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    if (!engineType && !Serializable(f.FieldType)) continue;
                    // Serializable accepts any type marked [Serializable], so a game field holding
                    // a Dictionary is copied into the clone entry by entry, though Unity's
                    // serializer skips dictionaries. A null field of a serializable class stays
                    // null here, where Unity's serializer gives the clone a new default instance.
                    f.SetValue(dst, CloneValue(f.GetValue(src), map));
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsSerializable || t.Assembly == stubsAssembly;
        }

        static object CloneValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Events.UnityEventBase e) return e.CloneRemapped(x => x != null && map.TryGetValue(x, out var y) ? y : x);
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (v is Delegate) return null;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in list) nl.Add(CloneValue(x, map));
                return nl;
            }
            if (v is IDictionary dict && t.IsGenericType)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry x in dict) nd[x.Key] = CloneValue(x.Value, map);
                return nd;
            }
            if ((t.IsSerializable || t.Assembly == stubsAssembly) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var n = Activator.CreateInstance(t, true);
                for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsNotSerialized && !f.IsInitOnly) f.SetValue(n, CloneValue(f.GetValue(v), map));
                return n;
            }
            return v;
        }

        // ---------- scenes ----------
        internal class SceneEntry { public string name; public Action build; }
        internal static List<SceneEntry> scenes = new List<SceneEntry>();
        internal static Scene activeScene;
        static int pendingLoad = -1;

        public static void RegisterScene(string name, Action build) { scenes.Add(new SceneEntry { name = name, build = build }); }

        internal static int SceneIndex(string name) { return scenes.FindIndex(s => s.name == name); }

        internal static void RequestLoad(int index)
        {
            if (index < 0 || index >= scenes.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pendingLoad = index;
        }

        public static void LoadNow(int index)
        {
            pendingLoad = -1;
            var old = gameObjects.Where(g => !g.destroyed && g.transformComponent.parentTransform == null && !g.persistent).ToList();
            DestroyObjects(old);
            var entry = scenes[index];
            activeScene = new Scene(entry.name, index);
            int firstComponent = components.Count;
            Building = true;
            try { entry.build(); }
            finally { Building = false; }
            foreach (var c in components.Skip(firstComponent).ToList())
                if (c is Behaviour b && !b.destroyed && b.go.activeInHierarchy) Wake(b);
            SceneManager.RaiseLoaded(activeScene);
        }

        // ---------- invoke ----------
        class InvokeEntry { public MonoBehaviour owner; public string method; public double at; public float repeat; }
        static List<InvokeEntry> invokes = new List<InvokeEntry>();

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            if (mb.destroyed) return;
            invokes.Add(new InvokeEntry { owner = mb, method = method, at = Time.timeField + Math.Max(0, time), repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            invokes.RemoveAll(i => i.owner == (object)mb && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour mb, string method)
        {
            return invokes.Any(i => i.owner == (object)mb && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            for (int guard = 0; guard < 1000; guard++)
            {
                var due = invokes.Where(i => i.at <= Time.timeField + 1e-9).OrderBy(i => i.at).FirstOrDefault();
                if (due == null) return;
                if (due.repeat > 0) due.at += due.repeat;
                else invokes.Remove(due);
                if (!due.owner.destroyed) Call(due.owner, due.method);
            }
        }

        // ---------- coroutines ----------
        static List<Coroutine> coroutines = new List<Coroutine>();

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (mb.destroyed || !mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            if (routine == null)
            {
                var m = FindMethod(mb.GetType(), methodName);
                if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
                routine = (IEnumerator)m.Invoke(mb, null);
            }
            var co = new Coroutine { owner = mb, routine = routine, methodName = methodName };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb, string methodName, IEnumerator routine)
        {
            foreach (var co in coroutines)
                if (co.owner == (object)mb && (methodName == null || co.methodName == methodName) && (routine == null || co.routine == routine))
                    co.done = true;
        }

        static void Step(Coroutine co)
        {
            if (co.done) return;
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e)
            {
                Print("Exception in coroutine of " + co.owner.GetType().Name + ": " + e);
                more = false;
            }
            if (!more) { co.done = true; return; }
            co.resumeAt = double.NegativeInfinity;
            co.realtime = false;
            co.endOfFrame = false;
            co.waitingFor = null;
            switch (co.routine.Current)
            {
                case WaitForSeconds w: co.resumeAt = Time.timeField + w.seconds; break;
                case WaitForSecondsRealtime r: co.resumeAt = Time.unscaledTimeField + r.waitTime; co.realtime = true; break;
                case WaitForEndOfFrame _: co.endOfFrame = true; break;
                case Coroutine c: co.waitingFor = c; break;
                case IEnumerator inner: co.waitingFor = StartCoroutine(co.owner, inner, null); break;
            }
            co.stepFrame = frame;
        }

        static int frame;

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.stepFrame == frame || co.endOfFrame != endOfFrame) continue;
                if (co.waitingFor != null && !co.waitingFor.done) continue;
                double now = co.realtime ? Time.unscaledTimeField : Time.timeField;
                if (co.resumeAt > now + 1e-9) continue;
                Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---------- frame loop ----------
        public const float FrameTime = 1f / 60f;

        static void CallStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var pending = components.OfType<Behaviour>().Where(b => !b.started && b.awoken && b.enabledField && !b.destroyed && b.go.activeInHierarchy).ToList();
                if (pending.Count == 0) return;
                foreach (var b in pending)
                {
                    if (b.started || b.destroyed || !b.enabledField || !b.go.activeInHierarchy) continue;
                    b.started = true;
                    Call(b, "Start");
                }
            }
        }

        static void CallAll(string method)
        {
            foreach (var c in components.ToArray())
                if (c is Behaviour b && b.started && b.enabledField && !b.destroyed && b.go.activeInHierarchy && FindMethod(b.GetType(), method) != null)
                    Call(b, method);
        }

        public static void Frame()
        {
            if (pendingLoad >= 0) LoadNow(pendingLoad);
            frame++;
            Time.frameCountField++;
            // Each frame advances both clocks by exactly FrameTime (1/60 s), however long it
            // really took, unlike Unity, where the frame length follows the real clock.
            Time.unscaledDeltaTimeField = FrameTime;
            Time.deltaTimeField = FrameTime * Time.timeScale;
            Time.unscaledTimeField += FrameTime;
            Time.timeField += Time.deltaTimeField;
            CallStarts();
            while (Time.fixedTimeField + Time.fixedDeltaTime <= Time.timeField + 1e-6)
            {
                Time.fixedTimeField += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    CallAll("FixedUpdate");
                    Physics2D.Simulate(Time.fixedDeltaTime);
                }
                finally { Time.inFixedStep = false; }
            }
            CallStarts();
            CallAll("Update");
            RunCoroutines(false);
            RunInvokes();
            if (FrameUpdate != null)
                foreach (Action tick in FrameUpdate.GetInvocationList())
                {
                    try { tick(); }
                    catch (Exception e) { Print("Exception in " + tick.Method.DeclaringType.Name + "." + tick.Method.Name + ": " + e); }
                }
            CallAll("LateUpdate");
            RunCoroutines(true);
            ProcessDestroys();
            Input.EndFrame();
        }

        static bool inBackground;

        /// <summary>Runs that much game time; in the background no frames run, only the real-time clock moves on.</summary>
        public static void Run(float seconds)
        {
            if (inBackground)
            {
                Time.unscaledTimeField += seconds;
                return;
            }
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        /// <summary>Loads scene 0, as the player does at launch.</summary>
        public static void Start() { LoadNow(0); }

        public static void SetApplicationPaused(bool paused)
        {
            inBackground = paused;
            if (paused)
            {
                Broadcast("OnApplicationFocus", false);
                Broadcast("OnApplicationPause", true);
            }
            else
            {
                Broadcast("OnApplicationPause", false);
                Broadcast("OnApplicationFocus", true);
            }
            ApplicationPaused?.Invoke(paused);
        }

        // ---------- reset between tests ----------
        static readonly Dictionary<FieldInfo, object> initialStatics = new Dictionary<FieldInfo, object>();

        /// <summary>Fresh engine and game state: every static field of the stand-ins and the game back to its initial value.</summary>
        public static void Reset(string newDataPath)
        {
            var assemblies = new List<Assembly> { stubsAssembly };
            try { assemblies.Add(Assembly.Load("Assembly-CSharp")); } catch (Exception) { }
            if (initialStatics.Count == 0)
            {
                foreach (var a in assemblies)
                    foreach (var t in a.GetTypes())
                    {
                        if (t.ContainsGenericParameters) continue;
                        foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (!f.IsLiteral && !f.IsInitOnly) initialStatics[f] = f.GetValue(null);
                    }
            }
            foreach (var kv in initialStatics)
            {
                var v = kv.Value;
                if (v is ICollection && !(v is Array)) v = Activator.CreateInstance(v.GetType());
                kv.Key.SetValue(null, v);
            }
            dataPath = newDataPath;
            if (newDataPath != null) Directory.CreateDirectory(newDataPath);
        }
    }
}
