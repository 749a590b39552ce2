// Stand-in for the Unity engine (UnityEngine): Animator playing states whose clip data the scene gives, animation events, AnimationCurve.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public string functionName;
        public float time;

        public AnimationEvent() { }
        public AnimationEvent(string functionName, float time) { this.functionName = functionName; this.time = time; }
    }

    public class Animator : Behaviour
    {
        private class Clip { public float length; public AnimationEvent[] events; }

        public float speed = 1f;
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
            time = Math.Min(c.length, time + Time.deltaTime * speed);
            bool first = fresh;
            fresh = false;
            int p = plays;
            foreach (AnimationEvent e in c.events)
                if ((e.time > from || (first && e.time == from)) && e.time <= time && plays == p) gameObject.SendMessage(e.functionName, null, SendMessageOptions.DontRequireReceiver);
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value) : this(time, value, 0, 0) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve() : this(new Keyframe[0]) { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        public int length { get { return keys.Length; } }

        /// <summary>Hermite interpolation between keys by their tangents; clamped outside.</summary>
        public float Evaluate(float t)
        {
            int n = keys.Length;
            if (n == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            if (t >= keys[n - 1].time) return keys[n - 1].value;
            int i = 1;
            while (keys[i].time < t) i++;
            Keyframe a = keys[i - 1], b = keys[i];
            float d = b.time - a.time, s = (t - a.time) / d, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * d * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * d * b.inTangent;
        }

        /// <summary>Adds a key with a smooth tangent (the slope between its neighbours); returns its index.</summary>
        public int AddKey(float time, float value)
        {
            int i = AddKey(new Keyframe(time, value));
            if (i > 0 && i < keys.Length - 1)
                keys[i].inTangent = keys[i].outTangent = (keys[i + 1].value - keys[i - 1].value) / (keys[i + 1].time - keys[i - 1].time);
            return i;
        }

        public int AddKey(Keyframe key)
        {
            List<Keyframe> l = new List<Keyframe>(keys);
            int i = l.FindIndex(k => k.time >= key.time);
            if (i >= 0 && l[i].time == key.time) return -1;
            if (i < 0) i = l.Count;
            l.Insert(i, key);
            keys = l.ToArray();
            return i;
        }
    }
}
