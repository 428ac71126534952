/*
 * Plays the TheDefender mini-game: a launcher fires balls at groups of eagles, each group holding
 * numbered slots. LoadDefender marks the tutorial as seen, so its rounds skip the tutorial; the
 * first test boots the scene directly so the tutorial runs. Send fills slots in a group and
 * asserts that the group accepted them. Hit turns on a ball of the given type and triggers it
 * against a group, so tests can aim precisely without real flight.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TheDefenderTests : SceneTest
    {
        private static void LoadDefender() => Load("MiniGame_TheDefender", "pref MiniGameTheDefender_Tutorial 1");

        /// <summary>
        /// Active returns whether the group took the slots; a group that still holds eagles refuses
        /// a new set.
        /// </summary>
        private static MiniGame_EagleAttack_EagleController Send(string group, params int[] slots)
        {
            var eagles = Find(group).GetComponent<MiniGame_EagleAttack_EagleController>();
            Assert.True(eagles.Active(new List<int>(slots), 0, 0));
            return eagles;
        }

        private static void Hit(string group, int type)
        {
            // The ball is enabled first so its trigger against the group can register.
            Find("Ball" + type + "_0").SetActive(true);
            Run("trigger " + group + " Ball" + type + "_0");
        }

        [Fact]
        public void FirstRoundTeachesAimAndFireThenStartsTheEagles()
        {
            Boot("MiniGame_TheDefender");
            // Two seconds in, the nest is hidden and the first tutorial step is shown.
            Run("call MiniGameEagleAttack_GameController ActiveGame", "wait 2");
            Assert.False(Shown("Nest"));
            Assert.True(Shown("Tutorial1"));
            Run("wait 2");
            // By four seconds the launcher has moved to its resting height of -3.42.
            Assert.Equal(-3.42f, Find("Launcher").transform.localPosition.y, 3);

            // Dragging aims the barrel, which moves the tutorial on to step 2 with its practice
            // eagle.
            Run("touch 300 100 Moved");
            Assert.True(Shown("Tutorial2"));
            Assert.True(Shown("TutorialEagle"));
            Assert.NotEqual(0, Find("LauncherBarrel").transform.localEulerAngles.z);

            // A type-1 ball fired after aiming up and right flies with positive x and y speed.
            Run("touch 300 300 Moved", "call MiniGameEagleAttack_Launcher Fire 1", "wait 0.3");
            Assert.True(Shown("Ball1_0"));
            Vector2 flight = Find("Ball1_0").GetComponent<Rigidbody2D>().velocity;
            Assert.True(flight.x > 0 && flight.y > 0);
            Assert.Contains("[sound] fire", Output);
            // Hitting the practice eagle scores 1, saves the tutorial as done and records 1 as the
            // best score.
            Run("trigger TutorialEagle Ball1_0");
            Assert.Equal("1", Text("Score"));
            Assert.Equal(1, PlayerPrefs.GetInt("MiniGameTheDefender_Tutorial"));
            Assert.Equal(1, PlayerPrefs.GetInt("MiniGameEagleAttack_BestScore"));

            // 1.6 seconds later the third step shows and a real eagle group is active.
            Run("wait 1.6");
            Assert.True(Shown("Tutorial3"));
            Assert.Contains(Host.Objects, o => o.name.StartsWith("Eagles") && o.activeInHierarchy);
        }

        [Fact]
        public void BallKnocksOutOnlyTheEagleOfItsSlot()
        {
            LoadDefender();
            // The group holds slots 0 and 2, so a request for slot 1 is refused.
            MiniGame_EagleAttack_EagleController eagles = Send("Eagles0_0", 0, 2);
            Assert.False(eagles.Active(new List<int> { 1 }, 0, 0));

            // A ball only knocks out the eagle in the slot that matches its type: ball 1 finds no
            // eagle, while ball 2 removes slot 2 and scores.
            Hit("Eagles0_0", 1);
            Assert.Equal("0", Text("Score"));
            Hit("Eagles0_0", 2);
            Assert.False(Shown("Eagles0_0Slot2"));
            Assert.True(Shown("Eagles0_0Slot0"));
            Assert.Equal("1", Text("Score"));

            // Removing the last eagle hides the group, and it then accepts new slots again.
            Hit("Eagles0_0", 0);
            Assert.False(Shown("Eagles0_0"));
            Assert.True(eagles.Active(new List<int> { 1 }, 0, 0));
        }

        [Fact]
        public void ChestGroupRewardsAtGameOverAndClaimGivesTwoEnergy()
        {
            LoadDefender();
            Run("call MiniGameEagleAttack_GameController ActiveGame", "wait 2");
            // Clearing group Eagles3_1 gives a reward that appears on the game-over screen within
            // seven seconds; claiming it stores two energy for the menu.
            Send("Eagles3_1", 3);
            Hit("Eagles3_1", 3);
            Assert.False(Shown("Eagles3_1"));
            Run("wait 7");
            Assert.True(Shown("RewardUI"));
            Run("call MiniGameEagleAttack_GameController ClaimConcrate");
            Assert.Equal(2, PlayerPrefs.GetInt("MiniGameRewardEnergy"));
        }

        [Fact]
        public void EmptyLauncherGoesDarkAndTheCatcherRelightsIt()
        {
            LoadDefender();
            Run("call MiniGameEagleAttack_GameController ActiveGame", "wait 2");
            // The launcher holds two balls, so the third shot plays noBall and turns the light's
            // alpha to 0.
            Run("call MiniGameEagleAttack_Launcher Fire 0", "wait 0.3", "call MiniGameEagleAttack_Launcher Fire 0", "wait 0.3");
            Assert.DoesNotContain("[sound] noBall", Output);
            Run("call MiniGameEagleAttack_Launcher Fire 0", "wait 0.3");
            Assert.Contains("[sound] noBall", Output);
            Assert.Equal(0, Find("LauncherLight").GetComponent<SpriteRenderer>().color.a);

            // A ball leaving the catcher is stored again and the launcher reloads, which turns the
            // light back on.
            Run("exit BallCatcher Ball0_1", "wait 0.3");
            Assert.False(Shown("Ball0_1"));
            Assert.Contains("[sound] reload", Output);
            Assert.Equal(1, Find("LauncherLight").GetComponent<SpriteRenderer>().color.a);
        }

        [Fact]
        public void EagleAtTheNestEndsTheRoundAndContinueClearsEveryEagle()
        {
            LoadDefender();
            // Nine seconds without firing lets an eagle reach the nest and end the round; after
            // that no eagle stays active at or below y -2.5.
            Run("call MiniGameEagleAttack_GameController ActiveGame", "wait 9");
            Assert.True(Shown("ResultUI"));
            Assert.DoesNotContain(Host.Objects, o => o.activeSelf && o.transform.localPosition.y <= -2.5f
                && o.GetComponent<MiniGame_EagleAttack_EagleController>() != null);

            // Continue closes the result and deactivates every eagle group.
            Run("call MiniGameEagleAttack_GameController ContinueClick");
            Assert.False(Shown("ResultUI"));
            Assert.DoesNotContain(Host.Objects, o => o.name.StartsWith("Eagles") && o.activeInHierarchy);

            Run("call MiniGameEagleAttack_GameController PauseClick", "wait 1");
            Assert.Equal(0, Time.timeScale);
            // Unpausing first lets time run, so Home has loaded the Menu scene 1.2 seconds later.
            Run("call MiniGameEagleAttack_GameController UnpauseClick", "call MiniGameEagleAttack_GameController Home", "wait 1.2");
            Assert.Equal("Menu", Host.SceneName);
        }
    }
}
