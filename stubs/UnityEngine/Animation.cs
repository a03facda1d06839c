// Stand-in for the game engine (not the engine itself): placeholder clips with a name, a length and
// events; states keep time with game time, and an event sends its function name to the object.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default, Once, Loop }

	public enum PlayMode { StopSameLayer, StopAll }

	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public class AnimationClip : Object
	{
		public float length = 1;
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
		public AnimationClip(string name) { this.name = name; }
		public void AddEvent(AnimationEvent e) { events.Add(e); }
	}

	public class AnimationState
	{
		internal AnimationClip clip;
		internal bool playing;
		public float time;
		public float speed = 1;
		public WrapMode wrapMode;
		internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }
		public float normalizedTime { get { return time / clip.length; } set { time = value * clip.length; } }
		/// <summary>Clip lengths per second.</summary>
		public float normalizedSpeed { set { speed = value * clip.length; } }
	}

	public class Animation : Component
	{
		List<KeyValuePair<string, AnimationState>> states = new List<KeyValuePair<string, AnimationState>>();
		/// <summary>The default clip, played by Play() and, when playAutomatically, as the object starts.</summary>
		public AnimationClip clip;
		public bool playAutomatically = true;
		bool autoPlayed;

		/// <summary>Null for a clip it lacks.</summary>
		public AnimationState this[string name]
		{
			get
			{
				foreach (KeyValuePair<string, AnimationState> s in states)
					if (s.Key == name) return s.Value;
				return null;
			}
		}

		public WrapMode wrapMode { set { foreach (KeyValuePair<string, AnimationState> s in states) s.Value.wrapMode = value; } }

		public void AddClip(AnimationClip clip, string name) { states.Add(new KeyValuePair<string, AnimationState>(name, new AnimationState { clip = clip })); }

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
		public bool Play(string name, PlayMode mode)
		{
			AnimationState state = this[name];
			if (state == null) return false;
			foreach (KeyValuePair<string, AnimationState> s in states)
				if (s.Value != state && s.Value.playing) Stop(s.Value);
			state.playing = true;
			return true;
		}
		public void CrossFade(string name) { Play(name); }

		/// <summary>Stops every state and puts it back to its start.</summary>
		public void Stop() { foreach (KeyValuePair<string, AnimationState> s in states) Stop(s.Value); }
		public void Rewind() { foreach (KeyValuePair<string, AnimationState> s in states) s.Value.time = 0; }

		static void Stop(AnimationState s)
		{
			s.playing = false;
			s.time = 0;
		}

		internal void AutoPlay()
		{
			if (autoPlayed) return;
			autoPlayed = true;
			if (playAutomatically) Play();
		}

		/// <summary>Moves the playing states on; Once stops at the end, other modes wrap.</summary>
		internal void Advance(float dt)
		{
			foreach (KeyValuePair<string, AnimationState> s in states.ToArray())
			{
				AnimationState st = s.Value;
				if (!st.playing || st.speed == 0) continue;
				float from = st.time, to = st.time + dt * st.speed, length = st.clip.length;
				if (to >= length)
				{
					Fire(st, from, length);
					if (st.wrapMode == WrapMode.Once || st.wrapMode == WrapMode.Default)
					{
						if (st.playing) Stop(st);
						continue;
					}
					to -= length;
					from = -1;
				}
				st.time = to;
				Fire(st, from, to);
			}
		}

		void Fire(AnimationState st, float from, float to)
		{
			foreach (AnimationEvent e in st.clip.events)
				if (e.time > from && e.time <= to) gameObject.SendMessage(e.functionName);
		}

		internal override Component CloneComponent()
		{
			Animation copy = (Animation)base.CloneComponent();
			copy.autoPlayed = false;
			copy.states = new List<KeyValuePair<string, AnimationState>>();
			foreach (KeyValuePair<string, AnimationState> s in states)
				copy.states.Add(new KeyValuePair<string, AnimationState>(s.Key, s.Value.Copy()));
			return copy;
		}
	}
}
