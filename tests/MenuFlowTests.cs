/*
 * Loads the Menu scene with prefs set beforehand, then checks the effect store, the free gift, the
 * menu tutorial and the video offers. This LoadMenu passes the prefs through unchanged. Tests that
 * must skip the tutorial pass "pref MenuTutorial 1" themselves, and the tutorial test leaves it
 * out so the tutorial runs. Offers are queued with PushOffer and shown at once with
 * ForceActiveOffer. Advertisement.NextResult decides how the following video ends.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

namespace Tests
{
    public class MenuFlowTests : SceneTest
    {
        /// <summary>
        /// Unlike MenuTests, no tutorial pref is added here.
        /// </summary>
        private static void LoadMenu(params string[] prefs) => Load("Menu", prefs);

        [Fact]
        public void EffectStoreSelectsOwnedEffectsAndGivesOneFreeTrial()
        {
            // Effect 1 is owned, while effect 2 has neither been bought nor had its trial used, so
            // effect 2 shows Try.
            LoadMenu("pref MenuTutorial 1", "pref EFFECT_BirdEffect1 1");
            Assert.Equal("Try", Text("Price2"));
            Assert.True(Shown("Select1"));

            // Select toggles an owned effect: the first call selects it, and the second clears it
            // and stores -1 as the current effect.
            Run("call EffectStore Select 1");
            Assert.True(Shown("Selected1"));
            Run("call EffectStore Select 1");
            Assert.False(Shown("Selected1"));
            Assert.Equal(-1, PlayerPrefs.GetInt("EFFECT_CurrentBirdEffect"));

            // Selecting the unowned effect 2 spends its free trial and puts it in use.
            Run("call EffectStore Select 2");
            Assert.Equal("Free Trial Effect Activated!", Text("Message"));
            Assert.True(Shown("Selected2"));
            // While a trial effect is in use, choosing even an owned effect is refused with an
            // error message.
            Run("call MessageDialog Hide", "call EffectStore Select 1");
            Assert.Equal("Error!\nYou are currently using a Free Trial Effect", Text("Message"));
        }

        [Fact]
        public void EffectAfterItsTrialMustBeBoughtAndTheStoreRefuses()
        {
            // A trial pref of -1 means the trial is spent, so the store shows a price instead of
            // Try.
            LoadMenu("pref MenuTutorial 1", "pref EFFECT_EffectFreeTrial2 -1");
            Assert.Equal("1.99<size=30>$", Text("Price2"));

            // The product is not marked paid here, so the purchase fails and effect 2 stays
            // unowned (0).
            Run("call EffectStore Select 2");
            Assert.Equal("Purchase failed", Text("Message"));
            Assert.Equal(0, PlayerPrefs.GetInt("EFFECT_BirdEffect2"));
        }

        [Fact]
        public void MoreThanSixStarsOpenTheFreeGift()
        {
            // Seven stars is more than six, which opens the gift panel on the story page and sets
            // Mode to -1.
            LoadMenu("pref MenuTutorial 1", "pref TotalStar 7");
            Assert.True(Shown("FreeGiftPanel"));
            Assert.True(Shown("StoryPage"));
            Assert.Equal(-1, PlayerPrefs.GetInt("Mode"));
        }

        [Fact]
        public void TutorialRunsThroughTheSpinWheelAndIsSaved()
        {
            LoadMenu();
            // The tutorial panel is up by 1.4 seconds and its first step by 1.6 seconds.
            Run("wait 1.4");
            Assert.True(Shown("TutorialPanel"));
            Run("wait 0.2");
            Assert.True(Shown("TutorialStep0"));

            // Four Next calls reach the spin wheel, and a fifth shows step 4 while the wheel runs.
            Run("call MenuTutorial Next", "call MenuTutorial Next", "call MenuTutorial Next", "call MenuTutorial Next");
            Assert.True(Shown("Wheel"));
            Run("call MenuTutorial Next");
            Assert.True(Shown("TutorialStep4"));
            Assert.False(Shown("TutorialStep5"));

            // The wheel finishes within 5 seconds, pays some coins and moves on to step 5 with the
            // tap hint.
            Run("wait 5");
            Assert.False(Shown("Wheel"));
            Assert.True(Shown("TutorialStep5"));
            Assert.True(PlayerPrefs.GetInt("Coin") > 0);
            Assert.True(Shown("Hint/HandTap"));

            // The first two of the last four Next calls leave Mode at -1; the last two set Mode to
            // 1, save the tutorial as done and hide it.
            Run("call MenuTutorial Next", "call MenuTutorial Next");
            Assert.Equal(-1, PlayerPrefs.GetInt("Mode"));
            Run("call MenuTutorial Next", "call MenuTutorial Next");
            Assert.Equal(1, PlayerPrefs.GetInt("Mode"));
            Assert.Equal(1, PlayerPrefs.GetInt("MenuTutorial"));
            Assert.False(Shown("MenuTutorial"));
        }

        [Fact]
        public void TutorialIsSkippedOnceChapterOneLevelThreeIsCleared()
        {
            LoadMenu("pref Chapter1Level3 1", "pref Coin 25", "pref Mode 1");
            Run("wait 2");
            Assert.Equal(1, PlayerPrefs.GetInt("MenuTutorial"));
            Assert.False(Shown("TutorialStep0"));
            Assert.Equal("25<sprite=2>", Text("StoreCoinBoard"));
            Assert.True(Shown("DarkPage"));
            Assert.False(Shown("StoryPage"));
        }

        [Fact]
        public void AcceptedOfferIsGrantedAfterTheVideo()
        {
            LoadMenu("pref MenuTutorial 1");
            // PushOffer takes a type, a message, an amount and a flag; ForceActiveOffer shows the
            // queued offer right away.
            Run("call OfferManager PushOffer coin \"Some coins\" 50 true", "call OfferManager ForceActiveOffer");
            Assert.Equal("Some coins", Text("OfferMessage"));

            // With the default video result, accepting closes the panel and adds the 50 coins.
            Run("call OfferManager Accept");
            Assert.False(Shown("OfferPanel"));
            Assert.Equal("50<sprite=2>", Text("CoinBoard"));

            // Five energy on top of a full 15 gives 20/15, so offer energy can exceed the maximum.
            Run("call OfferManager PushOffer energy gift 5 true", "call OfferManager ForceActiveOffer", "call OfferManager Accept", "wait 2");
            Assert.Equal("20/15", Text("EnergyBar"));
        }

        [Fact]
        public void DeclinedOrSkippedOfferGrantsNothing()
        {
            LoadMenu("pref MenuTutorial 1");
            Run("call OfferManager PushOffer coin a 50 true", "call OfferManager ForceActiveOffer", "call OfferManager Decline");
            Assert.False(Shown("OfferPanel"));

            // A skipped video grants nothing, so after a decline and a skip the coin pref is still
            // 0.
            Advertisement.NextResult = ShowResult.Skipped;
            Run("call OfferManager PushOffer coin b 50 true", "call OfferManager ForceActiveOffer", "call OfferManager Accept");
            Assert.Equal(0, PlayerPrefs.GetInt("Coin"));
        }

        [Fact]
        public void LowEnergyShowsTheOfferButton()
        {
            // Spending one of five energy leaves four, which is low enough to show the offer
            // button.
            LoadMenu("pref MenuTutorial 1", "pref CurrentEnergy 5");
            Run("call EnergyManager DecreaseEnergy 1");
            Assert.True(Shown("OfferButton"));
            Run("call OfferManager ForceActiveOffer");
            Assert.Equal("Please accept my gift <sprite=2>", Text("OfferMessage"));
        }
    }
}
