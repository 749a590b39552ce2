// Stand-in for the Unity engine (UnityEngine): Animator playing states whose clip data the scene gives, animation events, AnimationCurve (no data).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    public class Animator : Behaviour
    {
        private class Clip { public float length; public AnimationEvent[] events; }

        private Dictionary<string, Clip> clips;
        [NonSerialized] private string state;
        [NonSerialized] private float time;
        [NonSerialized] private bool fresh;
        [NonSerialized] private int plays;

        /// <summary>Stand-in: the clip data of a state (length in seconds, its events), as the clip asset holds it.</summary>
        public void SetClip(string state, float length, params AnimationEvent[] events)
        {
            clips = clips == null ? new Dictionary<string, Clip>() : new Dictionary<string, Clip>(clips);
            clips[state] = new Clip { length = length, events = events };
        }

        /// <summary>Starts the state at normalizedTime (default: from the start unless it is already playing).</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (stateName == state) return;
                normalizedTime = 0;
            }
            state = stateName;
            time = normalizedTime * Length;
            fresh = true;
            plays++;
        }

        private float Length { get { return Current != null ? Current.length : 0f; } }
        private Clip Current { get { return state != null && clips != null && clips.TryGetValue(state, out Clip c) ? c : null; } }

        private void Update()
        {
            Clip c = Current;
            if (c == null || time >= c.length) return;
            float from = time;
            time = Math.Min(c.length, time + Time.deltaTime);
            bool first = fresh;
            fresh = false;
            int p = plays;
            foreach (AnimationEvent e in c.events)
                if ((e.time > from || (first && e.time == from)) && e.time <= time && plays == p) gameObject.SendMessage(e.functionName, null, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>Empty: RankingData keeps one and nothing reads it.</summary>
    [Serializable]
    public class AnimationCurve { }
}
