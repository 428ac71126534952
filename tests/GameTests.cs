/*
 * Drives the Game scene through text commands (call, wait, tap, collide, trigger, touch, frames)
 * and checks the bird's body, sprite, score, coins, prefs and panels. Most tests start through
 * StartRound, which sets prefs in the Intro scene before Game loads, so the scene reads them at
 * its start. The round then starts on the ActiveGame call and waits one second. The tests cover
 * wall scoring, coin pickups, deaths by obstacle name, the spear pin, the shield and booster, and
 * how Continue behaves in story and endless modes.
 */
using Example;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

namespace Tests
{
    public class GameTests : SceneTest
    {
        /// <summary>
        /// Waits one second after ActiveGame because the first test shows the body is still
        /// kinematic at 0.2 seconds and has physics on by 1 second.
        /// </summary>
        internal static void StartRound(params string[] prefs)
        {
            Load("Game", prefs);
            Run("call GameController ActiveGame", "wait 1");
        }

        /// <summary>
        /// Defaults to the Player object, so tests only name another body when they need one.
        /// </summary>
        private static Rigidbody2D Body(string name = "Player") => Find(name).GetComponent<Rigidbody2D>();

        /// <summary>
        /// Returns the sprite's asset name, which tests compare with frame names such as flap0,
        /// dead0 and burnt0.
        /// </summary>
        private static string Sprite(string name = "PlayerSprite") => Find(name).GetComponent<SpriteRenderer>().sprite.name;

        [Fact]
        public void RoundFliesFlapsAndScoresAtEachWall()
        {
            // Boots Game without prefs, so this round runs on whatever defaults the scene uses.
            Boot("Game");
            Run("call GameController ActiveGame", "wait 0.2");
            Assert.True(Body().isKinematic);
            Run("wait 0.8");
            Assert.False(Body().isKinematic);
            // A unit scale shows the bird is not mirrored at the start of the round.
            Assert.Equal(Vector3.one, Find("Player").transform.localScale);

            Run("tap");
            Assert.True(Body().velocity.y > 0);
            Assert.Equal("flap0", Sprite());

            Run("wait 1");
            Assert.Equal("1", Text("Score"));
            // -125 × 0.0165 = -2.0625, so the bird is flying left at that speed, checked to three
            // decimals.
            Assert.Equal(-125 * 0.0165f, Body().velocity.x, 3);
            // After 2.2 more seconds the bird has reached the next wall and the score reads 2.
            Run("wait 2.2");
            Assert.Equal("2", Text("Score"));
        }

        [Fact]
        public void GemsStepsAndSpringsPayCoinsOncePerStep()
        {
            // The Coin pref is set before the scene loads, so the counter starts at 10.
            StartRound("pref Coin 10");
            Assert.Equal("10", Text("Coins"));
            Run("trigger Player Gem");
            Assert.Equal(11, PlayerPrefs.GetInt("Coin"));
            Assert.False(Shown("Gem"));

            Run("collide Player Step1");
            int afterStep = PlayerPrefs.GetInt("Coin");
            // A step pays one or two coins, so from 11 the total is 12 or 13.
            Assert.InRange(afterStep, 12, 13);
            // Touching the same step again 0.6 seconds later must leave the total unchanged.
            Run("wait 0.6", "collide Player Step1");
            Assert.Equal(afterStep, PlayerPrefs.GetInt("Coin"));

            Run("wait 0.6", "collide Player Spring");
            // The spring pays one or two more coins and fires its Animator's Active trigger.
            Assert.InRange(PlayerPrefs.GetInt("Coin"), afterStep + 1, afterStep + 2);
            Assert.Equal("Active", Find("Spring").GetComponent<Animator>().lastTrigger);
        }

        /// <summary>
        /// Each row gives the obstacle, the death sound expected in the output (null for none) and
        /// the sprite the bird shows after dying.
        /// </summary>
        [Theory]
        [InlineData("Block1", "deadBySlicer", "dead0")]
        [InlineData("Collider", "deadByFire", "burnt0")]
        [InlineData("Laser", null, "burnt0")]
        [InlineData("Spike", "dead", "dead0")]
        public void DeathSoundAndSpriteGoByTheObstaclesName(string obstacle, string sound, string sprite)
        {
            StartRound();
            Run("collide Player " + obstacle);
            Assert.True(Shown("ResultUI"));
            Assert.Equal(sprite, Sprite());
            foreach (string death in new[] { "deadBySlicer", "deadByFire", "deadBySpear", "dead" })
            {
                // Needs exactly one of the four death sounds, with its trailing newline, to
                // appear; for Laser none of them may appear.
                Assert.Equal(death == sound, Output.Contains("[sound] " + death + "\n"));
            }
        }

        [Fact]
        public void SpearPinsTheBirdUntilItComesBack()
        {
            StartRound();
            Run("collide Player Spear");
            Assert.Contains("[sound] deadBySpear", Output);
            // The spear makes itself the bird's parent and turns off its physics simulation until
            // Continue undoes both.
            Assert.Equal("Spear", Find("Player").transform.parent.name);
            Assert.False(Body().simulated);

            Run("call GameController ContinueClick");
            Assert.Null(Find("Player").transform.parent);
            Assert.True(Body().simulated);
        }

        [Fact]
        public void HighSkinAbsorbsOneHit()
        {
            // Selects skin index 10, which shows the Invincible overlay.
            StartRound("pref PlayerIndex 10");
            Assert.True(Find("Invincible").GetComponent<SpriteRenderer>().enabled);
            // The first hit breaks the block instead of ending the round, and also adds a point.
            Run("collide Player Block1");
            Assert.False(Shown("ResultUI"));
            Assert.False(Shown("Block1"));
            Assert.Equal("1", Text("Score"));

            Run("collide Player Block6");
            Assert.False(Shown("ResultUI"));
            // A collision right after the absorbed hit still leaves the round running; another
            // collision 0.6 seconds later ends it.
            Run("wait 0.6", "collide Player Block6");
            Assert.True(Shown("ResultUI"));
        }

        [Fact]
        public void ContinueGivesStoryModesAShield()
        {
            // Mode -1 is the story mode used in this test.
            StartRound("pref Mode -1");
            Run("tap", "collide Player Block1", "wait 0.5", "call GameController ContinueClick");
            Assert.True(Shown("GameUI"));
            Run("tap");
            Assert.Equal("flap0", Find("PlayerSprite").GetComponent<SpriteRenderer>().sprite.name);
            // After Continue the bubble is shown, and it breaks Block6 without ending the round.
            Assert.True(Find("ShieldBubble").GetComponent<SpriteRenderer>().enabled);
            Run("collide Player Block6");
            Assert.False(Shown("ResultUI"));
            Assert.False(Shown("Block6"));

            // By 5.1 seconds the shield has worn off, so the Collider hit ends the round; in story
            // mode the broken block stays hidden.
            Run("wait 5.1", "collide Player Collider");
            Assert.True(Shown("ResultUI"));
            Assert.False(Shown("Block6"));
        }

        [Fact]
        public void ContinueGivesEndlessModesABooster()
        {
            StartRound("pref Mode 0");
            Run("collide Player Block1", "call GameController ContinueClick");
            Assert.Contains("[sound] boost", Output);
            // The booster given by Continue puts the bird at the camera rig's height, to three
            // decimals.
            Assert.Equal(Find("CameraRig").transform.position.y, Find("Player").transform.position.y, 3);
        }

        [Fact]
        public void SkippedVideoReleasesTheContinueButton()
        {
            StartRound();
            Run("collide Player Block1");
            // The next video ad ends as skipped, so Continue grants nothing and the dead round
            // stays open.
            Advertisement.NextResult = ShowResult.Skipped;
            // Two clicks log two AD_CLICK events, which shows the button is usable again after the
            // first skipped video.
            Run("call GameController ContinueClick", "call GameController ContinueClick");
            Assert.Equal(2, Facebook.Unity.FB.LoggedEvents.FindAll(e => e.Name == "AD_CLICK").Count);
            Assert.True(Shown("ResultUI"));

            // One frame is enough for Home to switch to the Menu scene.
            Run("call GameController Home", "frames 1");
            Assert.Equal("Menu", Host.SceneName);
        }

        [Fact]
        public void ShieldPickupProtectsForFiveSecondsAndEndlessModesRestoreBlocks()
        {
            StartRound("pref Mode 0");
            Run("trigger Player Shield", "collide Player Block1");
            Assert.False(Shown("ResultUI"));
            Assert.False(Shown("Block1"));
            Assert.Contains("[sound] shield", Output);

            // In endless mode the broken block comes back when the five-second shield ends.
            Run("wait 5.1");
            Assert.True(Shown("Block1"));
            Assert.False(Find("ShieldBubble").GetComponent<SpriteRenderer>().enabled);
        }

        [Fact]
        public void BoosterWindsUpBoostsStopsAtTheWallAndMovesTheNextPickup()
        {
            StartRound();
            // The booster winds up for about 90 frames: it is not zoomed out after 89 frames and
            // is zoomed out two frames later.
            Run("trigger Player Booster", "frames 89");
            Assert.Equal("False", Commands.Call("GameController", "isZoomOut").ToString());
            Run("frames 2");
            Assert.Equal("True", Commands.Call("GameController", "isZoomOut").ToString());
            Assert.True(Shown("SpeedLine"));
            Assert.Equal(6, Body().velocity.y, 3);

            int score = int.Parse(Text("Score"));
            // Dragging from x 360 to x 600 while the touch is held steers the bird to the right.
            Run("touch 360 640 Began", "touch 600 640 Moved");
            Assert.True(Body().velocity.x > 0);
            Run("wait 2");
            // The bird stays within x ±2.4 and scores at most one point while boosting, because
            // the boost stops at the wall.
            Assert.InRange(Find("Player").transform.position.x, -2.4f, 2.4f);
            Assert.InRange(int.Parse(Text("Score")), score, score + 1);
            Run("touch 600 640 Ended");
            Assert.Equal(0, Body().velocity.x);

            // 1.3 seconds later the boost is over, so the speed lines and zoom are gone.
            Run("wait 1.3");
            Assert.False(Shown("SpeedLine"));
            Assert.Equal("False", Commands.Call("GameController", "isZoomOut").ToString());
            // The next pickup's root has been moved 19 to 21 units above the bird.
            Assert.InRange(Get<BlockGenerator>().rootItem - Find("Player").transform.position.y, 19, 21);
        }
    }
}
