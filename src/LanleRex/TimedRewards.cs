/*
 * Runs one cooldown that all rewards share. A claim stores the current local time in PlayerPrefs
 * as DateTime ticks, TimeLeft counts waitSeconds on from that moment, and Update checks it every
 * frame to enable the claim button and show the countdown. A claim only restarts the cooldown and
 * raises onClaimPrize with the index, and the listeners decide what the reward does.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanleRex {
    /// <summary>
    /// A reward can be claimed once waitSeconds have passed since the last claim. Kept in
    /// PlayerPrefs.
    /// </summary>
    public class TimedRewards : MonoBehaviour {
        public static TimedRewards instance;

        public delegate void OnClaimPrize(int index);
        public static event OnClaimPrize onClaimPrize;

        public List<Reward> rewards;
        /// <summary>
        /// 14400 seconds, which is four hours.
        /// </summary>
        public float waitSeconds = 4 * 60 * 60;
        public Button claimButton;
        public Text timerText;

        private const string TIMED_REWARDS_TIME = "TimedRewardsTime";

        void Awake() {
            instance = this;
        }

        void Update() {
            bool available = IsAvailable();
            if (claimButton != null) {
                claimButton.interactable = available;
            }
            if (timerText != null) {
                TimeSpan left = TimeLeft();
                // TotalHours keeps the hours from wrapping at a day: 26 h 5 min 9 s left shows as
                // 26:05:09.
                timerText.text = available ? string.Empty : string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
            }
        }

        public Reward GetReward(int index) {
            return rewards[index];
        }

        public TimeSpan TimeLeft() {
            string last = PlayerPrefs.GetString(TIMED_REWARDS_TIME);
            // If no claim has ever been saved, the reward is ready at once.
            if (string.IsNullOrEmpty(last)) {
                return TimeSpan.Zero;
            }
            TimeSpan left = new DateTime(long.Parse(last)).AddSeconds(waitSeconds) - DateTime.Now;
            return left > TimeSpan.Zero ? left : TimeSpan.Zero;
        }

        public bool IsAvailable() {
            return TimeLeft() == TimeSpan.Zero;
        }

        public void ClaimReward(int index) {
            if (!IsAvailable()) {
                Debug.Log("Timed reward not ready: " + TimeLeft());
                return;
            }
            // The time is saved before the event is raised, so any listener already finds the
            // cooldown running.
            PlayerPrefs.SetString(TIMED_REWARDS_TIME, DateTime.Now.Ticks.ToString());
            PlayerPrefs.Save();
            if (onClaimPrize != null) {
                onClaimPrize(index);
            }
        }
    }
}
