/*
 * Tracks a daily claim streak stored in PlayerPrefs. Start runs CheckRewards, which reads the
 * saved day and claim time, sets availableReward, and updates the button and label. ClaimPrize
 * saves the day and the current time, raises onClaimPrize, then runs CheckRewards again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanleRex {
    /// <summary>
    /// One claim per calendar day. Claims on consecutive days advance through rewards (day 1 is the
    /// first); a missed day, or the end of the list, starts over at day 1. Kept in PlayerPrefs.
    /// </summary>
    public class DailyRewards : MonoBehaviour {
        /// <summary>
        /// Each Awake overwrites this, so it points to the most recently awakened component.
        /// </summary>
        public static DailyRewards instance;

        public delegate void OnClaimPrize(int day);
        /// <summary>
        /// Static, so subscribers outlive any one component; they get the 1-based day just claimed.
        /// </summary>
        public static event OnClaimPrize onClaimPrize;

        public List<Reward> rewards;
        public Button claimButton;
        public Text dayText;

        /// <summary>The day that can be claimed now, or 0 when today's reward was already taken.</summary>
        [HideInInspector]
        public int availableReward;
        /// <summary>
        /// Zero before any claim, because GetInt returns 0 for a missing key.
        /// </summary>
        [HideInInspector]
        public int lastReward;

        private const string LAST_REWARD_TIME = "LastRewardTime";
        private const string LAST_REWARD = "LastReward";

        void Awake() {
            instance = this;
        }

        void Start() {
            CheckRewards();
        }

        public Reward GetReward(int day) {
            // Days are 1-based: day 1 reads rewards[0], and day 0 would be out of range.
            return rewards[day - 1];
        }

        public void CheckRewards() {
            lastReward = PlayerPrefs.GetInt(LAST_REWARD);
            string lastTime = PlayerPrefs.GetString(LAST_REWARD_TIME);
            if (string.IsNullOrEmpty(lastTime)) {
                availableReward = 1;
            } else {
                // Calendar dates are compared, not elapsed hours: a claim at 23:50 and a check at
                // 00:10 give days 1. A clock set back gives a negative value, which counts as
                // already claimed.
                int days = (DateTime.Now.Date - new DateTime(long.Parse(lastTime)).Date).Days;
                if (days <= 0) {
                    availableReward = 0;
                } else if (days == 1 && lastReward < rewards.Count) {
                    // With 7 rewards, lastReward 3 claimed yesterday gives 4; lastReward 7 falls
                    // through to 1.
                    availableReward = lastReward + 1;
                } else {
                    availableReward = 1;
                }
            }
            if (claimButton != null) {
                claimButton.interactable = availableReward > 0;
            }
            if (dayText != null) {
                dayText.text = availableReward > 0 ? availableReward.ToString() : string.Empty;
            }
        }

        public void ClaimPrize() {
            if (availableReward <= 0) {
                Debug.Log("Daily reward already claimed today");
                return;
            }
            int day = availableReward;
            PlayerPrefs.SetInt(LAST_REWARD, day);
            PlayerPrefs.SetString(LAST_REWARD_TIME, DateTime.Now.Ticks.ToString());
            PlayerPrefs.Save();
            if (onClaimPrize != null) {
                onClaimPrize(day);
            }
            // The stored time is now today, so days is 0, availableReward becomes 0 and the button
            // is disabled.
            CheckRewards();
        }
    }
}
