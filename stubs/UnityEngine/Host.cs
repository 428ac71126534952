// Stand-in for the Unity player loop: one static world of objects, messages sent by reflection,
// coroutines, Invoke, scene loading, input and the plain 2D physics step. Host is the one
// host-facing class that Unity itself does not have.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 60f;

        public static List<string> Errors { get; } = new List<string>();
        public static string SceneName { get; private set; }

        /// <summary>Every object of the world, active or not.</summary>
        public static IEnumerable<GameObject> Objects => World.objects;
        public static int FrameCount { get; private set; }

        /// <summary>Starts a fresh world: no objects, no prefs, time scale 1, no input.</summary>
        public static void Reset()
        {
            foreach (GameObject go in World.objects.ToList())
            {
                World.DestroyObject(go);
            }
            World.objects.Clear();
            World.behaviours.Clear();
            World.routines.Clear();
            World.invokes.Clear();
            World.scenes.Clear();
            World.pendingScene = null;
            World.guiClick = null;
            Errors.Clear();
            PlayerPrefs.DeleteAll();
            Time.Reset();
            Random.InitState(0);
            Input.Clear();
            Application.isMobilePlatform = false;
            Application.targetFrameRate = -1;
            SceneName = null;
            FrameCount = 0;
            Advertisements.Advertisement.ResetStandIn();
            Purchasing.UnityPurchasing.ResetStandIn();
            Facebook.Unity.FB.ResetStandIn();
            GoogleMobileAds.Api.InterstitialAd.ShownCount = 0;
        }

        public static void RegisterScene(string name, Action builder)
        {
            World.scenes[name] = builder;
        }

        /// <summary>Destroys every object not kept by DontDestroyOnLoad and builds the named scene.</summary>
        public static void LoadScene(string name)
        {
            World.pendingScene = null;
            if (World.pendingOperation != null)
            {
                World.pendingOperation.isDone = true;
                World.pendingOperation = null;
            }
            foreach (GameObject go in World.objects.Where(o => o.transform.parent == null && !o.keep).ToList())
            {
                World.DestroyObject(go);
            }
            SceneName = name;
            if (World.scenes.TryGetValue(name, out Action builder))
            {
                builder();
            }
            else
            {
                // By now the old scene is destroyed and SceneName changed; Unity instead refuses
                // an unknown scene and keeps the current one.
                Console.WriteLine("Scene " + name + " is not built in this host.");
            }
        }

        public static void Frame()
        {
            FrameCount++;
            Time.Advance();
            World.RunPending();
            if (Time.deltaTime > 0)
            {
                // FixedUpdate and the physics step run once per frame with that frame's deltaTime,
                // not on Unity's fixed timestep, and not at all while timeScale is zero.
                World.Broadcast("FixedUpdate");
                Physics2D.Step(Time.deltaTime);
            }
            World.Broadcast("Update");
            World.RunRoutines();
            World.RunInvokes();
            // Sent once per frame, whereas Unity calls OnGUI at least twice per frame, for layout
            // and for repaint.
            World.Broadcast("OnGUI");
            World.guiClick = null;
            Input.Clear();
            if (World.pendingScene != null)
            {
                LoadScene(World.pendingScene);
            }
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        public static void Run(float seconds)
        {
            Frames(Mathf.RoundToInt(seconds * 60));
        }

        /// <summary>Fire1 (a tap or click) goes down at the given screen point for the next frame.</summary>
        public static void Tap(float x = 360, float y = 640)
        {
            Input.mousePosition = new Vector3(x, y);
            Input.buttonDown = true;
        }

        /// <summary>One touch for the next frame; as on a phone, it also moves the mouse and Fire1.</summary>
        public static void Touch(float x, float y, TouchPhase phase)
        {
            Input.touches.Add(new Touch { position = new Vector2(x, y), phase = phase });
            Input.mousePosition = new Vector3(x, y);
            Input.buttonDown = phase == TouchPhase.Began;
            Input.buttonUp = phase == TouchPhase.Ended;
        }

        /// <summary>The IMGUI button with this label answers true during the next frame's OnGUI.</summary>
        public static void ClickGui(string label)
        {
            World.guiClick = label;
        }

        public static void Pause(bool paused)
        {
            World.Broadcast("OnApplicationPause", paused);
        }

        public static void Quit()
        {
            World.Broadcast("OnApplicationQuit");
        }
    }

    internal static class World
    {
        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
        }

        internal class Routine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public Func<bool> ready;
            public int frame;
            public Coroutine handle;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pendingScene;
        internal static AsyncOperation pendingOperation;
        internal static string guiClick;
        private static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

        internal static IEnumerable<T> Components<T>()
        {
            return objects.SelectMany(o => o.components).OfType<T>();
        }

        private static MethodInfo[] Methods(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo[] found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name));
                }
                methods[(type, name)] = found = list.ToArray();
            }
            return found;
        }

        /// <summary>Calls a method by name on a behaviour, as Unity's messages do; an exception is logged, not thrown.</summary>
        internal static void Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo method = Methods(mb.GetType(), name).FirstOrDefault(m => m.GetParameters().Length == args.Length);
            if (method != null)
            {
                // A message method that returns IEnumerator, such as an IEnumerator Start, is
                // invoked but its result is dropped, so its body never runs; Unity starts such a
                // method as a coroutine.
                Guard(() => method.Invoke(mb, args));
            }
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e;
                Host.Errors.Add(inner.ToString());
                Console.WriteLine("Exception: " + inner.GetType().Name + ": " + inner.Message + "\n" + inner.StackTrace);
            }
        }

        private static bool Live(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.gameObject.activeInHierarchy;
        }

        internal static void RunPending()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                List<MonoBehaviour> pending = behaviours.Where(mb => !mb.started && Live(mb)).ToList();
                if (pending.Count == 0)
                {
                    return;
                }
                foreach (MonoBehaviour mb in pending.Where(mb => !mb.awoken))
                {
                    if (Live(mb))
                    {
                        mb.awoken = true;
                        Call(mb, "Awake");
                        if (mb.enabled && Live(mb))
                        {
                            Call(mb, "OnEnable");
                        }
                    }
                }
                foreach (MonoBehaviour mb in pending)
                {
                    if (!mb.started && mb.enabled && Live(mb))
                    {
                        mb.started = true;
                        Call(mb, "Start");
                    }
                }
            }
        }

        internal static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
            {
                if (mb.started && mb.enabled && Live(mb))
                {
                    Call(mb, message, args);
                }
            }
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (!active)
                {
                    routines.RemoveAll(r => r.owner == mb);
                }
                if (mb.awoken && mb.enabled)
                {
                    Call(mb, active ? "OnEnable" : "OnDisable");
                }
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    ActivationChanged(child.gameObject, active);
                }
            }
        }

        internal static void DestroyObject(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                DestroyObject(child.gameObject);
            }
            foreach (Component c in go.components.ToList())
            {
                DestroyComponent(c);
            }
            go.destroyed = true;
            go.transform.parent?.children.Remove(go.transform);
            objects.Remove(go);
        }

        internal static void DestroyComponent(Component c)
        {
            // Sends no OnDisable or OnDestroy message; Unity sends both to a behaviour that is
            // destroyed.
            c.destroyed = true;
            if (!(c is Transform))
            {
                c.gameObject.components.Remove(c);
            }
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                routines.RemoveAll(r => r.owner == mb);
                invokes.RemoveAll(i => i.owner == mb);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!Live(owner))
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var r = new Routine { owner = owner, handle = new Coroutine() };
            r.stack.Push(routine);
            routines.Add(r);
            Step(r);
            return r.handle;
        }

        /// <summary>Runs a coroutine to its next yield and records what it waits for.</summary>
        private static void Step(Routine r)
        {
            r.frame = Host.FrameCount;
            while (true)
            {
                IEnumerator top = r.stack.Peek();
                bool moved = false;
                Guard(() => moved = top.MoveNext());
                if (!moved)
                {
                    r.stack.Pop();
                    if (r.stack.Count == 0)
                    {
                        r.handle.done = true;
                        routines.Remove(r);
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    r.stack.Push(nested);
                    continue;
                }
                if (yielded is WaitForSeconds wait)
                {
                    float until = Time.time + wait.seconds;
                    r.ready = () => Time.time >= until;
                }
                else if (yielded is CustomYieldInstruction custom)
                {
                    r.ready = () => !custom.keepWaiting;
                }
                else if (yielded is Coroutine other)
                {
                    r.ready = () => other.done;
                }
                else if (yielded is AsyncOperation operation)
                {
                    r.ready = () => operation.isDone;
                }
                else
                {
                    r.ready = () => true;
                }
                return;
            }
        }

        internal static void RunRoutines()
        {
            foreach (Routine r in routines.ToList())
            {
                if (routines.Contains(r) && r.frame < Host.FrameCount && Live(r.owner) && r.ready())
                {
                    Step(r);
                }
            }
        }

        internal static void RunInvokes()
        {
            foreach (Invocation i in invokes.Where(i => Time.time >= i.due).ToList())
            {
                if (invokes.Remove(i) && !i.owner.destroyed)
                {
                    Call(i.owner, i.method);
                }
            }
        }
    }
}
