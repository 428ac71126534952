// Stand-in for UnityEngine's core services: Time, PlayerPrefs (in memory), Debug (console),
// Application, Input, yield instructions, AsyncOperation, SceneManager and WWW (a real HTTP GET).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public static class Time
    {
        private static float scale = 1;

        public static float timeScale
        {
            get { return scale; }
            set { scale = value; }
        }

        public static float deltaTime { get; private set; }
        /// <summary>
        /// Unity smooths this over recent frames; here it is simply deltaTime.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float time { get; private set; }

        internal static void Advance()
        {
            // Each frame advances game time by exactly timeScale / 60 s, whatever real time
            // passed, unlike Unity's measured frame time.
            deltaTime = scale * Host.FrameTime;
            time += deltaTime;
        }

        internal static void Reset()
        {
            scale = 1;
            deltaTime = 0;
            time = 0;
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory and are cleared by Host.Reset; Unity keeps them on disk
        /// between runs.
        /// </summary>
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static bool isMobilePlatform { get; set; }

        public static void LoadLevel(string name)
        {
            Host.LoadScene(name);
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static bool buttonDown;
        internal static bool buttonUp;
        internal static readonly List<Touch> touches = new List<Touch>();

        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetButtonDown(string buttonName) => buttonName == "Fire1" && buttonDown;
        public static bool GetButtonUp(string buttonName) => buttonName == "Fire1" && buttonUp;
        /// <summary>
        /// Every key reads as not pressed, so no keyboard input ever arrives in this stub.
        /// </summary>
        public static bool GetKeyDown(string key) => false;

        internal static void Clear()
        {
            buttonDown = false;
            buttonUp = false;
            touches.Clear();
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : System.Collections.IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool done;
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool allow = true;
        internal readonly string scene;

        internal AsyncOperation(string scene)
        {
            this.scene = scene;
            World.pendingScene = scene;
            World.pendingOperation = this;
        }

        public bool isDone { get; internal set; }
        public float progress => isDone ? 1f : 0.9f;

        /// <summary>While false the loaded scene waits; when true it replaces the current one at the end of the frame.</summary>
        public bool allowSceneActivation
        {
            get { return allow; }
            set
            {
                allow = value;
                World.pendingScene = value ? scene : (World.pendingScene == scene ? null : World.pendingScene);
            }
        }
    }

    /// <summary>A real HTTP GET; a coroutine that yields it waits until the answer or the failure is in.</summary>
    public class WWW : CustomYieldInstruction
    {
        private readonly Task<byte[]> download;

        public WWW(string url)
        {
            var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
            download = client.GetByteArrayAsync(url);
        }

        public bool isDone => download.IsCompleted;
        public override bool keepWaiting => !Finish();
        public int bytesDownloaded => Finish() && download.Status == TaskStatus.RanToCompletion ? download.Result.Length : 0;
        public string text => bytesDownloaded > 0 ? System.Text.Encoding.UTF8.GetString(download.Result) : string.Empty;

        private bool Finish()
        {
            try
            {
                // Blocks the calling thread for up to 15 s, so reading keepWaiting,
                // bytesDownloaded or text stalls the frame, where Unity's WWW never blocks; a
                // failed request gives 0 bytes and an empty text.
                download.Wait(TimeSpan.FromSeconds(15));
            }
            catch (AggregateException)
            {
            }
            return download.IsCompleted;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return new AsyncOperation(sceneName);
        }
    }
}

namespace UnityEngine.Networking
{
    internal static class NamedByUsing
    {
    }
}

namespace UnityEngine.Events
{
    internal static class NamedByUsing
    {
    }
}

namespace UnityEngine.Analytics
{
    internal static class NamedByUsing
    {
    }
}
