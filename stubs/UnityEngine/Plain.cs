// Stands in for Unity's rendering, animation, audio, camera, particle and physics types: plain holders of the values
// the scripts set and read. Nothing is drawn, played or simulated; Texture2D.LoadImage keeps a blank placeholder of the
// image's size. The Animator is in Animator.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, RGBA4444 = 13, BGRA32 = 14, RGBAHalf = 17 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
		public UnityException(string message, Exception innerException) : base(message, innerException) { }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
	}

	public sealed class Texture2D : Texture
	{
		Color[] pixels_;
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Allocate(width, height); }

		void Allocate(int w, int h)
		{
			base.width = Math.Max(0, w);
			base.height = Math.Max(0, h);
			pixels_ = new Color[base.width * base.height];
		}

		///<summary>Keeps a blank placeholder of the image's size (PNG header read); false for empty data.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			// Data that is not a PNG, a JPG included, still succeeds here with an 8 by 8 blank
			// texture, whereas Unity's LoadImage decodes PNG and JPG and returns false for data it
			// cannot read.
			int w = 8, h = 8;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
			{
				w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				if (w <= 0 || h <= 0 || (long)w * h > 16 * 1024 * 1024) { w = 8; h = 8; }
			}
			Allocate(w, h);
			return true;
		}

		internal override void OwnState() { pixels_ = (Color[])pixels_.Clone(); }

		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public bool Resize(int width, int height) { Allocate(width, height); return true; }

		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels_[y * width + x] = color; }
		public Color[] GetPixels() { return (Color[])pixels_.Clone(); }
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != pixels_.Length) throw new UnityException("SetPixels called with invalid number of pixels in the array");
			Array.Copy(colors, pixels_, colors.Length);
		}

		///<summary>The pixels as an RGBA PNG.</summary>
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color c = pixels_[y * width + x];
					raw.WriteByte(Byte(c.r)); raw.WriteByte(Byte(c.g)); raw.WriteByte(Byte(c.b)); raw.WriteByte(Byte(c.a));
				}
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			var ihdr = new byte[13];
			Big(ihdr, 0, (uint)width); Big(ihdr, 4, (uint)height);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static byte Byte(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255f); }
		static void Big(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			var head = new byte[8];
			Big(head, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			var tail = new byte[4];
			Big(tail, 0, ~crc);
			s.Write(tail, 0, 4);
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always true here; Unity answers for the running graphics hardware.
		/// </summary>
		public bool isSupported { get { return true; } }
		/// <summary>
		/// Any name gives a new shader here, while Unity's Shader.Find returns null for a shader it
		/// does not have.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		Dictionary<string, float> floats_ = new Dictionary<string, float>();
		Dictionary<string, Texture> textures_ = new Dictionary<string, Texture>();

		public Material(Shader shader) { this.shader = shader; }
		internal override void OwnState()
		{
			floats_ = new Dictionary<string, float>(floats_);
			textures_ = new Dictionary<string, Texture>(textures_);
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Texture mainTexture { get { return textures_.TryGetValue("_MainTex", out Texture t) ? t : null; } set { SetTexture("_MainTex", value); } }
		/// <summary>
		/// Kept apart from the float and texture tables, whereas in Unity color reads and writes
		/// the material's _Color property.
		/// </summary>
		public Color color { get; set; } = Color.white;

		public void SetFloat(string name, float value) { floats_[name] = value; }
		public void SetTexture(string name, Texture value) { textures_[name] = value; }
	}

	public class Font : Object { }
	public class Sprite : Object { }
	public class TextAsset : Object
	{
		public TextAsset() { }
		public TextAsset(string text) { this.text = text ?? ""; }
		public string text { get; private set; } = "";
	}

	///<summary>No bundle format is read: a prefab asked of a bundle is the prefab a host registered under its asset name
	/// (Engine.RegisterResource; builders stand for the bundle's prefabs), else a blank placeholder (an empty prefab of
	/// that name); anything else is missing.</summary>
	public class AssetBundle : Object
	{
		readonly Dictionary<string, Object> assets_ = new Dictionary<string, Object>();

		public static AssetBundle CreateFromMemoryImmediate(byte[] binary) { return binary != null && binary.Length > 0 ? new AssetBundle() : null; }
		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary) { return new AssetBundleCreateRequest(CreateFromMemoryImmediate(binary)); }

		public Object LoadAsset(string name)
		{
			if (assets_.TryGetValue(name, out Object o)) return o;
			if (!name.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase)) return null;
			if (Engine.FindResource(name) is GameObject registered) return assets_[name] = registered;
			var placeholder = new GameObject(name.Substring(0, name.Length - ".prefab".Length));
			Engine.Prefab(placeholder);
			assets_[name] = placeholder;
			return placeholder;
		}
		public AssetBundleRequest LoadAssetAsync(string name) { return new AssetBundleRequest(LoadAsset(name)); }
		/// <summary>
		/// The argument is ignored and loaded assets stay alive, whereas Unity, when it is true,
		/// also destroys every object loaded from the bundle.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { destroyed_ = true; }
	}

	// --- animation ---

	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];

		public int length { get { return keys.Length; } }
		public Keyframe this[int index] { get { return keys[index]; } }


		///<summary>Hermite interpolation between the keys, clamped at the ends.</summary>
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			if (time >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
			int i = 0;
			while (time > keys[i + 1].time) i++;
			Keyframe a = keys[i], b = keys[i + 1];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
		}
	}

	public sealed class AnimationClip : Object
	{
		public bool legacy { get; set; }
		public float length { get; set; }
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			// The curve is not stored; it only extends length to its last key's time, while
			// Unity's clip keeps the curve and animates the property with it.
			if (curve != null && curve.length > 0) length = Math.Max(length, curve[curve.length - 1].time);
		}
	}

	public sealed class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationClip> clips_ = new Dictionary<string, AnimationClip>();
		string playing_;
		float started_;

		public void AddClip(AnimationClip clip, string newName) { clips_[newName] = clip; }
		public bool Play(string animation)
		{
			if (!clips_.ContainsKey(animation)) return false;
			playing_ = animation;
			started_ = Time.time;
			return true;
		}
		public bool isPlaying { get { return playing_ != null && Time.time - started_ < clips_[playing_].length; } }
	}

	// --- rendering ---

	public class Renderer : Component
	{
		Material[] materials_ = new Material[0];
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public Material sharedMaterial { get { return materials_.Length > 0 ? materials_[0] : null; } set { materials_ = new[] { value }; } }
		/// <summary>
		/// This returns the shared material itself, while Unity's material getter gives the
		/// renderer its own copy on first use.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		public Material[] materials { get { return materials_; } set { materials_ = value ?? new Material[0]; } }
	}

	public class MeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }

	public sealed class LineRenderer : Renderer
	{
		Vector3[] positions_ = new Vector3[2];
		public bool useWorldSpace { get; set; } = true;
		public void SetVertexCount(int count) { Array.Resize(ref positions_, Math.Max(0, count)); }
		public void SetPosition(int index, Vector3 position) { positions_[index] = position; }
		public void SetWidth(float start, float end) { }
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
		public void RecalculateNormals() { }
		public void RecalculateBounds() { }
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public sealed class ParticleSystem : Component
	{
		float started_ = float.NegativeInfinity;	// nothing plays it: a system is never alive
		public float duration { get; set; } = 1f;
		public float startDelay { get; set; }
		public bool isPlaying { get { return IsAlive(); } }
		public bool IsAlive() { return Time.time - started_ < startDelay + duration; }
	}

	///<summary>An orthographic view of half-height 1 at the camera's transform, over the Screen's pixels.</summary>
	public sealed class Camera : Behaviour
	{
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float aspect = (float)Screen.width / Screen.height;
			return transform.TransformPoint(new Vector3((p.x / Screen.width * 2f - 1f) * aspect, p.y / Screen.height * 2f - 1f, p.z));
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 local = transform.InverseTransformPoint(p);
			float aspect = (float)Screen.width / Screen.height;
			return new Vector3((local.x / aspect + 1f) * 0.5f * Screen.width, (local.y + 1f) * 0.5f * Screen.height, local.z);
		}
	}

	public sealed class AudioClip : Object
	{
		public float length { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public void Play() { }
		public void Stop() { }
	}

	// --- physics ---

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }
	}

	// --- drawing calls ---

	public sealed class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public sealed class GUILayoutOption { }

	public class GUILayout
	{
		/// <summary>
		/// Always false in this stub, so no button is ever clicked; Unity returns true on the frame
		/// the button is clicked.
		/// </summary>
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
	}

	public sealed class SystemInfo
	{
		/// <summary>
		/// A fixed false, where Unity reports what the graphics hardware supports.
		/// </summary>
		public static bool supportsImageEffects { get { return false; } }
	}

	public sealed class Profiler
	{
		/// <summary>
		/// These figures come from the .NET garbage collector and the process working set, not from
		/// Unity's own memory counters, and are capped at uint.MaxValue.
		/// </summary>
		public static uint GetMonoUsedSize() { return (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false)); }
		public static uint GetMonoHeapSize() { return (uint)Math.Min(uint.MaxValue, GC.GetGCMemoryInfo().HeapSizeBytes); }
		public static uint GetTotalAllocatedMemory() { return (uint)Math.Min(uint.MaxValue, GC.GetTotalAllocatedBytes()); }
		public static uint GetTotalReservedMemory() { return (uint)Math.Min(uint.MaxValue, Environment.WorkingSet); }
	}
}
