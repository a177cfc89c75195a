// Stand-in for the Unity engine (UnityEngine): rendering, plain (Camera, Light, LensFlare, Renderer,
// MeshRenderer, SkinnedMeshRenderer, Material, Shader, Texture, Texture2D, QualitySettings, Screen,
// Resolution, Gizmos). Nothing is drawn; the components hold their values.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);

		// The first enabled camera of an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera))) {
					Camera c = (Camera)o;
					if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera")
						return c;
				}
				return null;
			}
		}

		// Perspective projection from the camera's pose and vertical field of view onto the
		// whole screen: x, y in pixels from the bottom left, z the depth in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float f = Screen.height * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			if (Mathf.Abs(local.z) < 1e-6f)
				return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, local.z);
			return new Vector3(Screen.width * 0.5f + local.x * f / local.z, Screen.height * 0.5f + local.y * f / local.z, local.z);
		}
	}

	public enum LightType { Spot = 0, Directional = 1, Point = 2 }

	public sealed class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public float intensity = 1f;
		public Color color = Color.white;
	}

	public sealed class LensFlare : Behaviour
	{
		public float brightness = 1f;
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		bool rendererEnabled = true;
		public Material[] sharedMaterials = new Material[0];
		bool instanced;

		public bool enabled { get { return rendererEnabled; } set { rendererEnabled = value; } }

		internal override void HostCopied(Component original)
		{
			rendererEnabled = ((Renderer)original).rendererEnabled;
		}

		// As Unity: the first read makes this renderer's own copies of its shared materials.
		public Material[] materials
		{
			get
			{
				if (!instanced) {
					instanced = true;
					Material[] own = new Material[sharedMaterials.Length];
					for (int i = 0; i < own.Length; i++)
						own[i] = sharedMaterials[i] != null ? new Material(sharedMaterials[i]) { name = sharedMaterials[i].name + " (Instance)" } : null;
					sharedMaterials = own;
				}
				return (Material[])sharedMaterials.Clone();
			}
			set
			{
				sharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
				instanced = true;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public bool updateWhenOffscreen;
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		// One shader a name, made the first time it is asked for.
		public static Shader Find(string name)
		{
			Shader s;
			if (!shaders.TryGetValue(name, out s))
				shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
		}

		// Nothing reads a material's colours back: setting one is accepted and dropped.
		public void SetColor(string propertyName, Color color) { }
	}

	public class Texture : Object
	{
		internal int textureWidth, textureHeight;

		public int width { get { return textureWidth; } }
		public int height { get { return textureHeight; } }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			textureWidth = width;
			textureHeight = height;
		}
	}

	public sealed class QualitySettings
	{
		static int level = 3;

		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }

		internal static void HostReset()
		{
			level = 3;
		}

		public static int GetQualityLevel()
		{
			return level;
		}

		public static void SetQualityLevel(int index)
		{
			level = Mathf.Clamp(index, 0, names.Length - 1);
		}
	}

	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;
	}

	public sealed class Screen
	{
		// The stand-in's display: a 1920x1080 desktop and a 1280x720 window.
		static int screenWidth = 1280, screenHeight = 720;
		static bool full;

		public static int width { get { return screenWidth; } }
		public static int height { get { return screenHeight; } }
		public static bool lockCursor;

		public static bool fullScreen
		{
			get { return full; }
			set { full = value; }
		}

		public static Resolution[] resolutions
		{
			get
			{
				return new[] {
					new Resolution { width = 800, height = 600, refreshRate = 60 },
					new Resolution { width = 1024, height = 768, refreshRate = 60 },
					new Resolution { width = 1280, height = 720, refreshRate = 60 },
					new Resolution { width = 1600, height = 900, refreshRate = 60 },
					new Resolution { width = 1920, height = 1080, refreshRate = 60 },
				};
			}
		}

		// The desktop's mode in a window, the screen's own in full screen.
		public static Resolution currentResolution
		{
			get
			{
				if (full)
					return new Resolution { width = screenWidth, height = screenHeight, refreshRate = 60 };
				return new Resolution { width = 1920, height = 1080, refreshRate = 60 };
			}
		}

		internal static void HostReset()
		{
			screenWidth = 1280;
			screenHeight = 720;
			full = false;
			lockCursor = false;
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			screenWidth = width;
			screenHeight = height;
			full = fullscreen;
		}
	}

	public sealed class Gizmos
	{
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
