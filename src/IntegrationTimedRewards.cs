/*
 * While enabled, it listens for claimed timed rewards and only prints the Reward's unit and
 * amount. No coins or items are granted here.
 */
using UnityEngine;

public class IntegrationTimedRewards : MonoBehaviour{

    private void OnEnable(){
        LanleRex.TimedRewards.onClaimPrize += OnClaimPrizeTimedRewards;
    }

    private void OnDisable(){
        LanleRex.TimedRewards.onClaimPrize -= OnClaimPrizeTimedRewards;
    }

    public void OnClaimPrizeTimedRewards(int index){
        var reward = LanleRex.TimedRewards.instance.GetReward(index);
        print(reward.unit);
        print(reward.reward);
    }
}
