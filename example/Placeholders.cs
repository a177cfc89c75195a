// Blank placeholder art for the example's scenes: textures with a name and a size, audio clips with a name
// and a length, animation clips with a name, skins holding named styles. Made with the engine stand-in's
// own constructors; nothing is loaded from disk.
using UnityEngine;

namespace Example
{
	public static class Placeholders
	{
		public static Texture2D Texture(string name, int width, int height)
		{
			Texture2D t = new Texture2D(width, height);
			t.name = name;
			return t;
		}

		public static AudioClip Clip(string name, float seconds)
		{
			return new AudioClip(name, seconds);
		}

		public static AudioClip[] Clips(string name, float seconds, int count)
		{
			AudioClip[] clips = new AudioClip[count];
			for (int i = 0; i < count; i++)
				clips[i] = Clip(name + (i + 1), seconds);
			return clips;
		}

		public static AnimationClip Animation(string name)
		{
			return new AnimationClip(name, 1f);
		}

		public static Material Material(string name)
		{
			Material m = new Material(Shader.Find("Diffuse"));
			m.name = name;
			return m;
		}

		/// <summary>A skin whose custom styles carry these names (the built-in ones, box, label, button..., it has already).</summary>
		public static GUISkin Skin(string name, params string[] styles)
		{
			GUISkin skin = new GUISkin();
			skin.name = name;
			GUIStyle[] custom = new GUIStyle[styles.Length];
			for (int i = 0; i < styles.Length; i++)
				custom[i] = new GUIStyle { name = styles[i] };
			skin.customStyles = custom;
			return skin;
		}
	}
}
