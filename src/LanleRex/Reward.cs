/*
 * Serializable data for one reward: a unit label, an amount and a sprite.
 */
using System;
using UnityEngine;

namespace LanleRex {
    [Serializable]
    public class Reward {
        public string unit;
        public int reward;
        public Sprite sprite;

        public Reward() {}
    }
}
