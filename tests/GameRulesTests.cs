using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using static Tests.GameTests;

namespace Tests
{
    public class GameRulesTests : SceneTest
    {
        [Fact]
        public void WallBounceResetsAnAcceleratedSpeedTo125()
        {
            StartRound();
            // A speed of 175 is set, and the wall bounce on scoring resets it to 125, i.e. -125 *
            // 0.0165 = -2.0625 after the turn.
            Scene.Set(Get<PlayerController>(), "velX", 175f);
            Run("wait 1");
            Assert.Equal("1", Text("Score"));
            Assert.Equal(-125 * 0.0165f, Find("Player").GetComponent<Rigidbody2D>().velocity.x, 3);
        }

        [Fact]
        public void KeyClearsTheStoryLevelAndStarsCountOnce()
        {
            StartRound("pref Mode -1", "pref Chapter 3", "pref Level 2");
            Run("trigger Player 2Star");
            Assert.Equal(1, PlayerPrefs.GetInt("Chapter3Level2Star1"));
            Assert.False(Shown("2Star"));
            // The reload triggers 2Star again and adds 3Star, yet TotalStar is 2, so a star
            // already saved is not counted twice.
            Run("load Game", "call GameController ActiveGame", "wait 1", "trigger Player 2Star", "trigger Player 3Star");
            Assert.Equal(2, PlayerPrefs.GetInt("TotalStar"));

            Run("trigger Player Key");
            Assert.Equal(1, PlayerPrefs.GetInt("Chapter3Level2"));
            Assert.True(Shown("WinUI"));
            Run("wait 1");
            Assert.True(Find("PlayerSprite").GetComponent<SpriteRenderer>().color.a < 0.1f);
        }

        [Fact]
        public void NextPickupIsPlacedAheadOfTheClimbingBirdUnlessBoosting()
        {
            StartRound();
            var blocks = Get<BlockGenerator>();
            // The pickup root is 5 above the bird. While boosting nothing is placed; once boosting
            // ends the shield lands on the root and the root rises by 8.
            float root = Find("Player").transform.position.y + 5;
            blocks.isBoosting = true;
            blocks.rootItem = root;
            Run("frames 1");
            Assert.False(Shown("ItemShield"));

            blocks.isBoosting = false;
            Run("frames 1");
            Assert.True(Shown("ItemShield"));
            Assert.Equal(root, Find("ItemShield").transform.position.y);
            Assert.Equal(root + 8, blocks.rootItem);
        }

        [Fact]
        public void KeyOutsideStoryModeIsOnlyTaken()
        {
            StartRound("pref Mode 0");
            Run("trigger Player Key");
            Assert.False(Shown("Key"));
            Assert.False(Shown("WinUI"));
        }

        [Fact]
        public void DarkChapterLightFollowsTheBirdAndChapterFourScrollsSideways()
        {
            StartRound("pref Mode -1", "pref Chapter 2");
            Assert.Equal(Find("Player").transform.position.x, Find("Light").transform.position.x, 1);

            StartRound("pref Mode -1", "pref Chapter 4");
            // Chapter four starts at 50 * 0.0165 = 0.825 sideways, and after 4 s it has passed x
            // 2.6 without a wall bounce scoring.
            Assert.Equal(50 * 0.0165f, Find("Player").GetComponent<Rigidbody2D>().velocity.x, 3);
            Run("wait 4");
            Assert.Equal("0", Text("Score"));
            Assert.True(Find("Player").transform.position.x > 2.6f);
        }

        [Fact]
        public void SpikeModeGrowsSpikesOnTheOppositeWall()
        {
            StartRound("pref Mode 2");
            Run("wait 1");
            Assert.Equal("1", Text("Score"));
            // After the first bounce, at least one of the five left spikes shows and no right
            // spike does.
            Assert.Contains(Enumerable.Range(0, 5), i => Shown("LeftSpike" + i));
            Assert.DoesNotContain(Enumerable.Range(0, 5), i => Shown("RightSpike" + i));
        }

        [Fact]
        public void TrialEffectPlaysThisRunAndEndsAtItsStart()
        {
            // The trial prefs are cleared or set to -1 as the run starts, yet the chosen effect
            // still plays for this run.
            StartRound("pref EFFECT_IsUsingTrial 1", "pref EFFECT_CurrentBirdEffect 2", "pref EFFECT_BirdEffect2 1");
            Assert.True(Find("BirdEffect2").GetComponent<ParticleSystem>().isPlaying);
            Assert.Equal(0, PlayerPrefs.GetInt("EFFECT_IsUsingTrial"));
            Assert.Equal(-1, PlayerPrefs.GetInt("EFFECT_CurrentBirdEffect"));
            Assert.Equal(0, PlayerPrefs.GetInt("EFFECT_BirdEffect2"));
            Assert.Equal(-1, PlayerPrefs.GetInt("EFFECT_EffectFreeTrial2"));
        }

        [Fact]
        public void FollowerTrailsFlapsAndDiesWithTheBird()
        {
            StartRound("pref Follower 1");
            // The flap sprite shows 0.55 s after a tap, and half a second later the follower is
            // level with the bird in x.
            Run("tap", "wait 0.55");
            Assert.Equal("followerFlap1", Find("Follower").GetComponent<SpriteRenderer>().sprite.name);
            Vector3 bird = Find("Player").transform.position;
            Run("wait 0.5");
            Assert.Equal(bird.x, Find("Follower").transform.position.x, 1);

            Run("collide Player Block1", "wait 0.6");
            Assert.Equal("followerDead1", Find("Follower").GetComponent<SpriteRenderer>().sprite.name);
        }

        [Fact]
        public void CannonShootsOnceAtABoxAndLoopsPastAGrabbedSphere()
        {
            StartRound();
            // The second trigger on the same box fires nothing, so exactly one cannon sound is
            // printed; Split's first piece comes before any sound.
            Run("trigger Cannon Box", "trigger Cannon Box");
            Assert.False(Shown("Box"));
            Run("wait 0.65");
            Assert.Equal(20, Find("Box").GetComponent<Rigidbody2D>().velocity.x, 1);
            Assert.Single(Output.Split("[sound] cannon").Skip(1));

            // The grabbed Sphere1 stays at rest while the spheres before and after it are launched
            // at 30.
            Run("collide Player SightCannonSphere1", "trigger SightCannon Player", "wait 1.05");
            Assert.Equal(30, Find("SightCannonSphere0").GetComponent<Rigidbody2D>().velocity.x, 1);
            Run("wait 0.55");
            Assert.Equal(0, Find("SightCannonSphere1").GetComponent<Rigidbody2D>().velocity.x);
            Assert.Equal(30, Find("SightCannonSphere2").GetComponent<Rigidbody2D>().velocity.x, 1);
        }

        [Fact]
        public void FlameThrowersFireOnTheirOwnOrAfterTheDelay()
        {
            StartRound();
            Assert.Equal("Active", Find("SelfFlameThrower").GetComponent<Animator>().lastTrigger);
            // The triggered thrower is still idle at 0.4 s and its fire plays by 0.6 s.
            Run("trigger FlameThrower Player", "wait 0.4");
            Assert.Null(Find("FlameThrower").GetComponent<Animator>().lastTrigger);
            Run("wait 0.2");
            Assert.True(Find("FlameThrowerFire").GetComponent<ParticleSystem>().isPlaying);
        }

        [Fact]
        public void BigLaserChargesShakesAndPlaysItsParticles()
        {
            StartRound();
            Run("call BigLaserController Active 2");
            Assert.True(Shown("BigLaser"));
            // The argument 2 becomes the laser's local y.
            Assert.Equal(2, Find("BigLaser").transform.localPosition.y);
            Assert.Contains("[sound] charge", Output);

            Vector3 rest = Find("Main Camera").transform.localPosition;
            // The camera holds still for 1.7 s of charging and shakes by 1.9 s.
            Run("wait 1.7");
            Assert.Equal(rest, Find("Main Camera").transform.localPosition);
            Run("wait 0.2");
            Assert.NotEqual(rest, Find("Main Camera").transform.localPosition);

            Run("call BigLaserController ActiveParticle 1", "call BigLaserController Deactive");
            Assert.True(Find("LaserParticle1").GetComponent<ParticleSystem>().isPlaying);
            Assert.False(Shown("BigLaser"));
        }

        [Fact]
        public void OutsideBackgroundScrollsAndWraps()
        {
            StartRound();
            Run("call BGOutsideController Active", "frames 10");
            // Ten frames at 0.048 each move the layer from 5.6 to 5.12.
            Assert.Equal(5.6f - 10 * 0.048f, Find("BGLayer0").transform.localPosition.x, 3);
            Run("wait 4");
            Assert.True(Find("BGLayer0").transform.localPosition.x > -5.6f);
            Assert.Equal(-4.39f, Find("BGLayer0").transform.localPosition.y, 3);
        }

        [Fact]
        public void EffectPoolsTakeTheFirstIdleEmitterAndDropWhenAllAreBusy()
        {
            Boot("Intro");
            var effects = Get<EffectController>();
            // The fourth call at x 3 must leave Feather0 at x 0, so a busy emitter is not taken
            // over.
            for (int i = 0; i < 4; i++)
            {
                effects.BlowEffectFeather(new Vector3(i, 0));
            }
            Assert.Equal(2, Find("Feather2").transform.localPosition.x);
            Assert.Equal(0, Find("Feather0").transform.localPosition.x);
        }

        [Fact]
        public void EagleAttackHurtsTheBirdInTheIntro()
        {
            Boot("Intro");
            Run("call Eagle Attack", "frames 1");
            Assert.True(Find("Feather0").GetComponent<ParticleSystem>().isPlaying);
            // The feather burst is placed at the bird, and the camera shake moves it off the
            // origin.
            Assert.Equal(Find("Bird").transform.localPosition, Find("Feather0").transform.localPosition);
            Assert.NotEqual(Vector3.zero, Find("Main Camera").transform.localPosition);
            Assert.Contains("[sound] hurt", Output);
        }
    }
}
