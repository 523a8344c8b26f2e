// Stands in for Unity's rendering, animation, audio, camera, particle and physics types: plain holders of the values
// the scripts set and read. Nothing is drawn, played or simulated; Texture2D.LoadImage keeps a blank placeholder of the
// image's size, Animator keeps its parameters and lets a state's normalizedTime run from its entry.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, RGBA4444 = 13, BGRA32 = 14, RGBAHalf = 17 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }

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
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public int anisoLevel { get; set; } = 1;
	}

	public sealed class Texture2D : Texture
	{
		Color[] pixels_;
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.format = format;
			Allocate(width, height);
		}
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }

		void Allocate(int w, int h)
		{
			base.width = Math.Max(0, w);
			base.height = Math.Max(0, h);
			pixels_ = new Color[base.width * base.height];
		}

		///<summary>Keeps a blank placeholder of the image's size (PNG header read); false for empty data.</summary>
		public bool LoadImage(byte[] data) { return LoadImage(data, false); }
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			if (data == null || data.Length == 0) return false;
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

		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public bool Resize(int width, int height) { Allocate(width, height); return true; }
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; Allocate(width, height); return true; }

		public Color GetPixel(int x, int y)
		{
			if (pixels_.Length == 0) return Color.clear;
			x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1);
			return pixels_[y * width + x];
		}
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels_[y * width + x] = color; }
		public Color[] GetPixels() { return (Color[])pixels_.Clone(); }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			var block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) block[j * blockWidth + i] = GetPixel(x + i, y + j);
			return block;
		}
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != pixels_.Length) throw new UnityException("SetPixels called with invalid number of pixels in the array");
			Array.Copy(colors, pixels_, colors.Length);
		}
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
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
					Color32 c = pixels_[y * width + x];
					raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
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
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
		public static RenderTexture active { get; set; }
		public bool Create() { return true; }
		public void Release() { }
	}

	public class Shader : Object
	{
		public bool isSupported { get { return true; } }
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> floats_ = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures_ = new Dictionary<string, Texture>();
		readonly Dictionary<string, Color> colors_ = new Dictionary<string, Color>();

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			foreach (var p in source.floats_) floats_[p.Key] = p.Value;
			foreach (var p in source.textures_) textures_[p.Key] = p.Value;
			foreach (var p in source.colors_) colors_[p.Key] = p.Value;
		}
		public Material(string contents) { }

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public void SetFloat(string name, float value) { floats_[name] = value; }
		public float GetFloat(string name) { return floats_.TryGetValue(name, out float v) ? v : 0f; }
		public void SetInt(string name, int value) { floats_[name] = value; }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public void SetTexture(string name, Texture value) { textures_[name] = value; }
		public Texture GetTexture(string name) { return textures_.TryGetValue(name, out Texture t) ? t : null; }
		public void SetColor(string name, Color value) { colors_[name] = value; }
		public Color GetColor(string name) { return colors_.TryGetValue(name, out Color c) ? c : Color.white; }
		public bool HasProperty(string name) { return true; }
	}

	public class Font : Object { }
	public class Sprite : Object { }
	public class TextAsset : Object
	{
		public TextAsset() { }
		public TextAsset(string text) { this.text = text; bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
		public string text { get; private set; } = "";
		public byte[] bytes { get; private set; } = new byte[0];
	}

	public class AssetBundle : Object
	{
		readonly Dictionary<string, Object> assets_ = new Dictionary<string, Object>();

		public static AssetBundle CreateFromMemoryImmediate(byte[] binary) { return binary != null && binary.Length > 0 ? new AssetBundle() : null; }
		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary) { return new AssetBundleCreateRequest(CreateFromMemoryImmediate(binary)); }

		public Object LoadAsset(string name) { return assets_.TryGetValue(name, out Object o) ? o : null; }
		public Object LoadAsset(string name, Type type) { Object o = LoadAsset(name); return o != null && type.IsInstanceOfType(o) ? o : null; }
		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
		public AssetBundleRequest LoadAssetAsync(string name) { return new AssetBundleRequest(LoadAsset(name)); }
		public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest(LoadAsset(name, type)); }
		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return new AssetBundleRequest(LoadAsset(name, typeof(T))); }
		public bool Contains(string name) { return assets_.ContainsKey(name); }
		public void Unload(bool unloadAllLoadedObjects) { destroyed_ = true; }
	}

	// --- animation ---

	public struct AnimatorStateInfo
	{
		internal float normalized_time_;
		internal int hash_;
		public float normalizedTime { get { return normalized_time_; } }
		public float length { get { return 1f; } }
		public bool loop { get { return false; } }
		public int shortNameHash { get { return hash_; } }
		public int fullPathHash { get { return hash_; } }
		public bool IsName(string name) { return Animator.StringToHash(name) == hash_; }
		public bool IsTag(string tag) { return false; }
	}

	///<summary>No controller asset: parameters are kept; a state "plays" for one second from its entry (Play or a trigger).</summary>
	public sealed class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters_ = new Dictionary<string, object>();
		float entered_;
		float start_normalized_;
		int state_;

		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public static int StringToHash(string name) { unchecked { int h = 17; foreach (char c in name ?? "") h = h * 31 + c; return h; } }

		void Enter(int state, float normalizedTime)
		{
			state_ = state;
			entered_ = Time.time;
			start_normalized_ = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
		}

		public void SetTrigger(string name) { parameters_[name] = true; Enter(StringToHash(name), 0f); }
		public void ResetTrigger(string name) { parameters_[name] = false; }
		public void SetBool(string name, bool value) { parameters_[name] = value; }
		public bool GetBool(string name) { return parameters_.TryGetValue(name, out object v) && v is bool b && b; }
		public void SetInteger(string name, int value) { parameters_[name] = value; }
		public int GetInteger(string name) { return parameters_.TryGetValue(name, out object v) && v is int i ? i : 0; }
		public void SetFloat(string name, float value) { parameters_[name] = value; }
		public float GetFloat(string name) { return parameters_.TryGetValue(name, out object v) && v is float f ? f : 0f; }

		public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
		public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
		public void Play(int stateNameHash, int layer, float normalizedTime) { Enter(stateNameHash, normalizedTime); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { normalized_time_ = start_normalized_ + (Time.time - entered_) * speed, hash_ = state_ };
		}
	}

	public class RuntimeAnimatorController : Object { }

	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
		public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
	}

	public struct Keyframe
	{
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

		public int length { get { return keys.Length; } }
		public Keyframe this[int index] { get { return keys[index]; } }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float s = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
		public int AddKey(Keyframe key)
		{
			var list = new List<Keyframe>(keys);
			int i = 0;
			while (i < list.Count && list[i].time < key.time) i++;
			list.Insert(i, key);
			keys = list.ToArray();
			return i;
		}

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
		public WrapMode wrapMode { get; set; }
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			if (curve != null && curve.length > 0) length = Math.Max(length, curve[curve.length - 1].time);
		}
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

	public sealed class Animation : Behaviour, System.Collections.IEnumerable
	{
		readonly Dictionary<string, AnimationClip> clips_ = new Dictionary<string, AnimationClip>();
		string playing_;
		float started_;

		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }
		public bool playAutomatically { get; set; } = true;
		public void AddClip(AnimationClip clip, string newName) { clips_[newName] = clip; }
		public AnimationClip GetClip(string name) { return clips_.TryGetValue(name, out AnimationClip c) ? c : null; }
		public bool Play() { return clip != null && Start(clip.name, clip); }
		public bool Play(string animation) { return Start(animation, GetClip(animation)); }
		bool Start(string name, AnimationClip c)
		{
			if (c == null) return false;
			playing_ = name;
			started_ = Time.time;
			return true;
		}
		public void Stop() { playing_ = null; }
		public bool isPlaying
		{
			get
			{
				if (playing_ == null) return false;
				AnimationClip c = GetClip(playing_) ?? clip;
				return c != null && (c.wrapMode == WrapMode.Loop || Time.time - started_ < c.length);
			}
		}
		public System.Collections.IEnumerator GetEnumerator() { return clips_.Keys.GetEnumerator(); }
	}

	// --- rendering ---

	public class Renderer : Component
	{
		Material[] materials_ = new Material[0];
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public Material sharedMaterial { get { return materials_.Length > 0 ? materials_[0] : null; } set { materials_ = new[] { value }; } }
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		public Material[] sharedMaterials { get { return materials_; } set { materials_ = value ?? new Material[0]; } }
		public Material[] materials { get { return materials_; } set { materials_ = value ?? new Material[0]; } }
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }

	public sealed class LineRenderer : Renderer
	{
		Vector3[] positions_ = new Vector3[2];
		public bool useWorldSpace { get; set; } = true;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public void SetVertexCount(int count) { Array.Resize(ref positions_, Math.Max(0, count)); }
		public void SetPosition(int index, Vector3 position) { positions_[index] = position; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { }
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
		public Color[] colors { get; set; } = new Color[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; colors = new Color[0]; normals = new Vector3[0]; }
		public void RecalculateNormals() { normals = new Vector3[vertices.Length]; for (int i = 0; i < normals.Length; i++) normals[i] = Vector3.back; }
		public void RecalculateBounds() { }
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public sealed class ParticleSystem : Component
	{
		float started_ = float.NegativeInfinity;
		public float duration { get; set; } = 1f;
		public float startDelay { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying { get { return IsAlive(); } }
		public bool isStopped { get { return !IsAlive(); } }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { started_ = Time.time; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { started_ = float.NegativeInfinity; }
		public void Pause() { }
		public void Clear() { }
		public void Simulate(float t) { }
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren) { return loop ? !float.IsNegativeInfinity(started_) : Time.time - started_ < startDelay + duration; }
	}

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	///<summary>An orthographic camera of size 1 at its transform, over a Screen-sized view.</summary>
	public sealed class Camera : Behaviour
	{
		public static Camera main { get { return FindObjectOfType<Camera>(); } }
		public float orthographicSize { get; set; } = 1f;
		public bool orthographic { get; set; } = true;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = -10f;
		public float farClipPlane { get; set; } = 10f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture { get; set; }
		public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float h = orthographicSize, w = h * aspect;
			var local = new Vector3((p.x / Screen.width * 2f - 1f) * w, (p.y / Screen.height * 2f - 1f) * h, p.z);
			return transform.TransformPoint(local);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 local = transform.InverseTransformPoint(p);
			float h = orthographicSize, w = h * aspect;
			return new Vector3((local.x / w + 1f) * 0.5f * Screen.width, (local.y / h + 1f) * 0.5f * Screen.height, local.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
		public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z)); }
		public Vector3 WorldToViewportPoint(Vector3 p) { Vector3 s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public void Render() { }
	}

	public sealed class AudioClip : Object
	{
		public float length { get; set; }
		public int samples { get; set; }
		public int frequency { get; set; } = 44100;
		public int channels { get; set; } = 2;
	}

	public sealed class AudioSource : Behaviour
	{
		float started_ = float.NegativeInfinity;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get; set; }
		public bool isPlaying { get { return clip != null && (loop ? !float.IsNegativeInfinity(started_) : Time.time - started_ < clip.length); } }
		public void Play() { started_ = Time.time; }
		public void Stop() { started_ = float.NegativeInfinity; }
		public void Pause() { started_ = float.NegativeInfinity; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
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

	public class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
		public Vector3 center { get; set; }
	}

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public Vector3 velocity { get; set; }
	}

	// --- drawing calls ---

	public sealed class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
		public static void Blit(Texture source, Material mat) { }
	}

	public sealed class GUILayoutOption { }

	public class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static bool Button(Texture image, params GUILayoutOption[] options) { return false; }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(Texture image, params GUILayoutOption[] options) { }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
	}

	public sealed class SystemInfo
	{
		public static bool supportsImageEffects { get { return false; } }
		public static bool supportsRenderTextures { get { return false; } }
		public static string deviceUniqueIdentifier { get { return "stand-in-device"; } }
		public static string deviceModel { get { return "stand-in"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int systemMemorySize { get { return 2048; } }
	}

	public sealed class Profiler
	{
		public static uint GetMonoUsedSize() { return (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false)); }
		public static uint GetMonoHeapSize() { return (uint)Math.Min(uint.MaxValue, GC.GetGCMemoryInfo().HeapSizeBytes); }
		public static uint GetTotalAllocatedMemory() { return (uint)Math.Min(uint.MaxValue, GC.GetTotalAllocatedBytes()); }
		public static uint GetTotalReservedMemory() { return (uint)Math.Min(uint.MaxValue, Environment.WorkingSet); }
	}
}
