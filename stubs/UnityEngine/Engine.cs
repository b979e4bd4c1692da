// Stand-in for the Unity engine's player loop: object lifetime, the message order (Awake, OnEnable, Start,
// FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy), coroutines, Invoke, Instantiate, Destroy and the
// serializer's copy and defaults. Not Unity: a plain replacement that lets the game's scripts run.
// EngineHost is the stand-in's own surface for the host's part (building scenes, stepping frames, input).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(MonoBehaviour owner, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
        internal static List<(Object obj, double at)> timedDestroys = new List<(Object, double)>();
        internal static List<Object> pendingDestroys = new List<Object>();
        internal static List<Action> nextFrame = new List<Action>();
        internal static int suspend;
        internal static int tick;
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static void Clear()
        {
            objects = new List<GameObject>();
            behaviours = new List<MonoBehaviour>();
            coroutines = new List<Coroutine>();
            invokes.Clear();
            timedDestroys.Clear();
            pendingDestroys.Clear();
            nextFrame.Clear();
            suspend = 0;
        }

        internal static void Register(GameObject go)
        {
            go.sceneHandle = SceneManager.NewObjectScene;
            objects.Add(go);
        }

        internal static bool InLoadedScene(GameObject g) => !g.isAsset && SceneManager.IsLoaded(g.sceneHandle);
        internal static IEnumerable<GameObject> LiveObjects() => objects.ToArray().Where(g => !g.destroyed && InLoadedScene(g) && g.activeInHierarchy);

        internal static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform.children.ToArray())
                foreach (var g in Tree(child.gameObject))
                    yield return g;
        }

        internal static Component CreateComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Serializer.ApplyDefaults(c);
            if (c is MonoBehaviour b) behaviours.Add(b);
            return c;
        }

        internal static Transform ReplaceTransform(GameObject go, Transform rt)
        {
            var old = go.transform;
            rt.gameObject = go;
            rt.CopyLocal(old);
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.children[old.m_Parent.children.IndexOf(old)] = rt;
            foreach (var child in old.children) { child.m_Parent = rt; rt.children.Add(child); }
            go.components[go.components.IndexOf(old)] = rt;
            go.transform = rt;
            old.destroyed = true;
            return rt;
        }

        // Brings a behaviour's Awake / OnEnable / OnDisable in line with its object's state.
        internal static void EnsureState(MonoBehaviour b)
        {
            var go = b.gameObject;
            if (b.destroyed || go == null || go.destroyed || go.isAsset || suspend > 0) return;
            bool active = go.activeInHierarchy;
            if (active && !b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
                if (b.destroyed) return;
                active = go.activeInHierarchy;
            }
            bool want = active && b.enabled && b.awoken;
            if (want && !b.enableCalled) { b.enableCalled = true; Send(b, "OnEnable"); }
            else if (!want && b.enableCalled) { b.enableCalled = false; Send(b, "OnDisable"); }
            if (!go.activeInHierarchy) b.StopAllCoroutines();
        }

        internal static void RefreshTree(GameObject root)
        {
            foreach (var g in Tree(root).ToArray())
                foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
                    EnsureState(b);
        }

        internal static void Reparented(GameObject go)
        {
            var parent = go.transform.parent;
            if (parent != null)
                foreach (var g in Tree(go)) { g.isAsset = parent.gameObject.isAsset; g.sceneHandle = parent.gameObject.sceneHandle; }
            RefreshTree(go);
        }

        internal static object Send(MonoBehaviour b, string message, params object[] args)
        {
            var m = FindMethod(b.GetType(), message, args.Length);
            if (m == null) return null;
            try
            {
                return m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                // Unity only logs an exception thrown from a message and goes on with the other
                // scripts; with RethrowExceptions set, its default, this stub throws it on out of
                // Send, so a throw inside CallAll stops the rest of that frame.
                if (EngineHost.RethrowExceptions) ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                return null;
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (methodCache.TryGetValue((type, name, argCount), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                          .Where(x => x.Name == name && (x.GetParameters().Length == argCount || x.GetParameters().Length == 0))
                          .OrderByDescending(x => x.GetParameters().Length).ToArray();
                if (ms.Length > 0) { found = ms[0]; break; }
            }
            return methodCache[(type, name, argCount)] = found;
        }

        // Sends a physics or particle message to every behaviour of an object, enabled or not, as Unity does.
        internal static void SendToObject(GameObject go, string message, params object[] args)
        {
            if (go == null || go.destroyed || !go.activeInHierarchy) return;
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
                if (!b.destroyed && b.awoken) Send(b, message, args);
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                Serializer.Copy(so, copy, map);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            var srcRoot = original as GameObject ?? ((Component)original).gameObject;
            var pairs = new List<(Component, Component)>();
            suspend++;
            GameObject root;
            try
            {
                root = CloneTree(srcRoot, map, pairs);
                foreach (var (src, dst) in pairs) Serializer.Copy(src, dst, map);
                root.name = srcRoot.name + "(Clone)";
                if (parent != null)
                {
                    root.transform.m_Parent = parent;
                    parent.children.Add(root.transform);
                    foreach (var g in Tree(root)) { g.isAsset = parent.gameObject.isAsset; g.sceneHandle = parent.gameObject.sceneHandle; }
                    if (worldPositionStays && position == null) { position = srcRoot.transform.position; rotation = srcRoot.transform.rotation; }
                }
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
            }
            finally { suspend--; }
            if (suspend == 0) RefreshTree(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name, false) { m_Active = src.m_Active, layer = src.layer, tag = src.tag };
            if (src.transform is RectTransform) ReplaceTransform(dst, (Transform)CreateComponent(src.transform.GetType()));
            dst.transform.CopyLocal(src.transform);
            map[src] = dst;
            foreach (var comp in src.components.Where(c => !c.destroyed))
            {
                Component c;
                if (comp is Transform) c = dst.transform;
                else
                {
                    c = CreateComponent(comp.GetType());
                    c.gameObject = dst;
                    dst.components.Add(c);
                }
                map[comp] = c;
                pairs.Add((comp, c));
            }
            foreach (var child in src.transform.children.ToArray())
            {
                var cc = CloneTree(child.gameObject, map, pairs);
                cc.transform.m_Parent = dst.transform;
                dst.transform.children.Add(cc.transform);
            }
            return dst;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            if (t > 0) timedDestroys.Add((obj, Time.timeAsDouble + t));
            else if (!pendingDestroys.Contains(obj)) pendingDestroys.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            // A Transform passed on its own falls through every branch and is left alone, without
            // the error Unity logs for destroying a Transform.
            if (obj is GameObject go)
            {
                var tree = Tree(go).ToArray();
                var all = tree.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();
                foreach (var b in all) if (b.enableCalled && !b.destroyed) { b.enableCalled = false; Send(b, "OnDisable"); }
                foreach (var b in all) if (b.awoken && !b.destroyed) Send(b, "OnDestroy");
                go.transform.m_Parent?.children.Remove(go.transform);
                foreach (var g in tree)
                {
                    g.destroyed = true;
                    foreach (var c in g.components) Kill(c);
                }
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour b)
                {
                    if (b.enableCalled) { b.enableCalled = false; Send(b, "OnDisable"); }
                    if (b.awoken) Send(b, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                Kill(c);
            }
            else if (!(obj is Component)) obj.destroyed = true;
        }

        static void Kill(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour b)
            {
                b.StopAllCoroutines();
                invokes.RemoveAll(i => i.owner == b);
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // A non-root target is ignored silently; Unity logs a warning that DontDestroyOnLoad
            // only works for root objects.
            if (go == null || go.transform.parent != null) return;
            foreach (var g in Tree(go)) g.sceneHandle = SceneManager.DontDestroyOnLoadHandle;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                c.done = true;
                return c;
            }
            owner.coroutines.Add(c);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.Stop(); return; }
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    c.Stop();
                    Debug.LogException(e);
                    // A coroutine's exception is likewise thrown on when RethrowExceptions is set,
                    // where Unity only logs it; the coroutine is stopped either way.
                    if (EngineHost.RethrowExceptions) ExceptionDispatchInfo.Capture(e).Throw();
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
                if (y is Coroutine other)
                {
                    if (other.done) continue;
                    other.waiters.Add(c);
                    c.waitingOn = other;
                    return;
                }
                c.waitingOn = y;
                c.yieldFrame = Time.frameCount;
                c.yieldTick = tick;
                if (y is WaitForSeconds w) c.resumeAt = Time.timeAsDouble + w.seconds;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.Stop();
            foreach (var w in c.waiters.ToArray()) { w.waitingOn = null; Advance(w); }
        }

        enum Phase { Fixed, Update, EndOfFrame }

        static void ResumeCoroutines(Phase phase)
        {
            tick++;
            coroutines.RemoveAll(c => c.done);
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.waitingOn is Coroutine) continue;
                var y = c.waitingOn;
                bool ready;
                if (phase == Phase.Fixed) ready = y is WaitForFixedUpdate && c.yieldTick < tick;
                else if (phase == Phase.EndOfFrame) ready = y is WaitForEndOfFrame && c.yieldTick < tick;
                else if (y is WaitForEndOfFrame || y is WaitForFixedUpdate || c.yieldFrame >= Time.frameCount) ready = false;
                else if (y is WaitForSeconds) ready = Time.timeAsDouble >= c.resumeAt - 1e-9;
                else if (y is CustomYieldInstruction cy) ready = !cy.keepWaiting;
                else if (y is AsyncOperation op) ready = op.isDone;
                else ready = true;
                if (ready) { c.waitingOn = null; Advance(c); }
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay) => invokes.Add((owner, method, Time.timeAsDouble + delay));

        static void FlushStarts()
        {
            // The passes stop after 100 rounds, so behaviours enabled by Starts in the last round
            // wait for the next FlushStarts call; Unity has no such cap.
            for (int guard = 0; guard < 100; guard++)
            {
                var pending = behaviours.Where(b => !b.destroyed && !b.started && b.enableCalled && !b.gameObject.isAsset).ToArray();
                if (pending.Length == 0) return;
                foreach (var b in pending)
                {
                    if (b.destroyed || b.started || !b.enableCalled) continue;
                    b.started = true;
                    if (Send(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
                }
            }
        }

        static void CallAll(string message)
        {
            behaviours.RemoveAll(b => b.destroyed);
            foreach (var b in behaviours.ToArray())
                if (!b.destroyed && b.started && b.enableCalled && !b.gameObject.isAsset) Send(b, message);
        }

        internal static void Frame()
        {
            Time.BeginFrame();
            SceneManager.ProcessOperations();
            var queued = nextFrame.ToArray();
            nextFrame.Clear();
            foreach (var a in queued) a();

            while (Time.NextFixedStep())
            {
                FlushStarts();
                CallAll("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                ResumeCoroutines(Phase.Fixed);
            }
            Time.EndFixedSteps();
            FlushStarts();
            CallAll("Update");

            foreach (var inv in invokes.Where(i => i.at <= Time.timeAsDouble + 1e-9).ToArray())
            {
                invokes.Remove(inv);
                // A method name the behaviour lacks is dropped without any message; Unity logs
                // that the invoked method couldn't be called.
                if (!inv.owner.destroyed && FindMethod(inv.owner.GetType(), inv.method, 0) != null) Send(inv.owner, inv.method);
            }
            foreach (var d in timedDestroys.Where(d => d.at <= Time.timeAsDouble + 1e-9).ToArray())
            {
                timedDestroys.Remove(d);
                Destroy(d.obj, 0);
            }
            ResumeCoroutines(Phase.Update);
            CallAll("LateUpdate");
            ResumeCoroutines(Phase.EndOfFrame);
            ProcessDestroys();
            Input.EndFrame();
        }

        internal static void ProcessDestroys()
        {
            while (pendingDestroys.Count > 0)
            {
                var batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
            objects.RemoveAll(g => g.destroyed);
        }
    }

    // Unity's serializer as far as the game needs it: which fields are serialized, the defaults a new
    // component gets, and the field copy Instantiate makes (references inside the copy point at the copies).
    internal static class Serializer
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
            return IsElement(t);
        }

        /// <summary>
        /// Generic types other than List are never treated as serializable here, though Unity also
        /// serializes fields of serializable generic types.
        /// </summary>
        static bool IsElement(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) ||
            (t.IsValueType && (t.Namespace ?? "").StartsWith("UnityEngine")) ||
            (t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System") && !t.IsGenericType);

        internal static void ApplyDefaults(object target, int depth = 0)
        {
            // Objects eight levels below the target are created with their own fields left null;
            // Unity's serializer limit is a depth of ten.
            if (depth > 7) return;
            foreach (var f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                var t = f.FieldType;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType) f.SetValue(target, Activator.CreateInstance(t));
                else if (t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    var v = Activator.CreateInstance(t, true);
                    ApplyDefaults(v, depth + 1);
                    f.SetValue(target, v);
                }
            }
        }

        internal static void Copy(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            // A null class-typed field stays null in the copy; Unity's serializer gives a
            // serializable plain-class field a fresh instance instead.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            // A plain object reached from several fields is copied once and stays shared in the
            // copy, unlike Unity, which without SerializeReference gives each field its own
            // instance.
            if (map.TryGetValue(v, out var done)) return done;
            var inst = Activator.CreateInstance(t, true);
            map[v] = inst;
            Copy(v, inst, map);
            return inst;
        }
    }

    // The stand-in's own surface for the host: what the engine, its scenes and its input devices do in Unity.
    public static class EngineHost
    {
        public static bool RethrowExceptions = true;
        public static float FrameTime = 0.02f;
        public static readonly List<string> Log = new List<string>();
        public static readonly List<string> OpenedUrls = new List<string>();
        public static string DataFolder { get; private set; }

        // Starts from nothing, as a fresh start of the game: no objects, no scenes but one empty active one,
        // time at zero, no input, and settings read from dataFolder (a new folder when none is given).
        // The static fields of each given assembly are set back to their initial values (a domain reload).
        public static void Reset(string dataFolder = null, params Assembly[] reloadAssemblies)
        {
            Engine.Clear();
            Log.Clear();
            OpenedUrls.Clear();
            DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            Application.Reset(DataFolder);
            PlayerPrefs.Load(Path.Combine(DataFolder, "PlayerPrefs.json"));
            Time.Reset();
            Input.Reset();
            Random.InitState(0);
            Physics2D.gravity = new Vector2(0, -9.81f);
            QualitySettings.Reset();
            SceneManager.Reset();
            ProjectSettings.Load();
            foreach (var hook in resetHooks) hook();
            foreach (var asm in reloadAssemblies) ReloadStatics(asm);
        }

        internal static readonly List<Action> resetHooks = new List<Action>();
        internal static void RunNextFrame(Action a) => Engine.nextFrame.Add(a);

        static void ReloadStatics(Assembly asm)
        {
            foreach (var type in asm.GetTypes())
            {
                if (type.IsGenericTypeDefinition || type.IsDefined(typeof(CompilerGeneratedAttribute), false)) continue;
                foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                if (type.TypeInitializer == null) continue;
                // The static constructor runs again, setting the fields' initial values.
                var rerun = new DynamicMethod("reload", null, Type.EmptyTypes, type.Module, true);
                var il = rerun.GetILGenerator();
                il.Emit(OpCodes.Call, type.TypeInitializer);
                il.Emit(OpCodes.Ret);
                ((Action)rerun.CreateDelegate(typeof(Action)))();
            }
        }

        // Objects made inside build are awoken together when it returns, as a scene's objects are on load,
        // so their fields can be set first.
        public static void Build(Action build)
        {
            Engine.suspend++;
            try { build(); }
            finally { Engine.suspend--; }
            if (Engine.suspend == 0)
                foreach (var g in Engine.objects.ToArray().Where(g => !g.destroyed && g.transform.parent == null))
                    Engine.RefreshTree(g);
        }

        // A prefab asset: not in any scene and sent no messages; Instantiate makes live copies. Objects
        // parented under it become part of it.
        public static GameObject Prefab(string name) => new GameObject(name, true);

        // A scene of the build: loading it runs build (objects made there go into it) and then awakes them.
        public static void AddScene(string name, Action build) => SceneManager.AddBuildScene(name, build);

        public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Engine.Frame(); }
        public static void StepSeconds(float seconds) => Step(Mathf.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-6)));

        public static void SetKey(KeyCode key, bool down) => Input.Set(Input.keys, key.ToString(), down);
        public static void SetButton(string button, bool down) => Input.Set(Input.buttons, button, down);
        public static void SetMouseButton(int button, bool down) => Input.Set(Input.keys, "mouse" + button, down);
        public static void SetAxis(string axis, float value) => Input.axes[axis] = value;
        public static Vector3 MousePosition { get => Input.mousePosition; set => Input.mousePosition = value; }
        public static string[] JoystickNames { get => Input.joysticks; set => Input.joysticks = value; }

        // Contacts, sent as the physics engine sends them: each side hears about the other.
        public static void TriggerEnter(Collider2D a, Collider2D b) => Both(a, b, "OnTriggerEnter2D");
        public static void TriggerStay(Collider2D a, Collider2D b) => Both(a, b, "OnTriggerStay2D");
        public static void TriggerExit(Collider2D a, Collider2D b) => Both(a, b, "OnTriggerExit2D");
        public static void CollisionEnter(Collider2D a, Collider2D b, Vector2 relativeVelocity)
        {
            Engine.SendToObject(a.gameObject, "OnCollisionEnter2D", new Collision2D(b, a, relativeVelocity));
            Engine.SendToObject(b.gameObject, "OnCollisionEnter2D", new Collision2D(a, b, -relativeVelocity));
        }

        static void Both(Collider2D a, Collider2D b, string message)
        {
            Engine.SendToObject(a.gameObject, message, b);
            Engine.SendToObject(b.gameObject, message, a);
        }

        // Particles of ps hit other; each hit collider becomes a collision event.
        public static void ParticleHit(ParticleSystem ps, GameObject other, params Component[] hitColliders)
        {
            ps.collisionEvents[other] = hitColliders.Select(c => new ParticleCollisionEvent { colliderComponent = c }).ToList();
            Engine.SendToObject(ps.gameObject, "OnParticleCollision", other);
        }
    }
}
