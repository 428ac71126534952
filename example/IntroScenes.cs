using System;
using UnityEngine;
using static Example.Scene;

namespace Example
{
    /// <summary>
    /// The "Intro" scene (the eagle attacks the bird) and the "FacebookExample" scene with the SDK's
    /// example menus.
    /// </summary>
    internal static class IntroScenes
    {
        public static void BuildIntro()
        {
        }

        public static void BuildFacebookExample()
        {
            GameObject menus = Make("FacebookExample");
            foreach (string name in new[] { "AccessTokenMenu", "AppEvents", "AppLinks" })
            {
                Add(menus, Type.GetType("Facebook.Unity.Example." + name + ", Game"));
            }
        }
    }
}
