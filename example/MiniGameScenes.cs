/*
 * Builds the two mini-game scenes. Flappy Dunk has a player with a circle collider, a camera rig
 * that follows it, three pooled rings and doors, a heart, the game UI and a gear background. The
 * Defender has twenty pooled eagle groups in four clumps, a launcher with eight balls of four
 * kinds, a catcher, the nest and the game UI. Both use a loading cover that is also listed in
 * Panels for Show.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Example.Scene;

namespace Example
{
    /// <summary>
    /// The two mini-game scenes: "MiniGame_FlappyDunk" and "MiniGame_TheDefender".
    /// </summary>
    internal static class MiniGameScenes
    {
        public static void BuildFlappyDunk()
        {
            GameObject rig = Make("CameraRig");
            GameScene.MainCamera(rig.transform);

            GameObject player = Make("Player", tag: "Player");
            player.transform.localScale = new Vector3(1.5f, 1.5f, 1);
            Add<Rigidbody2D>(player);
            // Unlike the main game's box, this player gets a circle collider.
            Add<CircleCollider2D>(player);
            Transform p = player.transform;
            Add<MiniGame_FlappyDunk_PlayerController>(player,
                "sr", Add<SpriteRenderer>(Make("PlayerSprite", p)),
                "deadSprites", Sprites("dead", 12),
                "playerSprites", Sprites("bird", 12),
                "flapSprites", Sprites("flap", 12),
                "blowPS", Add<ParticleSystem>(Make("PlayerBlow", p)),
                "flapSFX", Clip("flap"), "deadSFX", Clip("dead"), "deadSFX2", Clip("dead2"), "hitSFX", Clip("hit"), "passSFX", Clip("pass"),
                "effectPS", Particles("BirdEffect", p, 4),
                "effectPS2", new ParticleSystem[4]);
            // The rig follows the player transform, set through the field "_transformPlayer".
            Add<MiniGame_FlappyDunk_CameraFlow>(rig, "_transformPlayer", p);

            var rings = new List<Transform>();
            var doors = new List<Transform>();
            for (int i = 0; i < 3; i++)
            {
                // Each ring starts inactive. It has spike caps at y ±0.6 and a 0.2 × 1 "Step"
                // trigger in the gap between them.
                Transform ring = Make("Ring" + i, null, 0, 0, false).transform;
                Box(Make("Ring" + i + "Top", ring, 0, 0.6f, tag: "Spike"), 0.2f, 0.2f);
                Box(Make("Ring" + i + "Bottom", ring, 0, -0.6f, tag: "Spike"), 0.2f, 0.2f);
                Box(Make("Ring" + i + "Step", ring, tag: "Step"), 0.2f, 1, true);
                rings.Add(ring);

                // The third door is named "Block12Door"; the others are Door0 and Door1.
                Transform door = Make(i == 2 ? "Block12Door" : "Door" + i, null, 0, 0, false).transform;
                Add<Animator>(door.gameObject);
                // The i < 2 test means only doors 0 and 1 get spears, three each at y -1, 0 and 1.
                for (int j = 0; i < 2 && j < 3; j++)
                {
                    GameObject spear = Make("Door" + i + "Spear" + j, door, 0, j - 1, tag: "Spike");
                    Add<Animator>(spear);
                    Add<SpearShooter>(spear);
                }
                doors.Add(door);
            }
            // The heart starts inactive with a 0.5 trigger box and the "Heart" tag.
            GameObject heart = Make("Heart", null, 0, 0, false, "Heart");
            Box(heart, 0.5f, 0.5f, true);
            Add<MiniGame_FlappyDunk_BlockGenerator>(Make("BlockGenerator"),
                "player", p,
                "heart", heart.transform,
                "tut", Panel("Hint", null, false).transform,
                "rings", rings,
                "doors", doors);

            Transform canvas = Make("Canvas").transform;
            GameObject gameUI = Panel("GameUI", canvas, false);
            GameObject resultUI = Panel("ResultUI", canvas, false);
            GameObject tap = Make("Tap", canvas);
            // The tap prompt's text is set up front; its transform goes to the controller as
            // "tap".
            Text("TapText", tap.transform, "Tap to play");
            GameObject music = Make("Music");
            Add<MiniGame_FlappyDunk_GameController>(Make("GameController"),
                "pauseUI", Panel("PauseUI", canvas, false),
                "resultUI", resultUI,
                "gameUI", gameUI,
                "startBtn", Panel("StartButton", canvas),
                "rewardUI", Panel("RewardUI", resultUI.transform, false),
                "shiny", Panel("Shiny", canvas),
                "continueBtn", Panel("ContinueButton", resultUI.transform),
                "bgMusic", Add<AudioSource>(music),
                "scoreText", Text("Score", gameUI.transform, "0"),
                "bestText", Text("Best", gameUI.transform),
                "bestResultText", Text("BestResult", resultUI.transform),
                "flash", Image("Flash", canvas, false),
                "loadingBG", LoadingCover(canvas),
                "tap", tap.transform);

            GameObject bg = Make("Background");
            Add<BackGroudController>(bg,
                "_transformGear", Enumerable.Range(0, 3).Select(i => Make("Gear" + i, bg.transform).transform).ToArray(),
                "text", Make("GearText", bg.transform).transform,
                "windUpSFX", new[] { Clip("windUp0"), Clip("windUp1") });
            // Same effect pools as the main game, at the root.
            GameScene.Effects(null);
        }

        public static void BuildTheDefender()
        {
            GameScene.MainCamera(null);
            Transform canvas = Make("Canvas").transform;

            Transform holder = Make("EagleHolder").transform;
            // Four clumps of five groups make 20 pooled groups. Only clump 3 is built as chests.
            for (int clump = 0; clump < 4; clump++)
            {
                Transform c = Make("Clump" + clump, holder).transform;
                for (int group = 0; group < 5; group++)
                {
                    Eagles("Eagles" + clump + "_" + group, c, clump == 3);
                }
            }
            Add<MiniGameEagleAttack_EagleGenerator>(Make("EagleGenerator"), "eagleHolder", holder);

            GameObject launcher = Make("Launcher");
            Transform balls = Make("BallHolder", launcher.transform).transform;
            for (int type = 0; type < 4; type++)
            {
                Transform clump = Make("Balls" + type, balls).transform;
                for (int i = 0; i < 2; i++)
                {
                    // Two inactive balls per kind, tagged "Ball0" to "Ball3". Gravity is off and
                    // each has a 0.3 trigger box.
                    GameObject ball = Make("Ball" + type + "_" + i, clump, 0, 0, false, "Ball" + type);
                    Add<Rigidbody2D>(ball).gravityScale = 0;
                    Box(ball, 0.3f, 0.3f, true);
                    Add<MiniGameEagleAttack_Ball>(ball);
                }
            }
            GameObject elementTop = Make("ElementTop", launcher.transform);
            Add<MiniGameEagleAttack_Launcher>(launcher,
                "ballHolder", balls,
                "lightLauncherSR", Add<SpriteRenderer>(Make("LauncherLight", launcher.transform)),
                "laserLauncherSR", Add<SpriteRenderer>(Make("LauncherLaser", launcher.transform)),
                "currentElement", Add<SpriteRenderer>(Make("CurrentElement", elementTop.transform)),
                "launcherTransforms", Make("LauncherBarrel", launcher.transform).transform,
                "elementTop", elementTop.transform,
                "elementSprites", Sprites("element", 4),
                "fireSFX", Clip("fire"), "noBallSFX", Clip("noBall"), "reloadSFX", Clip("reload"),
                "lightColors", new[] { new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1), new Color(1, 1, 0) });

            // A wide 10 × 1 trigger at y 7.
            GameObject catcher = Make("BallCatcher", null, 0, 7);
            Box(catcher, 10, 1, true);
            Add<BallCatcher>(catcher);

            GameObject nest = Make("Nest", null, 0, -3);
            Add<Animator>(nest);
            GameObject gameUI = Panel("GameUI", canvas);
            GameObject resultUI = Panel("ResultUI", canvas, false);
            // The two tutorial eagles are extra groups at the root, outside EagleHolder.
            Add<MiniGameEagleAttack_GameController>(Make("GameController"),
                "birdNest", nest.transform,
                "birdGroup", Make("BirdGroup", null, 0, -3, false).transform,
                "eagle1", Eagles("TutorialEagle", null, false),
                "eagle2", Eagles("TutorialEagle2", null, false),
                "pauseUI", Panel("PauseUI", canvas, false),
                "resultUI", resultUI,
                "gameUI", gameUI,
                "buttonPanel", Panel("FireButtons", canvas, false),
                "startBtn", Panel("StartButton", canvas),
                "rewardUI", Panel("RewardUI", resultUI.transform, false),
                "tut1", Panel("Tutorial1", canvas, false),
                "tut2", Panel("Tutorial2", canvas, false),
                "tut3", Panel("Tutorial3", canvas, false),
                "bgMusic", Add<AudioSource>(Make("Music")),
                "hideSFX", Clip("hide"), "birdFlySFX", Clip("birdFly"),
                "scoreText", Text("Score", gameUI.transform, "0"),
                "bestText", Text("Best", gameUI.transform),
                "bestResultText", Text("BestResult", resultUI.transform),
                "flash", Image("Flash", canvas, false),
                "loadingBG", LoadingCover(canvas));
        }

        /// <summary>A pooled eagle group, hidden until it is sent out, with one eagle per slot.</summary>
        private static MiniGame_EagleAttack_EagleController Eagles(string name, Transform parent, bool isChest)
        {
            // The group starts inactive at y 6 with a 2 × 1 trigger box and four child slots.
            GameObject group = Make(name, parent, 0, 6, false);
            Box(group, 2, 1, true);
            GameObject[] slots = Enumerable.Range(0, 4).Select(i => Make(name + "Slot" + i, group.transform)).ToArray();
            return Add<MiniGame_EagleAttack_EagleController>(group, "eagles", slots, "isChest", isChest);
        }

        /// <summary>The black cover shown while a scene loads, with its child images.</summary>
        private static Transform LoadingCover(Transform canvas)
        {
            Image cover = Image("LoadingCover", canvas);
            Image("LoadingLogo", cover.transform);
            Image("LoadingText", cover.transform);
            // Adding the cover to Panels makes Show() list it whenever it is active.
            Panels.Add(cover.gameObject);
            return cover.transform;
        }
    }
}
