// Stand-in for UnityEngine's legacy Animation (clips given by the host, states advanced each
// frame), the Animator (the current state and its normalized time; state changes other than Play
// are the host's), and AudioSource/AudioClip (playing state and length, no sound).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
        public bool isLooping { get; set; }
    }

    public class AnimationState
    {
        internal bool playing;
        public readonly AnimationClip clip;
        public string name { get; private set; }
        public float speed = 1f;
        public float time;
        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }
        public float length { get { return clip.length; } }
        public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
    }

    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> _states = new List<AnimationState>();
        public AnimationClip clip;

        public void AddClip(AnimationClip clip, string newName) { _states.Add(new AnimationState(clip, newName)); }
        public AnimationState this[string name] { get { return _states.FirstOrDefault(s => s.name == name); } }
        public IEnumerator GetEnumerator() { return _states.ToList().GetEnumerator(); }

        public bool isPlaying { get { return _states.Any(s => s.playing); } }
        public bool IsPlaying(string name) { var s = this[name]; return s != null && s.playing; }

        public void Play() { if (clip != null) { if (this[clip.name] == null) AddClip(clip, clip.name); Play(clip.name); } }
        public void Play(string animation)
        {
            var state = this[animation];
            if (state == null) return;
            foreach (var s in _states) s.playing = s == state;
        }

        public void Stop() { foreach (var s in _states) { s.playing = false; s.time = 0; } }

        internal override void Cloned()
        {
            _states = _states.Select(s => new AnimationState(s.clip, s.name) { speed = s.speed, time = s.time, playing = s.playing }).ToList();
        }

        void Update()
        {
            foreach (var s in _states.Where(s => s.playing))
            {
                s.time += Time.deltaTime * s.speed;
                if (s.time <= s.length && s.time >= 0) continue;
                if (s.clip.isLooping && s.length > 0) s.time = ((s.time % s.length) + s.length) % s.length;
                else { s.playing = false; s.time = 0; }
            }
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string _name;
        public readonly float normalizedTime;
        internal AnimatorStateInfo(string name, float normalizedTime) { _name = name; this.normalizedTime = normalizedTime; }
        public bool IsName(string name) { return _name == name; }
        /// <summary>
        /// Uses string.GetHashCode, so values differ from Unity's Animator.StringToHash and, on
        /// .NET Core, from one run to the next.
        /// </summary>
        public int shortNameHash { get { return _name == null ? 0 : _name.GetHashCode(); } }
    }

    public class Animator : Behaviour
    {
        string _state;
        float _normalizedTime;
        public float speed = 1f;
        /// <summary>State lengths in seconds given by the host; 1 s when not given.</summary>
        public Dictionary<string, float> stateLengths = new Dictionary<string, float>();

        /// <summary>
        /// layer is ignored and there is one state machine. Any state name is accepted, while Unity
        /// warns about a state that is not in the controller.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (stateName != _state) _normalizedTime = 0;
            if (!float.IsNegativeInfinity(normalizedTime)) _normalizedTime = normalizedTime;
            _state = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(_state, _normalizedTime); }
        /// <summary>
        /// Always false because Play switches at once; Unity reports true during a crossfade.
        /// </summary>
        public bool IsInTransition(int layerIndex) { return false; }
        public void Rebind() { _normalizedTime = 0; }

        void Update()
        {
            if (_state != null) _normalizedTime += Time.deltaTime * speed / (stateLengths.TryGetValue(_state, out var l) ? l : 1f);
        }
    }

    public class AudioClip : Object
    {
        /// <summary>Seconds; 0 when unknown (a blank placeholder), which plays until stopped.</summary>
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        float _played;
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; _played = 0; }
        public void Stop() { isPlaying = false; }

        void Update()
        {
            if (!isPlaying || loop || clip.length <= 0) return;
            _played += Time.deltaTime;
            if (_played >= clip.length) isPlaying = false;
        }
    }
}
