// Stand-in for Unity: Animator keeps its parameters (float, int, bool, trigger), speed, updateMode and controller,
// and records the state named by Play/CrossFade (normalizedTime grows with time over a 1 s state). No animation is
// evaluated, no state machine runs and StateMachineBehaviour callbacks are never called by the stand-in.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public partial struct AnimatorStateInfo
    {
        internal float m_NormalizedTime, m_Length, m_Speed;
        internal bool m_Loop;

        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public float speed => m_Speed;
        public bool loop => m_Loop;
    }

    public partial class RuntimeAnimatorController : Object
    {
    }

    /// <summary>Base of scripts put on animator states; the stand-in never calls them.</summary>
    public abstract partial class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public partial class Animator : Behaviour
    {
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> _ints = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        private int _state;
        private float _stateStart;

        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; } = AnimatorUpdateMode.Normal;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool isInitialized => runtimeAnimatorController != null;

        /// <summary>CRC-32 of the UTF-8 name, as an int.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => _floats.TryGetValue(id, out float v) ? v : 0f;
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => _floats[id] = value;
        /// <summary>
        /// dampTime and deltaTime are ignored here, so the value is stored at once. Unity instead
        /// moves the stored value toward the target a step per call, over dampTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);

        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => _ints.TryGetValue(id, out int v) ? v : 0;
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => _ints[id] = value;

        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => _bools.TryGetValue(id, out bool v) && v;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => _bools[id] = value;

        /// <summary>A trigger stays set until ResetTrigger (no state machine consumes it).</summary>
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => _bools[id] = true;
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => _bools[id] = false;

        public void Play(string stateName) => Play(StringToHash(stateName), -1, 0f);
        public void Play(string stateName, int layer) => Play(StringToHash(stateName), layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash) => Play(stateNameHash, -1, 0f);
        public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, 0f);

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            _state = stateNameHash;
            _stateStart = Time.time - (float.IsInfinity(normalizedTime) || float.IsNaN(normalizedTime) ? 0f : normalizedTime);
        }

        /// <summary>
        /// Every CrossFade overload ignores normalizedTransitionDuration and switches state at
        /// once, as Play does. Unity blends from the current state into the new one over that part
        /// of the state's length.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => Play(stateName, layer);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) => Play(stateName, layer, normalizedTimeOffset);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration) => Play(stateHashName);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // normalizedTime is the seconds since Play times the current speed, and layerIndex is
            // ignored. For example, Play at normalizedTime 0.5 when Time.time is 10 sets the start
            // to 9.5; at 10.25 with speed 2 this reports (10.25 - 9.5) * 2 = 1.5.
            return new AnimatorStateInfo
            {
                m_NormalizedTime = _state == 0 ? 0f : (Time.time - _stateStart) * speed,
                m_Length = 1f,
                m_Speed = 1f,
                m_Loop = true,
            };
        }
    }
}
