/*
 * A reward claim response: refreshed mission set loops and the rewards just received.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
    public class MissionReceiveRewardResult
    {
        public List<MissionSetLoop> missionSetLoops;
        public List<MissionReward> receivedRewards;
    }
}
