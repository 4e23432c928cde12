// Stand-in for the Unity engine: the host's entry (build scenes, set input, run frames), the player
// loop (lifecycle, Invoke, coroutines, destroys, scene loads), time, input and the log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The host's part: what the engine's editor and player loop would do.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object target, float due)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo[]> methodCache = new Dictionary<(Type, string, int), MethodInfo[]>();

        internal static bool inFrame;
        internal static int frameCount;
        static float fixedTime;
        internal const float FixedDeltaTime = 0.02f;

        internal static readonly List<string> sceneNames = new List<string>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static Scene activeScene = new Scene("", -1);
        static int pendingLoad = -1;
        static readonly List<AsyncOperation> pendingOperations = new List<AsyncOperation>();

        internal static Vector3 mousePosition;
        internal static bool mouseHeld, mouseWasHeld;
        internal static Touch[] touches = new Touch[0];
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly Dictionary<string, int> prefs = new Dictionary<string, int>();

        /// <summary>Screen size in pixels, for the camera's conversions.</summary>
        public static int ScreenWidth = 1920, ScreenHeight = 1080;

        /// <summary>Every error logged: by Debug.LogError, or an exception thrown by a script.</summary>
        public static readonly List<string> Errors = new List<string>();

        /// <summary>Forgets every object, time, input, prefs, scenes and layers.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects) go.destroyed = true;
            objects.Clear(); behaviours.Clear(); routines.Clear(); invokes.Clear(); destroys.Clear();
            inFrame = false; frameCount = 0; fixedTime = 0;
            Time.time = 0; Time.deltaTime = 0; Time.timeScale = 1;
            sceneNames.Clear(); builders.Clear(); activeScene = new Scene("", -1); pendingLoad = -1; pendingOperations.Clear();
            mousePosition = Vector3.zero; mouseHeld = mouseWasHeld = false; touches = new Touch[0]; axes.Clear();
            prefs.Clear(); Errors.Clear();
            LayerMask.ResetLayers();
            Physics.ResetState();
            Random.generator = new System.Random(0);
            ScreenWidth = 1920; ScreenHeight = 1080;
        }

        /// <summary>Adds a scene to the build list; the builder fills it each time it loads.</summary>
        public static void AddScene(string name, Action builder = null)
        {
            sceneNames.Add(name);
            if (builder != null) builders[name] = builder;
        }

        /// <summary>Makes the object a prefab: never updated or found, only copied by Instantiate.</summary>
        public static void MarkAsset(GameObject go)
        {
            go.isAsset = true;
            objects.Remove(go);
            behaviours.RemoveAll(mb => mb.gameObject == go);
            foreach (Transform child in go.transform) MarkAsset(child.gameObject);
        }

        public static void SetMouse(Vector3 screenPosition, bool pressed)
        {
            mousePosition = screenPosition;
            mouseHeld = pressed;
        }

        public static void SetTouches(params Touch[] current) => touches = current;

        public static void SetAxis(string name, float value) => axes[name] = value;

        /// <summary>Runs that many frames of that delta time.</summary>
        public static void Step(int frames = 1, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < frames; i++) Frame(deltaTime);
        }

        static void Frame(float dt)
        {
            inFrame = true;
            frameCount++;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;

            // Scripts not yet woken get Awake here, at the start of a frame, so a script added
            // between frames waits for the next Step. Unity instead calls Awake as soon as the
            // script is added to an active object.
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy) Awaken(mb);
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.awoken && !mb.started && Runs(mb))
                {
                    mb.started = true;
                    Message(mb, "Start");
                }

            // In this stub, a frame of any length is caught up in full, with as many fixed steps
            // as it needs. Unity caps a frame's time at Time.maximumDeltaTime, so one long frame
            // there runs fewer FixedUpdate calls.
            while (fixedTime + FixedDeltaTime <= Time.time + 1e-5f)
            {
                fixedTime += FixedDeltaTime;
                Time.deltaTime = FixedDeltaTime;
                Each("FixedUpdate");
                Physics.Step(FixedDeltaTime);
            }
            Time.deltaTime = dt * Time.timeScale;

            Each("Update");
            AI.NavMeshAgent.StepAll();
            RunInvokes();
            RunRoutines();
            Each("LateUpdate");
            foreach (var d in destroys.ToArray())
                if (d.due <= Time.time + 1e-5f)
                {
                    destroys.Remove(d);
                    DestroyNow(d.target);
                }
            mouseWasHeld = mouseHeld;
            inFrame = false;
            if (pendingLoad >= 0)
            {
                int index = pendingLoad;
                pendingLoad = -1;
                LoadNow(index);
            }
        }

        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

        static void Each(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && Runs(mb)) Message(mb, message);
        }

        static void Awaken(MonoBehaviour mb)
        {
            mb.awoken = true;
            Message(mb, "Awake");
        }

        /// <summary>During a frame, scripts of a newly active object wake at once.</summary>
        internal static void AwakeIfInFrame(GameObject root)
        {
            if (!inFrame || root.isAsset || !root.activeInHierarchy) return;
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy && IsUnder(mb.transform, root.transform))
                    Awaken(mb);
        }

        internal static bool IsUnder(Transform t, Transform root) => t == root || (t.parent != null && IsUnder(t.parent, root));

        static void Message(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMessage(mb.GetType(), name, null, false);
            if (m != null) Call(mb, m, null);
        }

        /// <summary>The method of that name, public or private, that fits the argument best.</summary>
        internal static MethodInfo FindMessage(Type type, string name, object value, bool hasValue)
        {
            if (hasValue)
                foreach (MethodInfo m in Methods(type, name, 1))
                {
                    Type p = m.GetParameters()[0].ParameterType;
                    if (value == null ? !p.IsValueType : p.IsInstanceOfType(value)) return m;
                }
            MethodInfo[] none = Methods(type, name, 0), one = Methods(type, name, 1);
            return none.Length > 0 ? none[0] : !hasValue && one.Length > 0 ? one[0] : null;
        }

        static MethodInfo[] Methods(Type type, string name, int parameters)
        {
            if (methodCache.TryGetValue((type, name, parameters), out MethodInfo[] found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == parameters) list.Add(m);
            return methodCache[(type, name, parameters)] = list.ToArray();
        }

        /// <summary>Calls a script; what it throws is logged and the frame goes on.</summary>
        internal static void Call(MonoBehaviour mb, MethodInfo m, object value)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
                args = new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time) =>
            invokes.Add((owner, method, Time.time + time));

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(i => i.owner == owner && i.method == method);

        static void RunInvokes()
        {
            var due = invokes.FindAll(i => i.due <= Time.time + 1e-5f);
            due.Sort((a, b) => a.due.CompareTo(b.due));
            foreach (var i in due)
            {
                invokes.Remove(i);
                if (i.owner.destroyed) continue;
                MethodInfo[] m = Methods(i.owner.GetType(), i.method, 0);
                if (m.Length == 0) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else Call(i.owner, m[0], null);
            }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            routines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                routines.Remove(c);
                return;
            }
            c.resumeFrame = frameCount + 1;
            // Only WaitForSeconds holds a coroutine for longer than one frame here. Anything else
            // it yields, such as a nested coroutine, an AsyncOperation or WaitForEndOfFrame,
            // resumes it next frame. Unity waits for the nested routine or the load to finish, and
            // resumes after WaitForEndOfFrame within the same frame.
            c.resumeTime = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }

        static void RunRoutines()
        {
            foreach (Coroutine c in routines.ToArray())
                if (routines.Contains(c) && frameCount >= c.resumeFrame && Time.time + 1e-5f >= c.resumeTime)
                    Advance(c);
        }

        internal static void StopInactiveRoutines() => routines.RemoveAll(r => !r.owner.gameObject.activeInHierarchy);

        internal static void ScheduleDestroy(Object target, float t) => destroys.Add((target, Time.time + t));

        internal static void DestroyNow(Object target)
        {
            if (target.destroyed) return;
            if (target is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                go.transform.Attach(null);
                objects.Remove(go);
            }
            else if (target is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else target.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                // Destroying a script sends it only OnDestroy in this stub. Unity first sends
                // OnDisable to a script that is enabled on an active object.
                if (mb.awoken) Message(mb, "OnDestroy");
                behaviours.Remove(mb);
                routines.RemoveAll(r => r.owner == mb);
                invokes.RemoveAll(i => i.owner == mb);
            }
            c.destroyed = true;
        }

        /// <summary>Copies the object, its children and components, fields as they are; the copy joins the scene.</summary>
        internal static GameObject Copy(GameObject original, Action<Transform> place)
        {
            GameObject root = CopyTree(original, null);
            root.name = original.name + "(Clone)";
            place?.Invoke(root.transform);
            // Outside a frame, the copy's scripts wake only at the next Step. In Unity,
            // Instantiate calls Awake on an active copy before it returns.
            AwakeIfInFrame(root);
            return root;
        }

        static GameObject CopyTree(GameObject original, Transform parent)
        {
            var go = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            go.SetActive(original.activeSelf);
            go.transform.CopyPose(original.transform);
            go.transform.Attach(parent);
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                Component copy = c.Copy();
                copy.go = go;
                go.components.Add(copy);
                if (copy is MonoBehaviour mb) behaviours.Add(mb);
            }
            foreach (Transform child in original.transform) CopyTree(child.gameObject, go.transform);
            return go;
        }

        internal static AsyncOperation RequestLoad(int index, string name = null)
        {
            if (index < 0 || index >= sceneNames.Count)
            {
                Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var operation = new AsyncOperation();
            pendingOperations.Add(operation);
            if (inFrame) pendingLoad = index;
            else LoadNow(index);
            return operation;
        }

        /// <summary>Destroys every object not kept by DontDestroyOnLoad, then builds the scene.</summary>
        static void LoadNow(int index)
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && !go.kept) DestroyNow(go);
            activeScene = new Scene(sceneNames[index], index);
            if (builders.TryGetValue(sceneNames[index], out Action build)) build();
            foreach (AsyncOperation operation in pendingOperations) operation.isDone = true;
            pendingOperations.Clear();
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Reads what the host set before the frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition => Engine.mousePosition;
        /// <summary>
        /// Only button 0 is modelled here, so buttons 1 and 2 always read as up. Unity reports the
        /// right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && Engine.mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && Engine.mouseHeld && !Engine.mouseWasHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && !Engine.mouseHeld && Engine.mouseWasHeld;
        public static int touchCount => Engine.touches.Length;
        public static Touch GetTouch(int index) => Engine.touches[index];
        /// <summary>
        /// An axis that was never set reads 0 in this stub. Unity throws an ArgumentException for
        /// an axis not set up in its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => Engine.axes.TryGetValue(axisName, out float v) ? v : 0;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);

        public static void LogError(object message)
        {
            Engine.Errors.Add(message?.ToString());
            Console.Error.WriteLine("Error: " + message);
        }

        /// <summary>
        /// Both draw nothing in this stub, while Unity draws the lines in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// These draw calls are empty here, while Unity draws the shapes in the Scene view when
        /// gizmos are shown.
        /// </summary>
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
