// Stand-in for Unity's rendering types: kept as data, since drawing is the renderer's work.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, RGB565 = 7, YUY2 = 21 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		/// <summary>
		/// The format, mipmap and linear flags and the native handle are ignored, and the result is
		/// a plain texture of the given size. Unity wraps the native texture itself.
		/// </summary>
		public static Texture2D CreateExternalTexture(int width, int height, TextureFormat format, bool mipmap, bool linear, IntPtr nativeTex) =>
			new Texture2D(width, height);

		/// <summary>Takes the size from the PNG or JPEG header; false when the data is neither.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = BigEndian(data, 16, 4);
				height = BigEndian(data, 20, 4);
				return true;
			}
			for (int i = 2; data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length; )
			{
				if (data[i] != 0xFF) return false;
				int marker = data[i + 1];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					height = BigEndian(data, i + 5, 2);
					width = BigEndian(data, i + 7, 2);
					return true;
				}
				i += 2 + BigEndian(data, i + 2, 2);
			}
			return false;
		}

		static int BigEndian(byte[] d, int at, int n)
		{
			int v = 0;
			for (int i = 0; i < n; i++) v = v << 8 | d[at + i];
			return v;
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			// Any name yields a shader, made once and reused. Unity's Shader.Find returns null for
			// a name it does not know.
			if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }

		public Material(Shader shader) { this.shader = shader; }

		public void SetVector(string name, Vector4 vector) { vectors[name] = vector; }
		public Vector4 GetVector(string name) => vectors.TryGetValue(name, out Vector4 v) ? v : default;
	}

	public class Renderer : Component
	{
		public Material sharedMaterial;
	}

	public class MeshRenderer : Renderer { }

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
	}

	public static class GL
	{
		/// <summary>
		/// An empty body: nothing is reset here, while Unity's GL.InvalidateState marks the cached
		/// graphics state as invalid.
		/// </summary>
		public static void InvalidateState() { }
	}
}
