/*
 * Turns a claimed daily-reward day into a game grant. While enabled, it listens to
 * LanleRex.DailyRewards.onClaimPrize, looks up that day's Reward, and gives either coins or a shop
 * item. It then records an analytics event.
 */
using UnityEngine.Analytics;
using UnityEngine;
using System.Collections.Generic;

public class IntegrationDailyRewards : MonoBehaviour{

    private void OnEnable(){
        LanleRex.DailyRewards.onClaimPrize += OnClaimPrizeDailyRewards;
    }

    private void OnDisable(){
        LanleRex.DailyRewards.onClaimPrize -= OnClaimPrizeDailyRewards;
    }

    public void OnClaimPrizeDailyRewards(int day){
        var reward = LanleRex.DailyRewards.instance.GetReward(day);
        Debug.Log("OnClaimPrizeDailyRewards  ");
        // Days 1, 3, 5, 7 and 8 grant the Reward's amount as coins. Days 2, 4 and 6 ignore that
        // amount and grant fixed item prizes. Any other day grants nothing but is still logged.
        if (day == 1 || day == 3 || day == 5 || day == 7||day==8)
        {
            Debug.Log("Give 1-2-5-7-8 : "+reward.reward);
            SaveAndLoad.instance.IncreaseCoins(reward.reward);
            SoundManager.instance.PurchaseDone();
            ShopManager.instance.UpdateCoins();
        }
        else if(day==2)
        {
            Debug.Log("Give 2 "+reward.reward);
            ShopManager.instance.GetItemPrize(0,5);
        }
        else if (day == 4)
        {
            Debug.Log("Give 4 " + reward.reward);
            ShopManager.instance.GetItemPrize(1, 10);
        }
        else if (day == 6)
        {
            Debug.Log("Give 6 " + reward.reward);
            ShopManager.instance.GetItemPrize(2, 16);
        }
        // The key carries the day, such as "Day 3", and the value is the current coinsCount as
        // text.
        Analytics.CustomEvent("Daily-Rewards", new Dictionary<string, object>{
                { "Day "+day, SaveAndLoad.instance.coinsCount.ToString() }
            });
    }

}
