// Stand-in for Unity's asset classes (ScriptableObject, TextAsset, Texture2D, Sprite, Font, Mesh): they keep the data set on them, draw nothing.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var o = (ScriptableObject)Activator.CreateInstance(type, true);
			o.name = "";
			Messages.Send(o, "Awake", null, false);
			Messages.Send(o, "OnEnable", null, false);
			return o;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(string className)
		{
			Type t = GameObject.FindType(className, typeof(ScriptableObject));
			return t == null ? null : CreateInstance(t);
		}
	}

	public partial class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() : this(new byte[0]) { }
		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
		public TextAsset(byte[] bytes) { data = bytes ?? new byte[0]; }
		public string text { get { return Encoding.UTF8.GetString(data); } }
		public byte[] bytes { get { return data; } }
		public override string ToString() { return text; }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, ETC_RGB4 = 34 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public partial class Texture : Object
	{
		internal int w, h;
		public virtual int width { get { return w; } set { w = value; } }
		public virtual int height { get { return h; } set { h = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
	}

	public partial class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { w = width; h = height; this.format = format; }
		public TextureFormat format { get; private set; }
		public int mipmapCount { get { return 1; } }

		Color[] Pixels { get { return pixels ?? (pixels = new Color[w * h]); } }
		/// <summary>
		/// A coordinate outside the texture gives transparent black here, while Unity clamps or
		/// repeats it according to wrapMode.
		/// </summary>
		public Color GetPixel(int x, int y) { return pixels == null || x < 0 || y < 0 || x >= w || y >= h ? new Color(0, 0, 0, 0) : pixels[y * w + x]; }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) Pixels[y * w + x] = c; }
		public Color[] GetPixels() { return pixels == null ? new Color[w * h] : (Color[])pixels.Clone(); }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			var r = new Color[blockWidth * blockHeight];
			if (pixels == null) return r;
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
			return r;
		}
		public void SetPixels(Color[] colors)
		{
			if (colors.Length != w * h) throw new ArgumentException("Array size must be at least width*height");
			pixels = (Color[])colors.Clone();
		}
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
		}
		public Color32[] GetPixels32() { return Array.ConvertAll(GetPixels(), c => (Color32)c); }
		public void SetPixels32(Color32[] colors) { SetPixels(Array.ConvertAll(colors, c => (Color)c)); }
		/// <summary>
		/// The Apply overloads do nothing, because pixels live only in the array; Unity uploads
		/// them to the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public bool Resize(int width, int height) { w = width; h = height; pixels = null; return true; }
		/// <summary>
		/// No image is decoded here: it returns true for any non-empty array and leaves size and
		/// pixels as they were, while Unity decodes PNG or JPG data and resizes the texture to
		/// match.
		/// </summary>
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
		/// <summary>
		/// Always returns an empty array, while Unity returns the encoded PNG bytes of the pixels.
		/// </summary>
		public byte[] EncodeToPNG() { return new byte[0]; }

		// Shelf packing into rows; returns each texture's rect in UV space (0..1), as Unity does.
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
		{
			var places = new List<RectInt>();
			int x = 0, y = 0, row = 0, usedW = 0;
			foreach (var t in textures)
			{
				if (x > 0 && x + t.w > maximumAtlasSize) { x = 0; y += row + padding; row = 0; }
				places.Add(new RectInt(x, y, t.w, t.h));
				x += t.w + padding;
				row = Math.Max(row, t.h);
				usedW = Math.Max(usedW, x - padding);
			}
			int aw = Math.Min(Mathf.NextPowerOfTwo(Math.Max(usedW, 1)), maximumAtlasSize);
			int ah = Math.Min(Mathf.NextPowerOfTwo(Math.Max(y + row, 1)), maximumAtlasSize);
			Resize(aw, ah);
			var rects = new Rect[textures.Length];
			for (int i = 0; i < textures.Length; i++)
			{
				var p = places[i];
				if (textures[i].pixels != null) SetPixels(p.x, p.y, Math.Min(p.w, aw - p.x), Math.Min(p.h, ah - p.y), textures[i].pixels);
				rects[i] = new Rect((float)p.x / aw, (float)p.y / ah, (float)p.w / aw, (float)p.h / ah);
			}
			return rects;
		}
		struct RectInt { public int x, y, w, h; public RectInt(int x, int y, int w, int h) { this.x = x; this.y = y; this.w = w; this.h = h; } }
	}

	public enum SpriteMeshType { FullRect = 0, Tight = 1 }

	public partial class Sprite : Object
	{
		Texture2D tex;
		Rect r;
		Vector2 pivotPx;
		float ppu;
		Vector4 border4;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
		{
			return new Sprite { tex = texture, r = rect, pivotPx = new Vector2(pivot.x * rect.width, pivot.y * rect.height), ppu = pixelsPerUnit, border4 = border, name = texture != null ? texture.name : "" };
		}
		public Rect rect { get { return r; } }
		public Rect textureRect { get { return r; } }
		public Vector2 textureRectOffset { get { return Vector2.zero; } }
		public Texture2D texture { get { return tex; } }
		public Vector4 border { get { return border4; } }
		public Vector2 pivot { get { return pivotPx; } }
		public float pixelsPerUnit { get { return ppu; } }
		public bool packed { get { return false; } }
		public Bounds bounds
		{
			get
			{
				var size = new Vector3(r.width / ppu, r.height / ppu, 0.2f);
				var center = new Vector3((r.width / 2f - pivotPx.x) / ppu, (r.height / 2f - pivotPx.y) / ppu, 0f);
				return new Bounds(center, size);
			}
		}
	}

	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

	public partial class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
		/// <summary>
		/// The RequestCharactersInTexture overloads do nothing, and no glyph data exists here,
		/// while Unity renders the characters into the font texture.
		/// </summary>
		public void RequestCharactersInTexture(string characters) { }
		public void RequestCharactersInTexture(string characters, int size) { }
		public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
		public bool dynamic { get { return true; } }
	}

	public partial class Mesh : Object
	{
		public Mesh() { name = ""; }
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public int[] triangles { get; set; } = new int[0];
		public int vertexCount { get { return vertices.Length; } }
		public Bounds bounds { get; set; }
		public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; colors32 = new Color32[0]; triangles = new int[0]; }
		/// <summary>
		/// Every normal is set to Vector3.back whatever the triangles are, while Unity computes
		/// normals from the triangle faces.
		/// </summary>
		public void RecalculateNormals() { var n = new Vector3[vertices.Length]; for (int i = 0; i < n.Length; i++) n[i] = Vector3.back; normals = n; }
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(vertices[0], Vector3.zero);
			foreach (var v in vertices) b.Encapsulate(v);
			bounds = b;
		}
		public void MarkDynamic() { }
	}
}
