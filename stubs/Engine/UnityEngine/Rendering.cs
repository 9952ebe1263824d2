// Stand-in for Unity's rendering, audio, camera and asset classes. Nothing is drawn or heard: renderers,
// sprites, textures, materials, particles and audio sources keep what is set on them. Camera.main maps screen
// to world one to one. Resources.Load reads TextAssets from Assets/Resources under the working directory and
// returns the assets the host registered.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material m_Material;
		public int sortingOrder;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public Material material
		{
			get { if (m_Material == null) m_Material = new Material("Default-Material"); return m_Material; }
			set { m_Material = value; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public bool flipX, flipY;
	}

	public class MeshRenderer : Renderer { }

	public class Sprite : Object
	{
		public Texture2D texture;
		public Sprite(string name) { this.name = name; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite(texture != null ? texture.name : "sprite") { texture = texture };
		}
	}

	public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture
	{
		byte[] m_Png;
		public Texture2D(int width, int height) { this.width = width; this.height = height; name = ""; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

		/// <summary>Takes PNG data and its size (from the IHDR chunk); other data is refused, as Unity does.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P') return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			m_Png = data;
			return true;
		}

		/// <summary>The loaded PNG, or a blank PNG of the texture's size.</summary>
		public byte[] EncodeToPNG()
		{
			if (m_Png != null) return m_Png;
			int w = Math.Max(width, 1), h = Math.Max(height, 1);
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
				for (int y = 0; y < h; y++) z.Write(new byte[1 + w * 4], 0, 1 + w * 4);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] ihdr = new byte[13];
			BigEndian(ihdr, 0, w); BigEndian(ihdr, 4, h);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void BigEndian(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			BigEndian(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			byte[] c = new byte[4];
			BigEndian(c, 0, (int)~crc);
			s.Write(c, 0, 4);
		}
	}

	public class Shader : Object
	{
		public Shader(string name) { this.name = name; }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Shader shader;
		public Material(string name) { this.name = name; }
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
	}

	public class Camera : Behaviour
	{
		internal static readonly List<Camera> s_Cameras = new List<Camera>();
		public float orthographicSize = 5f;

		public static Camera main { get { return s_Cameras.Count > 0 ? s_Cameras[0] : null; } }
		internal override void EngineEnabled(bool on) { if (on) s_Cameras.Add(this); else s_Cameras.Remove(this); }

		/// <summary>Screen and world units are the same here: the tap's x and y are the world's.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(position, Vector3.forward); }
	}

	public class Canvas : Behaviour { }

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawIcon(Vector3 center, string name) { }
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, mute;
		public float volume = 1f;
		public bool isPlaying { get; private set; }
		/// <summary>The last clip started, kept so that what plays can be seen.</summary>
		public AudioClip lastPlayed { get; private set; }
		public void Play() { isPlaying = clip != null; lastPlayed = clip; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip c) { lastPlayed = c; }
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		public TextAsset(string name, byte[] bytes) { this.name = name; m_Bytes = bytes; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
		public byte[] bytes { get { return m_Bytes; } }
	}

	public static class Resources
	{
		static readonly string[] s_Extensions = { ".json", ".txt", ".bytes", ".png" };

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type type)
		{
			Object asset;
			if (Host.s_Resources.TryGetValue(path, out asset) && type.IsInstanceOfType(asset)) return asset;
			if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
			foreach (string ext in s_Extensions)
			{
				string file = Path.Combine("Assets", "Resources", path + ext);
				if (File.Exists(file)) return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
			}
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Progress = 1f, m_Done = true }; }
	}

	/// <summary>Downloads: a local file (a path or file://) is read; other addresses cannot be reached here, and
	/// as in Unity a failed download gives an error and an 8x8 texture.</summary>
	public class WWW : YieldInstruction
	{
		public string url { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public bool isDone { get { return true; } }

		public WWW(string url)
		{
			this.url = url;
			string file = url.StartsWith("file://", StringComparison.Ordinal) ? url.Substring(7) : url;
			if (File.Exists(file)) bytes = File.ReadAllBytes(file);
			else error = "Cannot resolve destination host";
		}

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(8, 8);
				if (bytes != null) t.LoadImage(bytes);
				return t;
			}
		}
	}
}
