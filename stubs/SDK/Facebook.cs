// Stand-in for the Facebook SDK (Facebook.Unity) and the base classes of its example menus
// (Facebook.Unity.Example): no Facebook service is reached. Calls succeed at once and call back;
// app events are printed and kept so a test can read them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        bool Cancelled { get; }
        string Error { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
    }

    public interface IAppLinkResult : IResult
    {
    }

    public interface IAccessTokenRefreshResult : IResult
    {
    }

    internal class Result : ILoginResult, IShareResult, IAppLinkResult, IAccessTokenRefreshResult
    {
        public bool Cancelled { get; set; }
        public string Error { get; set; }
        public string RawResult { get; set; }
    }

    public static class AppEventName
    {
        public const string AchievementUnlocked = "fb_mobile_achievement_unlocked";
    }

    public static class AppEventParameterName
    {
        public const string Description = "fb_description";
    }

    public class AppEvent
    {
        public string Name { get; set; }
        public float? Value { get; set; }
        public Dictionary<string, object> Parameters { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }
        public static string AppId => "000000000000000";

        /// <summary>Every app event logged since the world was reset.</summary>
        public static List<AppEvent> LoggedEvents { get; } = new List<AppEvent>();

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            IsLoggedIn = true;
            Debug.Log("[facebook] logged in with " + string.Join(", ", permissions));
            callback?.Invoke(new Result { RawResult = "{\"access_token\":\"stand-in\"}" });
        }

        public static void ShareLink(Uri contentURL, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Debug.Log("[facebook] shared " + contentURL);
            callback?.Invoke(new Result { RawResult = "{\"link\":\"" + contentURL + "\"}" });
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            LoggedEvents.Add(new AppEvent { Name = logEvent, Value = valueToSum, Parameters = parameters });
            string values = parameters == null ? string.Empty : " " + string.Join(", ", parameters);
            Debug.Log("[facebook] event " + logEvent + (valueToSum == null ? string.Empty : " " + valueToSum) + values);
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            callback(new Result { RawResult = "{\"url\":\"\"}" });
        }

        internal static void ResetStandIn()
        {
            IsInitialized = false;
            IsLoggedIn = false;
            LoggedEvents.Clear();
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                callback?.Invoke(new Result { RawResult = "{\"access_token\":\"stand-in\"}" });
            }

            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
            {
                callback?.Invoke(new Result { RawResult = "{\"deferred_link\":\"\"}" });
            }
        }
    }
}

namespace Facebook.Unity.Example
{
    public static class Constants
    {
        public static bool IsMobile => Application.isMobilePlatform;
    }

    public static class LogView
    {
        public static void AddLog(string log)
        {
            Debug.Log("[log view] " + log);
        }
    }

    public abstract class MenuBase : MonoBehaviour
    {
        public string Status { get; protected set; }
        public IResult LastResponse { get; private set; }

        protected abstract void GetGui();

        protected bool Button(string label)
        {
            return GUILayout.Button(label);
        }

        protected void HandleResult(IResult result)
        {
            LastResponse = result;
            Status = result == null ? "Null Response" : "Success Response";
            LogView.AddLog(GetType().Name + ": " + (result == null ? "null" : result.RawResult));
        }

        protected void OnGUI()
        {
            GetGui();
        }
    }
}
