/*
 * Builds the menu scene: a MenuController with five hidden mode pages and two coin boards, the
 * EnergyManager wired back into the menu, the offer panel and a spin wheel. It also adds a
 * nine-step tutorial that holds the wheel and a four-slot effect store. Objects are made before
 * the scripts that reference them, and the energy manager is set on the menu after both exist.
 */
using System.Linq;
using UnityEngine;
using static Example.Scene;

namespace Example
{
    /// <summary>
    /// The "Menu" scene: energy, the effect store, the tutorial with the spin wheel, the mode pages
    /// and the offers.
    /// </summary>
    internal static class MenuScene
    {
        public static void Build()
        {
            Transform canvas = Make("Canvas").transform;

            // Mode pages are made in this order and start hidden: StoryPage, EndlessPage,
            // DarkPage, SpikePage, Mode3Page.
            MenuController menu = Add<MenuController>(Make("MenuController"),
                "modePages", new[] { "StoryPage", "EndlessPage", "DarkPage", "SpikePage", "Mode3Page" }.Select(n => Panel(n, canvas, false)).ToArray(),
                "coinBoards", new[] { Text("CoinBoard", canvas), Text("StoreCoinBoard", canvas) });

            Transform energy = Make("Energy", canvas).transform;
            EnergyManager energyManager = Add<EnergyManager>(Make("EnergyManager"),
                "barText", Text("EnergyBar", energy),
                "timerText", Text("EnergyTimer", energy),
                "notifyText", Text("EnergyNotify", energy, active: false),
                "currentMaxEnergyText", Text("MaxEnergy", energy),
                "upgradeAmountText", Text("UpgradePrice", energy),
                "heartImg", Image("HeartImage", energy, false),
                "hearts", Panel("RefillHearts", energy, false),
                "upgradeSFX", Clip("upgrade"));
            // The menu gets its energy manager here, because the manager is built after the menu.
            Set(menu, "energyManager", energyManager);

            GameObject offerPanel = Panel("OfferPanel", canvas, false);
            Add<OfferManager>(Make("OfferManager"),
                "offerButton", Panel("OfferButton", canvas, false),
                "offerPanel", offerPanel,
                "messageText", Text("OfferMessage", offerPanel.transform));

            GameObject wheelObject = Make("SpinWheel");
            // The wheel panel starts hidden; the tutorial below gets this controller.
            SpinWheelController wheel = Add<SpinWheelController>(wheelObject, "wheel", Panel("Wheel", canvas, false));

            GameObject tutorial = Make("MenuTutorial", canvas);
            Transform t = tutorial.transform;
            GameObject[] steps = Enumerable.Range(0, 9).Select(i => Panel("TutorialStep" + i, t, false)).ToArray();
            // The arrow and the hand hint hang under step 4, the step that points at the spin
            // wheel.
            Make("Arrow", steps[4].transform);
            Transform hint = Make("Hint", steps[4].transform).transform;
            Make("Hand", hint);
            Make("HandTap", hint);
            Add<MenuTutorial>(tutorial,
                "skipBtn", Panel("SkipButton", t, false),
                "bg", Panel("TutorialBackground", t, false),
                "nextBtn", Panel("NextButton", t, false),
                "panel", Panel("TutorialPanel", t, false),
                "tutorials", steps,
                "spinWheel", wheel);

            Transform holder = Make("EffectHolder", canvas).transform;
            // Four store slots, each with an icon, a name, hidden select and selected marks, and a
            // hidden price button holding the price text.
            for (int i = 0; i < 4; i++)
            {
                Transform slot = Make("Effect" + i, holder).transform;
                Make("Icon" + i, slot);
                Panel("Select" + i, slot, false);
                Make("Name" + i, slot);
                Panel("Selected" + i, slot, false);
                Text("Price" + i, Panel("PriceButton" + i, slot, false).transform);
            }
            Make("StoreTitle", holder);
            GameObject gift = Panel("FreeGiftPanel", canvas, false);
            Add<Animator>(gift);
            // The store starts closed: "off" shows StoreClosed and "on" holds the hidden StoreOpen
            // panel.
            Add<EffectStore>(Make("EffectStore"),
                "holder", holder,
                "freeGiftPanel", gift,
                "off", new[] { Panel("StoreClosed", canvas) },
                "on", new[] { Panel("StoreOpen", canvas, false) });
        }
    }
}
