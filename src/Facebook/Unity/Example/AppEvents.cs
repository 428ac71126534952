/*
 * Logs a sample achievement-unlocked app event with a description parameter when its button is
 * pressed.
 */
namespace Facebook.Unity.Example
{
    using System.Collections.Generic;

    internal class AppEvents : MenuBase
    {
        protected override void GetGui()
        {
            if (Button("Log FB App Event"))
            {
                this.Status = "Logged FB.AppEvent";
                const string eventName = Facebook.Unity.AppEventName.AchievementUnlocked;
                // A null sum logs the event with no value attached.
                float? sum = null;

                var parameters = new Dictionary<string, object>();
                parameters.Add(Facebook.Unity.AppEventParameterName.Description, "Clicked 'Log AppEvent' button");

                FB.LogAppEvent(eventName, sum, parameters);
                // The log line points to the analytics page for this app id.
                LogView.AddLog("You may see results showing up at https://www.facebook.com/analytics/" + FB.AppId);
            }
        }
    }
}
