// Stand-in for the Unity engine (UnityEngine): legacy animation (Animation, AnimationState, AnimationClip).
// Nothing moves: the states hold their values, and Play, CrossFade and Stop set which states play.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }
	public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

	public sealed class AnimationClip : Object
	{
		float clipLength;

		public float length { get { return clipLength; } }

		// The stand-in's own: a placeholder clip with a name and a length in seconds.
		public AnimationClip(string name, float length)
		{
			this.name = name;
			clipLength = length;
		}
	}

	public sealed class AnimationState
	{
		public bool enabled;
		public float weight;
		public float speed = 1f;
		public float time;
		public int layer;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;
		public string name;
		public AnimationClip clip;
		internal List<Transform> mixingTransforms = new List<Transform>();

		public float length { get { return clip != null ? clip.length : 0f; } }

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		public float normalizedSpeed
		{
			get { return length > 0f ? speed / length : speed; }
			set { speed = length > 0f ? value * length : value; }
		}

		public void AddMixingTransform(Transform mix)
		{
			mixingTransforms.Add(mix);
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public AnimationCullingType cullingType;
		AnimationClip[] clips = new AnimationClip[0];
		string[] clipNames = new string[0];
		List<AnimationState> states;

		List<AnimationState> States
		{
			get
			{
				if (states == null) {
					states = new List<AnimationState>();
					for (int i = 0; i < clips.Length; i++)
						states.Add(new AnimationState { name = clipNames[i], clip = clips[i] });
				}
				return states;
			}
		}

		internal override void HostCopied(Component original)
		{
			Animation a = (Animation)original;
			clips = a.clips;
			clipNames = a.clipNames;
			states = null;
		}

		public AnimationState this[string name]
		{
			get { return States.Find(s => s.name == name); }
		}

		public bool isPlaying { get { return States.Exists(s => s.enabled); } }

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			var c = new List<AnimationClip>(clips) { clip };
			var n = new List<string>(clipNames) { newName };
			clips = c.ToArray();
			clipNames = n.ToArray();
			AnimationState s = this[newName];
			if (s != null)
				s.clip = clip;
			else
				States.Add(new AnimationState { name = newName, clip = clip });
		}

		// Plays the state from its start (unless it plays already) at full weight and stops the
		// others of its layer.
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) {
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState o in States)
				if (o != s && o.layer == s.layer) {
					o.enabled = false;
					o.time = 0f;
				}
			if (!s.enabled)
				s.time = 0f;
			s.enabled = true;
			s.weight = 1f;
			return true;
		}

		// Plays the default clip, if there is one.
		public bool Play()
		{
			if (clip == null)
				return false;
			if (this[clip.name] == null)
				AddClip(clip, clip.name);
			return Play(clip.name);
		}

		// Without blending, the faded-to state plays at once and the others of its layer stop.
		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		public void Stop()
		{
			foreach (AnimationState s in States) {
				s.enabled = false;
				s.time = 0f;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return States.ToArray().GetEnumerator();
		}
	}
}
