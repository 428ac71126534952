/*
 * Checks energy refills, spending, storage upgrades and energy pack purchases in the Menu scene.
 * LoadMenu appends the pref that marks the tutorial done, so the tutorial never shows. It then
 * runs two frames so the bars and timers have drawn before the asserts read them.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    public class MenuTests : SceneTest
    {
        private static void LoadMenu(params string[] prefs)
        {
            // The tutorial pref is appended last, so it is set after any pref the test passes.
            Load("Menu", prefs.Append("pref MenuTutorial 1").ToArray());
            Run("frames 2");
        }

        [Fact]
        public void EnergyCatchesUpMissedRefillsAndKeepsThePartialWait()
        {
            // With refill start 750 s ago and 300 s per point, two refills give 5 → 7 and the
            // leftover 150 s is kept, so the timer reads 02:30 or a few seconds less.
            LoadMenu("pref CurrentEnergy 5", "pref InitRefillTime \"" + DateTime.Now.AddSeconds(-750) + "\"");

            Assert.Equal("7/15", Text("EnergyBar"));
            double kept = (DateTime.Now - DateTime.Parse(PlayerPrefs.GetString("InitRefillTime"))).TotalSeconds;
            Assert.InRange(kept, 149, 152);
            Assert.Matches("^02:(2[7-9]|30)$", Text("EnergyTimer"));
        }

        [Fact]
        public void SpendingEnergyNeedsEnoughLeft()
        {
            LoadMenu();
            // Spending 3 of 15 leaves 12 and starts a full five-minute wait, shown as 04:59.
            Run("call EnergyManager DecreaseEnergy 3");
            Assert.Equal("12/15", Text("EnergyBar"));
            Assert.Equal("04:59", Text("EnergyTimer"));

            // Two energy is not enough for a cost of 3, so nothing is spent and an energy offer
            // opens instead.
            LoadMenu("pref CurrentEnergy 2");
            Run("call EnergyManager DecreaseEnergy 3");
            Assert.Equal("2/15", Text("EnergyBar"));
            Assert.True(Shown("OfferPanel"));
            Assert.Equal("You want some <sprite=4>", Text("OfferMessage"));
        }

        [Fact]
        public void UpgradeRaisesMaxAndPriceOrOffersCoins()
        {
            // With 30 coins the upgrade costs 10, raises the maximum to 16 and sets the next price
            // to 25; the second try, at 20 coins, fails and opens a coin offer.
            LoadMenu("pref Coin 30");
            Run("call EnergyManager UpgradeStorage");
            Assert.Equal("15/16", Text("EnergyBar"));
            Assert.Equal("25<sprite=2>", Text("UpgradePrice"));
            Assert.Equal("20<sprite=2>", Text("CoinBoard"));

            Run("wait 1", "call EnergyManager UpgradeStorage");
            Assert.Equal(16, PlayerPrefs.GetInt("MaxEnergy"));
            Assert.Equal("You want some <sprite=2>", Text("OfferMessage"));
        }

        [Fact]
        public void UnpaidEnergyPackGrantsNothingAndPaidOneGrantsItsSize()
        {
            LoadMenu("pref CurrentEnergy 4");
            // The pack is not marked paid, so the purchase fails and energy stays at 4.
            Run("call EnergyManager PurchaseEnergy heroparrot_energypack2");
            Assert.Equal("Purchase failed", Text("Message"));
            Assert.Equal("4/15", Text("EnergyBar"));

            // Once the pack is marked paid, buying it sets both energy and the shown maximum to 40
            // and logs a PURCHASE event.
            UnityPurchasing.MarkPaid("heroparrot_energypack2");
            Run("call MessageDialog Hide", "call EnergyManager PurchaseEnergy heroparrot_energypack2");
            Assert.Equal("40/40", Text("EnergyBar"));
            Assert.Contains("PURCHASE", Facebook.Unity.FB.LoggedEvents.ConvertAll(e => e.Name));
        }

        [Fact]
        public void ClaimedMiniGameEnergyArrivesOnceAndGoesPastTheMaximum()
        {
            // The mini-game reward arrives between 0.5 and 1.5 seconds and goes past the maximum;
            // loading the menu again does not pay it a second time.
            LoadMenu("pref MiniGameRewardEnergy 3");
            Run("wait 0.5");
            Assert.Equal("15/15", Text("EnergyBar"));
            Run("wait 1");
            Assert.Equal("18/15", Text("EnergyBar"));

            Run("load Menu", "wait 2");
            Assert.Equal("18/15", Text("EnergyBar"));
        }
    }
}
