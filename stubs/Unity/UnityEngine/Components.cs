// Stand-in for Unity's rendering, animation, audio, particle and camera components: they keep the state the code sets and reads, draw and play nothing.
using System;

namespace UnityEngine
{
	public partial class Component
	{
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
	}

	public class Material : Object
	{
		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;
		public void SetTextureOffset(string propertyName, Vector2 offset) { }
		public void SetTextureScale(string propertyName, Vector2 scale) { }
		public void SetFloat(string propertyName, float value) { }
		/// <summary>
		/// Only _Color is kept, and it feeds color; other property names and the offset, scale and
		/// float setters above are dropped, while Unity stores every property on the material.
		/// </summary>
		public void SetColor(string propertyName, Color color) { if (propertyName == "_Color") this.color = color; }
	}

	public sealed class MaterialPropertyBlock
	{
		public void AddColor(string name, Color value) { }
	}

	public partial class Font
	{
		Material fontMaterial;
		public Material material
		{
			get { return fontMaterial ?? (fontMaterial = new Material { name = name, mainTexture = new Texture2D(0, 0) }); }
			set { fontMaterial = value; }
		}
	}

	public class Renderer : Component
	{
		Material[] mats;
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public Material[] sharedMaterials { get { return mats ?? (mats = new[] { new Material() }); } set { mats = value; } }
		/// <summary>
		/// The getter hands out the shared array itself, while Unity gives each renderer its own
		/// copies of its materials.
		/// </summary>
		public Material[] materials { get { return sharedMaterials; } set { mats = value; } }
		public Material material
		{
			// This returns the shared material, while Unity makes a per-renderer copy on first
			// access.
			get { var m = sharedMaterials; return m.Length > 0 ? m[0] : null; }
			set { if (sharedMaterials.Length > 0) mats[0] = value; else mats = new[] { value }; }
		}
		public void SetPropertyBlock(MaterialPropertyBlock properties) { }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		Vector3[] points = new Vector3[2];
		public void SetPosition(int index, Vector3 position)
		{
			// The array grows to fit any index, while Unity requires the index to be below the
			// position count.
			if (index >= points.Length) Array.Resize(ref points, index + 1);
			points[index] = position;
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class RuntimeAnimatorController : Object { }

	public struct AnimatorStateInfo
	{
		// A blank animator has no clips: every state is reached and over at once.
		public bool IsName(string name) { return true; }
		public int nameHash { get { return 0; } }
		public float length { get { return 0f; } }
		public float normalizedTime { get { return 1f; } }
	}

	public sealed class Animator : Behaviour
	{
		readonly System.Collections.Generic.Dictionary<string, object> parameters = new System.Collections.Generic.Dictionary<string, object>();
		RuntimeAnimatorController controller;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return controller ?? (controller = new RuntimeAnimatorController()); }
			set { controller = value; }
		}
		/// <summary>
		/// This is the runtime's string hash, not Unity's, so the numbers differ from Unity's and
		/// may change between runs on runtimes that randomize string hashes.
		/// </summary>
		public static int StringToHash(string name) { return name.GetHashCode(); }
		/// <summary>
		/// Any name is stored, where Unity warns about a parameter the controller lacks, and a
		/// trigger stays set until ResetTrigger, since no transition here consumes it.
		/// </summary>
		public void SetTrigger(string name) { parameters[name] = true; }
		public void ResetTrigger(string name) { parameters[name] = false; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && v is bool b && b; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public bool IsInTransition(int layerIndex) { return false; }
		public void Play(string stateName, int layer, float normalizedTime) { }
	}

	public sealed class Animation : Behaviour
	{
		public bool isPlaying { get { return false; } }
		public bool Play() { return false; }
	}

	public sealed class AudioClip : Object
	{
		public float length { get { return 0f; } }
	}

	public sealed class AudioSource : Behaviour
	{
		bool playing;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool isPlaying { get { return playing; } }
		/// <summary>
		/// Playing stays true until Pause or Stop, while Unity stops a clip that does not loop once
		/// it ends.
		/// </summary>
		public void Play() { playing = clip != null; }
		public void Pause() { playing = false; }
		public void Stop() { playing = false; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
		}

		bool playing;
		public int maxParticles { get; set; } = 1000;
		public float startSize { get; set; } = 1f;
		public float startRotation { get; set; }
		public bool playOnAwake { get; set; } = true;
		/// <summary>
		/// This is false until Play is called, even with playOnAwake set, while Unity starts such a
		/// system when it awakes.
		/// </summary>
		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		public int GetParticles(Particle[] particles) { return 0; }
		public void SetParticles(Particle[] particles, int size) { }
	}

	public sealed class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

		// The enabled camera tagged MainCamera, as in Unity.
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType(typeof(Camera)))
					if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		// A plain orthographic view along +z, unrotated: viewport (0.5, 0.5) is the camera's position.
		float PixelX { get { return rect.x * Screen.width; } }
		float PixelY { get { return rect.y * Screen.height; } }
		float PixelW { get { return rect.width * Screen.width; } }
		float PixelH { get { return rect.height * Screen.height; } }

		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3((p.x - PixelX) / PixelW, (p.y - PixelY) / PixelH, p.z); }
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			var c = transform.position;
			return new Vector3(c.x + (v.x - 0.5f) * 2f * orthographicSize * PixelW / PixelH, c.y + (v.y - 0.5f) * 2f * orthographicSize, c.z + v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			var c = transform.position;
			float vx = (w.x - c.x) / (2f * orthographicSize * PixelW / PixelH) + 0.5f, vy = (w.y - c.y) / (2f * orthographicSize) + 0.5f;
			return new Vector3(PixelX + vx * PixelW, PixelY + vy * PixelH, w.z - c.z);
		}
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), Vector3.forward); }
	}
}
