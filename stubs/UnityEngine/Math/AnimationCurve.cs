// Stand-in for Unity: AnimationCurve for real: keys sorted by time, Hermite interpolation with each key's tangents
// (an infinite tangent makes a step), Clamp/Loop/PingPong outside the keys. Weighted tangents are not modelled.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1,
    }

    [Serializable]
    public partial struct Keyframe
    {
        float m_Time;
        float m_Value;
        float m_InTangent;
        float m_OutTangent;

        public Keyframe(float time, float value) { m_Time = time; m_Value = value; m_InTangent = 0f; m_OutTangent = 0f; }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent;
        }

        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    [Serializable]
    public partial class AnimationCurve : IEquatable<AnimationCurve>
    {
        readonly List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

        /// <summary>A copy of the keys; setting replaces them all (sorted by time).</summary>
        public Keyframe[] keys
        {
            get => m_Keys.ToArray();
            set
            {
                m_Keys.Clear();
                if (value != null) m_Keys.AddRange(value);
                m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length => m_Keys.Count;

        public Keyframe this[int index] => m_Keys[index];

        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index < 0) return index;
            float slope = 0f;
            if (index > 0 && index < m_Keys.Count - 1)
            {
                Keyframe prev = m_Keys[index - 1], next = m_Keys[index + 1];
                slope = (next.value - prev.value) / (next.time - prev.time);
            }
            m_Keys[index] = new Keyframe(time, value, slope, slope);
            return index;
        }

        /// <summary>Index of the added key, or -1 when a key already sits at that time.</summary>
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
            if (i < m_Keys.Count && m_Keys[i].time == key.time) return -1;
            m_Keys.Insert(i, key);
            return i;
        }

        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0) return 0f;
            if (n == 1) return m_Keys[0].value;
            float start = m_Keys[0].time, end = m_Keys[n - 1].time;
            if (time < start) time = Wrap(time, start, end, preWrapMode);
            else if (time > end) time = Wrap(time, start, end, postWrapMode);
            if (time <= start) return m_Keys[0].value;
            if (time >= end) return m_Keys[n - 1].value;
            int i = 1;
            while (m_Keys[i].time < time) i++;
            return Interpolate(m_Keys[i - 1], m_Keys[i], time);
        }

        static float Wrap(float time, float start, float end, WrapMode mode)
        {
            float span = end - start;
            if (span <= 0f) return start;
            switch (mode)
            {
                case WrapMode.Loop: return start + Mathf.Repeat(time - start, span);
                case WrapMode.PingPong: return start + Mathf.PingPong(time - start, span);
                default: return time < start ? start : end;
            }
        }

        static float Interpolate(Keyframe k0, Keyframe k1, float time)
        {
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            float m0 = k0.outTangent, m1 = k1.inTangent;
            if (float.IsInfinity(m0) || float.IsInfinity(m1)) return k0.value;
            float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f, h10 = s3 - 2f * s2 + s, h01 = -2f * s3 + 3f * s2, h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * m0 + h01 * k1.value + h11 * dt * m1;
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        public bool Equals(AnimationCurve other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            if (m_Keys.Count != other.m_Keys.Count || preWrapMode != other.preWrapMode || postWrapMode != other.postWrapMode) return false;
            for (int i = 0; i < m_Keys.Count; i++)
                if (!m_Keys[i].Equals(other.m_Keys[i])) return false;
            return true;
        }

        public override bool Equals(object o) => o is AnimationCurve c && Equals(c);
        public override int GetHashCode() => m_Keys.Count.GetHashCode();
    }
}
