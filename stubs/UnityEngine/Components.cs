// Stands in for Unity's sound, effect, rendering and animation components as plain state holders:
// they keep what the game sets and report it back, and make no sound and draw nothing.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		/// <summary>A silent clip, for placeholder sounds.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1, volume = 1, dopplerLevel = 1;
		public bool ignoreListenerPause, loop;
		bool playing;
		float startTime;
		/// <summary>The last clip played once, for a look at what the game sounded.</summary>
		[System.NonSerialized] public AudioClip lastOneShot;

		public float time { get; set; }
		/// <summary>
		/// Timed in unscaled seconds without regard to pitch, unlike Unity, where pitch changes how
		/// fast the clip plays and so when it ends.
		/// </summary>
		public bool isPlaying { get { return playing && (loop || clip == null || Time.unscaledTime - startTime < clip.length); } }
		public void Play() { playing = true; startTime = Time.unscaledTime; }
		public void Stop() { playing = false; }
		public void PlayOneShot(AudioClip shot) { PlayOneShot(shot, 1); }
		public void PlayOneShot(AudioClip shot, float volumeScale) { lastOneShot = shot; }
	}

	public static class AudioListener
	{
		public static bool pause;
		public static float volume = 1;
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		[System.NonSerialized] public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Material : Object
	{
		readonly System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>();
		public Material() { }
		public Material(Material source) { name = source.name; foreach (var pair in source.values) values[pair.Key] = pair.Value; }
		public void SetColor(string property, Color value) { values[property] = value; }
		public Color GetColor(string property) { return values.TryGetValue(property, out object v) ? (Color)v : Color.white; }
		public void SetFloat(string property, float value) { values[property] = value; }
		public void SetVector(string property, Vector4 value) { values[property] = value; }
		public void SetTextureOffset(string property, Vector2 offset) { values[property + " offset"] = offset; }
	}

	public class Mesh : Object { }
	public class Sprite : Object { }
	public class RenderTexture : Object { }

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		/// <summary>
		/// True here whenever the renderer is enabled and its object active; in Unity it is true
		/// only while some camera renders the object.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer { public Sprite sprite; }
	public class TrailRenderer : Renderer { public float time = 5; }
	public class MeshFilter : Component { public Mesh sharedMesh; }

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
	}

	public class Animator : Behaviour
	{
		readonly System.Collections.Generic.Dictionary<string, object> parameters = new System.Collections.Generic.Dictionary<string, object>();
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) ? (float)v : 0; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
		/// <summary>
		/// The trigger stays set in this stub; Unity clears a trigger once a transition uses it.
		/// </summary>
		public void SetTrigger(string name) { parameters[name] = true; }
	}
}

namespace UnityStandardAssets.ImageEffects
{
	/// <summary>Stands in for the standard assets' bloom effect: only its enabled flag.</summary>
	public class BloomOptimized : UnityEngine.Behaviour { }
}
