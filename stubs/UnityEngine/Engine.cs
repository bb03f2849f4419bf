// Stand-in for the Unity engine (not Unity's code): the frame loop, message calls, coroutines,
// Instantiate and Destroy, scenes, Input, Time, PlayerPrefs and Application. `Engine` is the
// stand-in's own entry for the host: it registers and loads scenes, runs frames and sends messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object target, double due)> destroys = new List<(Object, double)>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int building;
        static int pendingScene = -1;

        public static int frameCount { get; private set; }
        // Called at the end of every frame: the host plays animation events here.
        public static event Action FrameEnded;
        public static int scene { get; private set; } = -1;
        public static bool quit { get; internal set; }
        public static readonly List<string> errors = new List<string>();

        // Everything the host made or the game instantiated that is not destroyed, in creation order.
        public static IEnumerable<GameObject> All => objects.Where(g => !g.destroyed).ToList();
        internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed && g.activeInHierarchy);

        public static void RegisterScene(int index, Action build) => scenes[index] = build;

        // Builds objects with no Awake or OnEnable until the whole lot is made and set, as a scene loads.
        public static void Build(Action build)
        {
            int first = objects.Count;
            building++;
            try { build(); }
            finally { building--; }
            foreach (GameObject g in objects.Skip(first)) foreach (Component c in g.components) Serialized(c);
            if (building == 0) foreach (GameObject g in objects.ToList()) if (g.transform.parent is null) Refresh(g);
        }

        public static void LoadScene(int index)
        {
            foreach (GameObject g in objects.ToList()) if (!g.destroyed && g.transform.parent is null) DestroyNow(g);
            objects.Clear();
            coroutines.Clear();
            destroys.Clear();
            pendingScene = -1;
            scene = index;
            Build(scenes[index]);
        }

        // Clears every object, scene, saved preference and setting: a fresh engine, for tests.
        public static void Reset()
        {
            objects.Clear(); coroutines.Clear(); destroys.Clear(); scenes.Clear(); errors.Clear();
            pendingScene = -1; scene = -1; quit = false; frameCount = 0; FrameEnded = null;
            Time.Reset(); Input.Reset(); PlayerPrefs.DeleteAll(); AudioListener.volume = 1f;
            EventSystems.EventSystem.current.currentSelectedGameObject = null;
        }

        internal static void RequestScene(int index) => pendingScene = index;
        internal static void Register(GameObject g) => objects.Add(g);

        // Runs Awake, OnEnable and OnDisable for the behaviours of g and its children as their state now asks.
        internal static void Refresh(GameObject g)
        {
            if (building > 0 || g is null || g.destroyed) return;
            // A trigger switched off with a collider inside it sends the exit, as Physics 2D's callbacks on disable do.
            foreach (Collider2D c in g.components.OfType<Collider2D>().Where(c => !c.enabled && c.inside != null).ToList())
            {
                Collider2D other = c.inside;
                c.inside = null;
                Send(g, "OnTriggerExit2D", other);
            }
            foreach (Component c in g.components.ToList())
            {
                if (!(c is MonoBehaviour m) || m.destroyed) continue;
                bool on = g.activeInHierarchy && m.enabled;
                if (g.activeInHierarchy && !m.awoken) { m.awoken = true; Call(m, "Awake"); }
                if (on && !m.notified) { m.notified = true; Call(m, "OnEnable"); }
                else if (!on && m.notified) { m.notified = false; Call(m, "OnDisable"); }
                if (!g.activeInHierarchy) StopCoroutines(m);
            }
            foreach (Transform child in g.transform.children.ToList()) Refresh(child.gameObject);
        }

        internal static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original is GameObject g ? g : ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = null;
            building++;
            try
            {
                copy = CloneTree(source, null, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map.ToList()) if (pair.Key is Component from) { CopyFields(from, (Component)pair.Value, map); Serialized((Component)pair.Value); }
            }
            finally { building--; }
            if (building == 0) Refresh(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            copy.tag = source.tag;
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (parent != null) copy.transform.SetParent(parent, false);
            foreach (Component c in source.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType());
                n.gameObject = copy;
                copy.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        // Public and [SerializeField] fields of the game's scripts, and the stand-in's own state, as Unity
        // serialises them: references into the copied hierarchy point at the copy; dictionaries are not copied.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                bool own = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
                    if (!own && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (Copy(f.GetValue(from), map, out object value)) f.SetValue(to, value);
                }
            }
        }

        // As Unity's serialiser leaves a script's fields: a string is never null, nor an array or a list.
        static void Serialized(Component c)
        {
            if (c.GetType().Assembly == typeof(Engine).Assembly) return;
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.IsDefined(typeof(NonSerializedAttribute)) || !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || f.GetValue(c) != null) continue;
                if (f.FieldType == typeof(string)) f.SetValue(c, "");
                else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
            }
        }

        static bool Copy(object v, Dictionary<Object, Object> map, out object result)
        {
            result = v;
            switch (v)
            {
                case null: return true;
                case Object o: result = map.TryGetValue(o, out Object m) ? m : o; return true;
                case string _: return true;
                case UnityEventBase e: result = e.CopyWith(o => Copy(o, map, out object r) ? r as Object : o); return true;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) { Copy(a.GetValue(i), map, out object e2); arr.SetValue(e2, i); }
                    result = arr; return true;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e3 in l) { Copy(e3, map, out object r3); list.Add(r3); }
                    result = list; return true;
            }
            // A field holding any other reference, such as an instance of a [System.Serializable]
            // class, is left as the new component made it, whereas Unity copies such classes into
            // the clone.
            return v.GetType().IsValueType;
        }

        internal static void Destroy(Object o, float t)
        {
            if (o is null || o.destroyed) return;
            destroys.Add((o, t > 0f ? Time.time + t : double.MinValue));
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (Transform child in g.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in g.components.ToList()) DestroyNow(c);
                g.destroyed = true;
                g.transform.parentT?.children.Remove(g.transform);
            }
            else if (o is Component c)
            {
                // Only OnDisable is sent here and no OnDestroy message is ever called, unlike
                // Unity, which calls OnDestroy on scripts that were awoken.
                if (c is MonoBehaviour m && m.notified) { m.notified = false; Call(m, "OnDisable"); }
                if (c is MonoBehaviour mb) StopCoroutines(mb);
                c.destroyed = true;
                if (!(c is Transform)) c.gameObject.components.Remove(c);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine, frame = frameCount };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines) if (c.routine == routine) c.done = true;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines) if (c.owner == (object)owner) c.done = true;
        }

        static void Step(Coroutine co)
        {
            co.frame = frameCount;
            try
            {
                while (true)
                {
                    IEnumerator top = co.stack.Peek();
                    if (!top.MoveNext())
                    {
                        co.stack.Pop();
                        if (co.stack.Count == 0) { co.done = true; return; }
                        continue;
                    }
                    switch (top.Current)
                    {
                        case WaitForSeconds w: co.wakeScaled = Time.time + w.seconds; return;
                        case WaitForSecondsRealtime w: co.wakeUnscaled = Time.unscaledTime + w.seconds; return;
                        case Coroutine c: co.waitFor = c; return;
                        case IEnumerator inner: co.stack.Push(inner); continue;
                        default: return; // null or anything else: the next frame
                    }
                }
            }
            catch (Exception e) { co.done = true; Log(co.owner, e); }
        }

        static bool Ready(Coroutine co)
        {
            if (co.frame >= frameCount) return false;
            if (co.waitFor != null && !co.waitFor.done) return false;
            return Time.time >= co.wakeScaled && Time.unscaledTime >= co.wakeUnscaled;
        }

        // One frame of dt seconds, in Unity's order.
        public static void Frame(float dt)
        {
            frameCount++;
            Time.Advance(dt);
            var behaviours = Live().SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(m => m.enabled).ToList();
            foreach (MonoBehaviour m in behaviours)
            {
                if (m.started || m.destroyed) continue;
                m.started = true;
                if (Call(m, "Start") is IEnumerator routine) StartCoroutine(m, routine);
            }
            behaviours = behaviours.Where(m => m.started).ToList();
            if (Time.timeScale > 0f)
            {
                // FixedUpdate runs once per frame here while time is not stopped, not on Unity's
                // fixed timestep, which can run it zero or several times in one frame.
                foreach (MonoBehaviour m in behaviours) if (Runs(m)) Call(m, "FixedUpdate");
                // Bodies only move by velocity times deltaTime, with no gravity or collisions, and
                // only FreezeAll stops them, so FreezePositionX or FreezePositionY alone does not
                // hold an axis as it does in Unity.
                foreach (Rigidbody2D body in Live().SelectMany(g => g.components.OfType<Rigidbody2D>()).ToList())
                    if (body.constraints != RigidbodyConstraints2D.FreezeAll)
                        body.transform.position = body.transform.position + (Vector3)body.velocity * Time.deltaTime;
            }
            foreach (MonoBehaviour m in behaviours) if (Runs(m)) Call(m, "Update");
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (Ready(co)) { co.waitFor = null; Step(co); }
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var d in destroys.Where(d => d.due <= Time.time).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.target);
            }
            objects.RemoveAll(g => g.destroyed);
            FrameEnded?.Invoke();
            Input.EndFrame();
            if (pendingScene >= 0) LoadScene(pendingScene);
        }

        static bool Runs(MonoBehaviour m) => !m.destroyed && m.enabled && m.gameObject.activeInHierarchy;

        // Calls a message method of the game's scripts, whatever its access, if the script has one.
        public static object Call(MonoBehaviour m, string method, params object[] args)
        {
            Type type = m.GetType();
            if (!methods.TryGetValue((type, method), out MethodInfo info))
            {
                for (Type t = type; t != null && info == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    info = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(mi => mi.Name == method && mi.GetParameters().Length == args.Length);
                methods[(type, method)] = info;
            }
            if (info == null) return null;
            try { return info.Invoke(m, args); }
            catch (TargetInvocationException e) { Log(m, e.InnerException); return null; }
        }

        // Sends a message (a trigger, a collision, the mouse) to the behaviours of one object.
        public static void Send(GameObject target, string method, params object[] args)
        {
            foreach (MonoBehaviour m in target.components.OfType<MonoBehaviour>().ToList()) if (!m.destroyed) Call(m, method, args);
        }

        // The host's contacts: other walks into (or out of) the triggers of target, which keep it while it is inside.
        public static void Trigger(GameObject target, Collider2D other, bool enter)
        {
            foreach (Collider2D c in target.components.OfType<Collider2D>()) c.inside = enter && c.enabled && c.isTrigger ? other : null;
            Send(target, enter ? "OnTriggerEnter2D" : "OnTriggerExit2D", other);
        }

        static void Log(Object where, Exception e)
        {
            string line = $"{e.GetType().Name} in {where?.GetType().Name} on {where?.name}: {e.Message}";
            errors.Add(line + "\n" + e.StackTrace);
            Console.Error.WriteLine(line);
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        internal static double time, unscaledTime;
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
        }
        internal static void Reset() { timeScale = 1f; deltaTime = unscaledDeltaTime = 0f; time = unscaledTime = 0; }
    }

    public enum KeyCode { None, Space, Escape }

    public static class Input
    {
        static readonly HashSet<string> down = new HashSet<string>(), held = new HashSet<string>();
        // The host presses a key: it is down for the next frame only.
        public static void Press(string key) => down.Add(key.ToLowerInvariant());
        public static void Hold(string key) => held.Add(key.ToLowerInvariant());
        public static void Release(string key) => held.Remove(key.ToLowerInvariant());
        internal static void EndFrame() => down.Clear();
        internal static void Reset() { down.Clear(); held.Clear(); }

        public static bool GetKeyDown(string name) => down.Contains(name.ToLowerInvariant());
        public static bool GetKeyDown(KeyCode key) => down.Contains(key.ToString().ToLowerInvariant());
        public static bool GetButton(string name) => held.Contains(name.ToLowerInvariant());
        /// <summary>
        /// Axes read only the held keys right, left, up and down, and any other axis name gives 0,
        /// whereas Unity reads the axes set in its input settings and throws for one it does not
        /// define.
        /// </summary>
        public static float GetAxisRaw(string axis) => axis == "Horizontal" ? Axis("right", "left") : axis == "Vertical" ? Axis("up", "down") : 0f;
        static float Axis(string plus, string minus) => (held.Contains(plus) ? 1f : 0f) - (held.Contains(minus) ? 1f : 0f);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Kept in memory only, so values do not outlive the process as Unity's saved preferences
        /// do.
        /// </summary>
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => prefs[key] = value;
        public static void DeleteAll() => prefs.Clear();
    }

    public static class Application
    {
        /// <summary>
        /// Only raises a flag for the host to read; nothing stops running.
        /// </summary>
        public static void Quit() => Engine.quit = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // At the end of the frame, as Unity does.
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex);
    }
}
