/*
 * Builds the intro scene and the Facebook example scene. The intro uses the shared camera and
 * effect pools plus a bird, an animated eagle and an IntroController that holds the bird and a
 * hurt sound.
 */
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
            GameScene.MainCamera(null);
            GameObject bird = Make("Bird", null, 0.5f, -1);
            Add<SpriteRenderer>(bird);
            GameObject eagle = Make("Eagle", null, -1, 2);
            Add<Animator>(eagle);
            Add<Eagle>(eagle);
            GameScene.Effects(null);
            Add<IntroController>(Make("IntroController"), "bird", bird.transform, "hurtSFX", Clip("hurt"));
        }

        public static void BuildFacebookExample()
        {
            GameObject menus = Make("FacebookExample");
            foreach (string name in new[] { "AccessTokenMenu", "AppEvents", "AppLinks" })
            {
                // Each type is looked up by name in the "Game" assembly.
                Add(menus, Type.GetType("Facebook.Unity.Example." + name + ", Game"));
            }
        }
    }
}
