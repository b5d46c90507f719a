/*
 * Keeps what an evaluation has learned of each rack, plus the evaluator's status and button texts,
 * in static fields. Every rack method goes through GetRackInfo, which creates a RackInfo the first
 * time a rack number is used, with unknown versions and zero attempts, so callers can record facts
 * in any order without setting a rack up first. Nothing here empties the map, so a new evaluation
 * has to clear rackInfoMap itself.
 */
using System.Collections.Generic;

namespace sheep.src.Control
{
    /// <summary>
    /// The evaluation's results and labels, kept while the pages come and go
    /// </summary>
    public static class EvaluationControl
    {
        public static Dictionary<int, RackInfo> rackInfoMap = new Dictionary<int, RackInfo>(); // rack 1..n
        public static string evaluatorStatusLabel = "";
        public static string evaluatorButtonLabel = "Evaluate System/Transmitter";

        private static RackInfo GetRackInfo(int rack)
        {
            RackInfo rackInfo;
            if (!rackInfoMap.TryGetValue(rack, out rackInfo))
            {
                rackInfo = new RackInfo();
                rackInfoMap[rack] = rackInfo;
            }
            return rackInfo;
        }

        public static void UpdateRackInfoRetryCount(int rack)
        {
            GetRackInfo(rack).retryCount++; //the first attempt counts 1
        }

        public static int GetRackInfoRetryCount(int rack)
        {
            return GetRackInfo(rack).retryCount;
        }

        public static void AddRackVersion(int rack, string version)
        {
            GetRackInfo(rack).rackVersion = version;
        }

        public static void AddRackBootloaderVersion(int rack, string version)
        {
            GetRackInfo(rack).bootloaderVersion = version;
        }

        /// <summary>
        /// Only ever sets the flag; it goes back to false only when a fresh RackInfo replaces this
        /// one after the map is cleared.
        /// </summary>
        public static void AddRackBootloaderInvalid(int rack)
        {
            GetRackInfo(rack).bootloaderInvalid = true;
        }
    }
}
