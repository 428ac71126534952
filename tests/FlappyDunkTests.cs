using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class FlappyDunkTests : SceneTest
    {
        /// <summary>
        /// Prefs are applied at load, and the one-second wait lets the round start before any
        /// assertion.
        /// </summary>
        private static void StartRound(params string[] prefs)
        {
            Load("MiniGame_FlappyDunk", prefs);
            Run("call MiniGame_FlappyDunk_GameController ActiveGame", "wait 1");
        }

        private static void Pass(int times)
        {
            for (int i = 0; i < times; i++)
            {
                Run("call MiniGame_FlappyDunk_BlockGenerator Pass");
            }
        }

        [Fact]
        public void RoundScoresThroughARingAndEndsOnASpike()
        {
            Boot("MiniGame_FlappyDunk");
            Run("call MiniGame_FlappyDunk_GameController ActiveGame", "wait 1");
            Assert.False(Find("Player").GetComponent<Rigidbody2D>().isKinematic);
            Assert.True(Find("CameraRig").transform.position.x > 0);
            Run("tap");
            Assert.True(Find("Player").GetComponent<Rigidbody2D>().velocity.y > 0);

            float gear = Find("Gear0").transform.localEulerAngles.z;
            Run("trigger Player Ring0Step", "frames 5");
            Assert.Equal("1", Text("Score"));
            Assert.Contains("[sound] pass", Output);
            Assert.NotEqual(gear, Find("Gear0").transform.localEulerAngles.z);
            Assert.Equal("Shoot", Find("Door0Spear2").GetComponent<Animator>().lastTrigger);
            Assert.True(Shown("Ring1"));
            Assert.Equal(15, Find("Ring1").transform.localPosition.x);

            // Hitting the spike shows the result screen after 1.7 s but within 1.9 s, so both
            // waits pin that delay.
            Run("collide Player Ring1Top", "wait 1.7");
            Assert.False(Shown("ResultUI"));
            Run("wait 0.2");
            Assert.True(Shown("ResultUI"));
        }

        [Fact]
        public void PassWrapsTheRingPoolAndTheLastDoorIsBlock12()
        {
            StartRound();
            // Three passes recycle the pool, so Ring0 moves to x 35 and Door0 to x 39.
            Pass(3);
            Assert.Equal("Active", Find("Block12Door").GetComponent<Animator>().lastTrigger);
            Assert.Equal(35, Find("Ring0").transform.localPosition.x);
            Assert.Equal(39, Find("Door0").transform.localPosition.x);
        }

        [Fact]
        public void BestScoreIsSavedAndATieShowsNewBest()
        {
            // With a stored best of 2, a score of 1 keeps the label, a tie at 2 already shows "new
            // Best", and a score of 3 is saved.
            StartRound("pref MiniGameFlappyDunk_BestScore 2");
            Assert.Equal("best: <size=60>2", Text("Best"));
            Pass(1);
            Assert.Equal("best: <size=60>2", Text("Best"));
            Pass(1);
            Assert.Equal("new Best", Text("Best"));
            Pass(1);
            Assert.Equal(3, PlayerPrefs.GetInt("MiniGameFlappyDunk_BestScore"));
        }

        [Fact]
        public void ContinueIsOfferedOnlyOnce()
        {
            StartRound();
            // After the one continue, the player sits about 8 units ahead of the rig and stays
            // unsimulated for up to 1.1 s.
            Run("collide Player Ring0Top", "wait 2", "call MiniGame_FlappyDunk_GameController ContinueClick");
            Assert.False(Shown("ResultUI"));
            Assert.False(Find("ContinueButton").activeSelf);
            Assert.Equal(8, Find("Player").transform.position.x - Find("CameraRig").transform.position.x, 3);
            Assert.False(Find("Player").GetComponent<Rigidbody2D>().simulated);
            Run("wait 1.1");
            Assert.True(Find("Player").GetComponent<Rigidbody2D>().simulated);
        }

        [Fact]
        public void HeartIsCollectedAndClaimedForEnergy()
        {
            StartRound();
            // The bound of 35 passes makes the test fail rather than hang if no heart ever
            // appears.
            for (int i = 0; i < 35 && !Shown("Heart"); i++)
            {
                Pass(1);
            }
            Run("trigger Player Heart", "collide Player Ring0Top", "wait 2");
            Assert.True(Shown("RewardUI"));
            Run("call MiniGame_FlappyDunk_GameController ClaimConcrate");
            Assert.Equal(1, PlayerPrefs.GetInt("MiniGameRewardEnergy"));
        }

        [Fact]
        public void PauseFreezesAndDucksTheMusicUntilUnpause()
        {
            StartRound();
            // Unpausing first makes timeScale 1 whatever state the round started in.
            Run("call MiniGame_FlappyDunk_GameController UnpauseClick");
            Assert.Equal(1, Time.timeScale);
            Run("call MiniGame_FlappyDunk_GameController PauseClick");
            Assert.Equal(0, Time.timeScale);
            Assert.Equal(0.05f, Find("Music").GetComponent<AudioSource>().volume);
            Run("call MiniGame_FlappyDunk_GameController UnpauseClick");
            Assert.Equal(1, Time.timeScale);
            Assert.Equal(1, Find("Music").GetComponent<AudioSource>().volume);
            Assert.False(Shown("PauseUI"));
        }

        [Fact]
        public void EveryFifthExitShowsAnInterstitial()
        {
            StartRound();
            Run("call AdsManager SetAdmobID banner inter 3-5-7");
            // The first loop stops at the first ad. The next four retries show none, and Home is
            // the fifth exit after it, giving the second ad.
            for (int i = 0; i < 5 && InterstitialAd.ShownCount == 0; i++)
            {
                // The 1.2 s wait lets the delayed exit finish before the next click.
                Run("call MiniGame_FlappyDunk_GameController RetryClick", "wait 1.2");
            }
            Assert.Equal(1, InterstitialAd.ShownCount);
            for (int i = 0; i < 4; i++)
            {
                Run("call MiniGame_FlappyDunk_GameController RetryClick", "wait 1.2");
            }
            Assert.Equal(1, InterstitialAd.ShownCount);
            Run("call MiniGame_FlappyDunk_GameController Home", "wait 1.2");
            Assert.Equal(2, InterstitialAd.ShownCount);
            Assert.Equal("Menu", Host.SceneName);
        }
    }
}
