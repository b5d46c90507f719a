/*
 * Replays the calls an evaluation makes for a good rack and for a rack that never enters
 * bootloader mode, then checks the text RackInfo.ToString builds. The map is static and shared by
 * the whole test run, so the test clears it first.
 */
using Xunit;

using sheep.src.Control;

namespace sheep.Tests
{
    public class EvaluationControlTests
    {
        [Fact]
        public void BookkeepingAsEvaluateRacksDrivesIt()
        {
            EvaluationControl.rackInfoMap.Clear();

            // rack 1 enters bootloader mode at its first attempt
            EvaluationControl.UpdateRackInfoRetryCount(1);
            EvaluationControl.AddRackVersion(1, "2.1.0");
            EvaluationControl.AddRackBootloaderVersion(1, "1.0.3");

            // rack 2 never does: three retries, then flagged
            for (int attempt = 1; attempt <= 4; attempt++)
            {
                EvaluationControl.UpdateRackInfoRetryCount(2);
                Assert.Equal(attempt, EvaluationControl.GetRackInfoRetryCount(2));
            }
            // Recording UNKNOWN_VERSION explicitly gives the same text as never recording a
            // version, since a new RackInfo starts with that value.
            EvaluationControl.AddRackVersion(2, SheepConstants.UNKNOWN_VERSION);
            EvaluationControl.AddRackBootloaderInvalid(2);

            Assert.Equal(1, EvaluationControl.GetRackInfoRetryCount(1));
            string rack1 = EvaluationControl.rackInfoMap[1].ToString();
            Assert.Contains("2.1.0", rack1);
            Assert.Contains("1.0.3", rack1);
            Assert.DoesNotContain("Flagged", rack1);
            string rack2 = EvaluationControl.rackInfoMap[2].ToString();
            Assert.Contains(SheepConstants.UNKNOWN_VERSION, rack2);
            // Four increments from a new entry's 0 give retryCount 4, which shows as "Attempts:
            // 4".
            Assert.Contains("Attempts: 4", rack2);
            Assert.Contains("Flagged", rack2);

            // a new evaluation starts over
            EvaluationControl.rackInfoMap.Clear();
            // After Clear, GetRackInfo makes a new RackInfo, so the count restarts at 1 and the
            // flag is gone.
            EvaluationControl.UpdateRackInfoRetryCount(2);
            Assert.Equal(1, EvaluationControl.GetRackInfoRetryCount(2));
            Assert.DoesNotContain("Flagged", EvaluationControl.rackInfoMap[2].ToString());
        }
    }
}
