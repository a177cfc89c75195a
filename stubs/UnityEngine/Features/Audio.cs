// Stand-in for the Unity engine (UnityEngine): audio (AudioSource, AudioListener, AudioClip, the low- and
// high-pass filters). Nothing sounds: each Play prints a line through Host.Output at the end of the frame, and a source
// plays until its clip's length has passed.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1 }

	public sealed class AudioClip : Object
	{
		float clipLength;

		public float length { get { return clipLength; } }

		// The stand-in's own: a placeholder clip with a name and a length in seconds.
		public AudioClip(string name, float length)
		{
			this.name = name;
			clipLength = length;
		}
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public float panLevel = 1f;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
		bool playing;
		float startTime;

		public bool isPlaying
		{
			get
			{
				if (playing && !loop && clip != null && Time.time - startTime >= clip.length)
					playing = false;
				return playing;
			}
		}

		// At the frame's end it prints "[Audio] play CLIP at (x, y, z) volume V pan P[ lowpass F][ highpass F]".
		public void Play()
		{
			if (clip == null)
				return;
			playing = true;
			startTime = Time.time;
			if (!played.Contains(this))
				played.Add(this);
		}

		internal static readonly List<AudioSource> played = new List<AudioSource>();

		// The stand-in's own: the sources played this frame print their line once the frame's scripts have run,
		// as Unity's audio takes a source's place and settings after the scripts that set them.
		internal static void HostMix()
		{
			CultureInfo inv = CultureInfo.InvariantCulture;
			foreach (AudioSource source in played.ToArray()) {
				if (source == null)
					continue;
				Vector3 p = source.transform.position;
				string line = string.Format(inv, "[Audio] play {0} at ({1:F1}, {2:F1}, {3:F1}) volume {4:F2} pan {5:F2}",
					source.clip.name, p.x, p.y, p.z, source.volume, source.panLevel);
				AudioLowPassFilter low = source.GetComponent<AudioLowPassFilter>();
				if (low != null && low.enabled)
					line += " lowpass " + low.cutoffFrequency.ToString("F0", inv);
				AudioHighPassFilter high = source.GetComponent<AudioHighPassFilter>();
				if (high != null && high.enabled)
					line += " highpass " + high.cutoffFrequency.ToString("F0", inv);
				Host.Output(line);
			}
			played.Clear();
		}

		public void Stop()
		{
			playing = false;
		}
	}

	public sealed class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency = 5000f;
	}

	public sealed class AudioHighPassFilter : Behaviour
	{
		public float cutoffFrequency = 5000f;
	}
}
