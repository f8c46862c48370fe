// Stand-in for Unity's Animator. The controller data (layers, states with a length, bool
// parameters that choose looping states, animation events that SendMessage a method at a time in
// a state) is given by the host when it builds a prefab. No clips are played: only state is kept.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimatorState
    {
        public string name;
        public float length = 1f;
        public bool loop;
        /// <summary>Bool parameters that select this looping state (all must match).</summary>
        public Dictionary<string, bool> when = new Dictionary<string, bool>();
        /// <summary>(normalised time 0..1, method) pairs sent with SendMessage while the state plays.</summary>
        public List<(float at, string method)> events = new List<(float, string)>();
    }

    public class AnimatorLayer
    {
        public List<AnimatorState> states = new List<AnimatorState>();
        /// <summary>The state a layer starts in and returns to when a one-shot state ends and no bool state matches.</summary>
        public string defaultState;
    }

    public class AnimatorController
    {
        public List<AnimatorLayer> layers = new List<AnimatorLayer>();
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => stateName == name;
    }

    public class Animator : Behaviour
    {
        public AnimatorController controller;
        public float speed = 1f;
        [NonSerialized] Dictionary<string, bool> bools;
        [NonSerialized] AnimatorState[] current;
        [NonSerialized] float[] elapsed;

        void Ensure()
        {
            if (current != null || controller == null) return;
            bools = new Dictionary<string, bool>();
            current = controller.layers.Select(l => l.states.FirstOrDefault(s => s.name == l.defaultState)).ToArray();
            elapsed = new float[current.Length];
            Host.OnFrame -= Tick;
            Host.OnFrame += Tick;
        }

        public void Play(string stateName)
        {
            Ensure();
            if (controller == null) return;
            for (int i = 0; i < controller.layers.Count; i++)
            {
                var s = controller.layers[i].states.FirstOrDefault(x => x.name == stateName);
                if (s != null) { current[i] = s; elapsed[i] = 0; return; }
            }
            Debug.LogWarning("Animator.GotoState: State could not be found: " + stateName);
        }

        public void SetBool(string name, bool value)
        {
            Ensure();
            if (controller == null) return;
            // Any name is accepted and stored, and GetBool of a name never set gives false, both
            // without a message; Unity logs that the parameter does not exist for a name its
            // controller does not define.
            bools[name] = value;
            for (int i = 0; i < current.Length; i++)
                if (current[i] == null || current[i].loop) Choose(i);
        }
        public bool GetBool(string name) { Ensure(); return bools != null && bools.TryGetValue(name, out var b) && b; }

        void Choose(int layer)
        {
            var l = controller.layers[layer];
            var s = l.states.FirstOrDefault(x => x.when.Count > 0 && x.when.All(w => GetBool(w.Key) == w.Value))
                    ?? l.states.FirstOrDefault(x => x.name == l.defaultState);
            if (!ReferenceEquals(s, current[layer])) { current[layer] = s; elapsed[layer] = 0; }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Ensure();
            if (current == null || layerIndex >= current.Length || current[layerIndex] == null) return new AnimatorStateInfo();
            return new AnimatorStateInfo { stateName = current[layerIndex].name, normalizedTime = elapsed[layerIndex] / current[layerIndex].length };
        }

        void Tick()
        {
            if (destroyed) { Host.OnFrame -= Tick; return; }
            if (!enabledField || !gameObject.activeInHierarchy || current == null) return;
            float dt = Time.deltaTime * speed;
            for (int i = 0; i < current.Length; i++)
            {
                var s = current[i];
                if (s == null) continue;
                float before = elapsed[i], after = before + dt;
                elapsed[i] = after;
                foreach (var ev in s.events)
                {
                    float at = ev.at * s.length;
                    bool fire = s.loop ? Crossed(before, after, at, s.length) : before <= at && after > at || (before == 0 && at == 0 && dt > 0);
                    if (fire && ReferenceEquals(current[i], s)) gameObject.SendMessage(ev.method);
                }
                if (!s.loop && elapsed[i] >= s.length && ReferenceEquals(current[i], s)) Choose(i);
            }
        }

        static bool Crossed(float before, float after, float at, float length)
        {
            if (length <= 0) return false;
            for (float k = (float)Math.Floor(before / length) * length + at; k < after; k += length)
                if (k >= before && (k > before || before == 0)) return true;
            return false;
        }
    }
}
