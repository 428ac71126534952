/*
 * Checks that MessageDialog queues a second message while one is shown, and that a pause message
 * stops time only after a short delay and restores it on Hide.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MessageDialogTests : SceneTest
    {
        [Fact]
        public void SecondMessageWaitsForHide()
        {
            Boot("Menu");
            // The second message waits in a queue, and Hide shows it in place of the first.
            Run("call MessageDialog ShowMessage first", "call MessageDialog ShowMessage second");
            Assert.Equal("first", Text("Message"));

            Run("call MessageDialog Hide");
            Assert.True(Shown("MessageDialog"));
            Assert.Equal("second", Text("Message"));

            Run("call MessageDialog Hide");
            Assert.False(Shown("MessageDialog"));
        }

        [Fact]
        public void PauseMessageFreezesTimeUntilHide()
        {
            Boot("Menu");
            // Time still runs 0.3 seconds after the pause message and has stopped by 0.5 seconds.
            Run("call MessageDialog ShowMessagePause paused", "wait 0.3");
            Assert.Equal(1, Time.timeScale);

            Run("wait 0.2");
            Assert.Equal(0, Time.timeScale);

            Run("call MessageDialog Hide");
            Assert.Equal(1, Time.timeScale);

            // Hiding before the delay has passed means time never stops.
            Run("call MessageDialog ShowMessagePause paused", "wait 0.2", "call MessageDialog Hide", "wait 0.4");
            Assert.Equal(1, Time.timeScale);
        }
    }
}
