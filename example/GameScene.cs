/*
 * Builds the main game scene from code: a camera rig with a hidden spike row, the UI canvas and
 * GameController, two walls, the player with its sprites and sounds, and optionally a follower
 * bird. It then adds the knock-out blocks, side spikes and pickups, then the cannons, flame
 * throwers and big laser, then the effect pools and background layers. Each script gets its
 * references through Add's name/value pairs, so the objects are made before the script that holds
 * them. The prefs are read while building, so they must be set before the scene loads.
 */
using System.Linq;
using UnityEngine;
using static Example.Scene;

namespace Example
{
    /// <summary>
    /// The "Game" scene: the bird between two walls, obstacles, pickups, the key and stars, a
    /// cannon, flame throwers, the big laser, the backgrounds, the effect pools and the camera.
    /// The "Mode", "Chapter", "Level" and "PlayerIndex" prefs set the round up as the scripts read
    /// them; "Follower" = 1 adds the follower bird.
    /// </summary>
    internal static class GameScene
    {
        public static void Build()
        {
            GameObject rig = Make("CameraRig");
            Camera cam = MainCamera(rig.transform);
            GameObject spikeRow = Make("SpikeRow", rig.transform, 0, 4.8f, false);
            Box(Make("TopSpike", spikeRow.transform, tag: "Spike"), 5, 0.4f);
            // CameraFlow gets the camera and the spike row, which is made inactive at y 4.8 and
            // carries a 5 × 0.4 box tagged "Spike".
            Add<CameraFlow>(rig, "cam", cam, "spikeRow", spikeRow);

            Transform canvas = Make("Canvas").transform;
            GameObject gameUI = Panel("GameUI", canvas, false);
            Add<GameController>(Make("GameController"),
                "startBtn", Panel("StartButton", canvas),
                "gameUI", gameUI,
                "resultUI", Panel("ResultUI", canvas, false),
                "winUI", Panel("WinUI", canvas, false),
                "scoreText", Text("Score", gameUI.transform, "0"),
                "coinText", Text("Coins", gameUI.transform));

            // A side-scroll level (story chapter 4) is wide: its walls stand far out.
            float wallX = PlayerPrefs.GetInt("Mode", -1) == -1 && PlayerPrefs.GetInt("Chapter", 1) == 4 ? 20f : 2.6f;
            // The walls stand at ±wallX. With Mode unset (its default is -1) and Chapter 4, they
            // sit at ±20; in every other case they sit at ±2.6.
            Wall("LeftWall", -wallX);
            Wall("RightWall", wallX);
            BuildPlayer();
            if (PlayerPrefs.GetInt("Follower", 0) == 1)
            {
                BuildFollower();
            }
            BuildBlocks();
            BuildObstacles();
            // A null parent puts the effect pools at the scene root.
            Effects(null);

            GameObject bg = Make("BGOutside");
            // Five background layers, BGLayer0 to BGLayer4, are children of BGOutside, each with x
            // 5.6.
            Add<BGOutsideController>(bg, "layers", Enumerable.Range(0, 5).Select(i => Make("BGLayer" + i, bg.transform, 5.6f).transform).ToArray());
        }

        /// <summary>
        /// The shared camera builder for every scene: a "Main Camera"-tagged object with
        /// CameraShake, returning its Camera.
        /// </summary>
        public static Camera MainCamera(Transform parent)
        {
            GameObject go = Make("Main Camera", parent, tag: "MainCamera");
            Add<CameraShake>(go);
            return Add<Camera>(go);
        }

        private static void Wall(string name, float x)
        {
            GameObject wall = Make(name, null, x);
            // Walls go on the "Wall" layer and get a thin 0.4 × 200 box, tall enough to bound the
            // whole climb.
            wall.layer = LayerMask.NameToLayer("Wall");
            Box(wall, 0.4f, 200);
        }

        private static void BuildPlayer()
        {
            GameObject player = Make("Player", tag: "Player");
            player.transform.localScale = new Vector3(1.5f, 1.5f, 1);
            Add<Rigidbody2D>(player);
            Box(player, 0.5f, 0.5f);
            Transform p = player.transform;
            // The death light starts inactive; only its SpriteRenderer is handed to the
            // controller.
            GameObject deathLight = Make("DeathLight", p, active: false);
            // Each sprite set has 12 frames. Of the four trail slots in effectPS2, only the first
            // holds a particle system and the rest stay null.
            Add<PlayerController>(player,
                "sr", Add<SpriteRenderer>(Make("PlayerSprite", p)),
                "shieldSR", Renderer("ShieldBubble", p),
                "boosterSR", Renderer("BoosterFlame", p),
                "booster2SR", Renderer("BoosterFlame2", p),
                "shield2SR", Renderer("Invincible", p),
                "lightSR", Add<SpriteRenderer>(deathLight),
                "deadSprites", Sprites("dead", 12),
                "burntSprites", Sprites("burnt", 12),
                "playerSprites", Sprites("bird", 12),
                "flapSprites", Sprites("flap", 12),
                "blowPS", Add<ParticleSystem>(Make("PlayerBlow", p)),
                "instruction", Panel("BoostInstruction", null, false),
                "flapSFX", Clip("flap"), "deadSFX", Clip("dead"), "deadSFX2", Clip("dead2"), "boostSFX", Clip("boost"),
                "hitSFX", Clip("hit"), "collectSFX", Clip("collect"), "shieldSFX", Clip("shield"),
                "stompSFX", Clip("stomp"), "springSFX", Clip("spring"),
                "deadBySlicerSFX", Clip("deadBySlicer"), "deadByFireSFX", Clip("deadByFire"), "deadBySpearSFX", Clip("deadBySpear"),
                "light", Make("Light", null, 0, 0).transform,
                "effectPS", Particles("BirdEffect", p, 4),
                "effectPS2", new[] { Add<ParticleSystem>(Make("BirdEffectTrail0", p)), null, null, null },
                "nonFrictionMat", new PhysicsMaterial2D { name = "NoFriction" },
                "frictionMat", new PhysicsMaterial2D { name = "Friction" });
        }

        /// <summary>
        /// Makes a child sprite that starts disabled, for overlays such as the shield and booster
        /// flames.
        /// </summary>
        private static SpriteRenderer Renderer(string name, Transform parent)
        {
            SpriteRenderer sr = Add<SpriteRenderer>(Make(name, parent));
            sr.enabled = false;
            return sr;
        }

        /// <summary>
        /// The follower starts one unit left of the origin, with index 1 and two-frame sprite sets.
        /// </summary>
        private static void BuildFollower()
        {
            GameObject follower = Make("Follower", null, -1, 0);
            Add<Rigidbody2D>(follower);
            Box(follower, 0.5f, 0.5f);
            Add<BirdFollow>(follower,
                "sr", Add<SpriteRenderer>(follower),
                "deadSprites", Sprites("followerDead", 2),
                "playerSprites", Sprites("follower", 2),
                "flapSprites", Sprites("followerFlap", 2),
                "index", 1);
        }

        /// <summary>The obstacles a shield or booster can knock out, the wall spikes and the pickups.</summary>
        private static void BuildBlocks()
        {
            Transform blocks = Make("Blocks").transform;
            // These five obstacles all start at y 30 with the "Spike" tag; Spike and Hammer below
            // are nested one level deeper under their own parents.
            foreach (string name in new[] { "Block1", "Block6", "Collider", "Spear", "Laser" })
            {
                Box(Make(name, blocks, 0, 30, tag: "Spike"));
            }
            Box(Make("Spike", Make("SpikeGroup", blocks, 0, 32).transform, tag: "Spike"));
            Box(Make("Hammer", Make("HammerArm", blocks, 0, 34).transform, tag: "Spike"));
            Box(Make("Spike2", blocks, 0, 36, tag: "Spike2"));
            Box(Make("Step1", blocks, 0, 38, tag: "Step"));
            Box(Make("Step2", blocks, 0, 40, tag: "Step"));
            GameObject spring = Make("Spring", blocks, 0, 42, tag: "Spring");
            Box(spring);
            Add<Animator>(spring);

            // Five inactive "Spike" objects on each side at x ±2.3 and y -2 to 2, so i = 0 gives y
            // -2.
            GameObject[] left = Enumerable.Range(0, 5).Select(i => Make("LeftSpike" + i, null, -2.3f, i - 2, false, "Spike")).ToArray();
            GameObject[] right = Enumerable.Range(0, 5).Select(i => Make("RightSpike" + i, null, 2.3f, i - 2, false, "Spike")).ToArray();
            Transform items = Make("Items").transform;
            Add<BlockGenerator>(Make("BlockGenerator"),
                "blockHolder", blocks,
                "leftSpikes", left,
                "rightSpikes", right,
                "items", new[] { "ItemShield", "ItemGem", "ItemBooster" }.Select(n => Pickup(n, items, n.Substring(4), false).transform).ToArray());

            // Stand-alone pickups start active. The three star objects share the one "Star" tag.
            foreach (string name in new[] { "Shield", "Booster", "Gem", "Key" })
            {
                Pickup(name, null, name, true);
            }
            foreach (string name in new[] { "1Star", "2Star", "3Star" })
            {
                Pickup(name, null, "Star", true);
            }
        }

        private static GameObject Pickup(string name, Transform parent, string tag, bool active)
        {
            // Every pickup starts at y 20 with a 0.5 × 0.5 trigger box.
            GameObject go = Make(name, parent, 0, 20, active, tag);
            Box(go, 0.5f, 0.5f, true);
            return go;
        }

        private static void BuildObstacles()
        {
            Cannon("Cannon", false);
            Cannon("SightCannon", true);
            GameObject box = Make("Box", null, 1, 50, tag: "Box");
            // Kinematic, so the box is not pushed around by physics.
            Add<Rigidbody2D>(box).isKinematic = true;
            Box(box);

            // Builds the plain and the self-activated flame thrower, each with a trigger box, an
            // animator, a child fire particle system and a 0.5 delay.
            foreach (bool self in new[] { false, true })
            {
                GameObject flame = Make(self ? "SelfFlameThrower" : "FlameThrower", null, 0, 60);
                Add<Animator>(flame);
                Box(flame, 1, 1, true);
                Add<FlameThrowerController>(flame, "firePS", Add<ParticleSystem>(Make(flame.name + "Fire", flame.transform)), "isSelfActivated", self, "delay", 0.5f);
            }

            GameObject laser = Make("BigLaser", null, 0, 70);
            Add<Animator>(laser);
            Box(laser, 5, 0.5f);
            Add<BigLaserController>(laser,
                "laserSR", Add<SpriteRenderer>(laser),
                "ps", Particles("LaserParticle", null, 2),
                "chargeSFX", Clip("charge"));
        }

        private static void Cannon(string name, bool shootOnSight)
        {
            GameObject cannon = Make(name, null, -2, 80);
            Add<Animator>(cannon);
            Box(cannon, 3, 3, true);
            Make(name + "Barrel", cannon.transform);
            // The shoot mark sits 0.5 along x inside the cannon and holds three kinematic 0.3
            // spheres tagged "Box".
            Transform mark = Make(name + "ShootMark", cannon.transform, 0.5f).transform;
            for (int i = 0; i < 3; i++)
            {
                GameObject sphere = Make(name + "Sphere" + i, mark, 0, 0, true, "Box");
                Add<Rigidbody2D>(sphere).isKinematic = true;
                Box(sphere, 0.3f, 0.3f);
            }
            // shootOnSight tells the two variants apart; the field name "cannnonSFX" is passed as
            // it stands.
            Add<CannonShooter>(cannon, "shootOnSight", shootOnSight, "cannnonSFX", Clip("cannon"));
        }

        /// <summary>The effect pools, shared by the main game, the intro and Flappy Dunk.</summary>
        public static void Effects(Transform parent)
        {
            // Shared with the intro and Flappy Dunk. The two explosion objects start inactive for
            // the controller to show.
            Transform fx = Make("Effects", parent).transform;
            Add<EffectController>(fx.gameObject,
                "blowPS", Particles("Blow", fx, 5),
                "gemPS", Particles("GemBurst", fx, 3),
                "feathers", Particles("Feather", fx, 3),
                "blow2PS", Add<ParticleSystem>(Make("Blow2", fx)),
                "speedLine", Panel("SpeedLine", fx, false),
                "explodeFX", new[] { Make("Explode0", fx, active: false), Make("Explode1", fx, active: false) });
        }
    }
}
