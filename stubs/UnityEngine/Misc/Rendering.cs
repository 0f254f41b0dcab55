// Stand-in for Unity's rendering types: Renderer and its kinds, Material, Shader, Texture, Texture2D,
// RenderTexture, Sprite, Mesh (engine not available here). Nothing is drawn; they store what they are given.
using System.Collections.Generic;

namespace UnityEngine {
	public enum TextureFormat {
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7
	}

	public class Shader : Object {
		internal Shader() {
		}

		/// <summary>
		/// Always a new Shader carrying the given name, where Unity returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) {
			return new Shader { name = name };
		}
	}

	public class Material : Object {
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

		internal Material() {
			name = "";
		}

		public Material(Shader shader) {
			this.shader = shader;
			name = "";
		}

		public Material(Material source) {
			shader = source.shader;
			name = source.name;
			foreach (var p in source.colors) colors[p.Key] = p.Value;
			foreach (var p in source.floats) floats[p.Key] = p.Value;
			foreach (var p in source.textures) textures[p.Key] = p.Value;
			foreach (var p in source.offsets) offsets[p.Key] = p.Value;
			foreach (var p in source.scales) scales[p.Key] = p.Value;
		}

		public Shader shader { get; set; }

		public Color color {
			get { return colors.TryGetValue("_Color", out var c) ? c : Color.white; }
			set { colors["_Color"] = value; }
		}

		public Texture mainTexture {
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset {
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		public Vector2 mainTextureScale {
			get { return GetTextureScale("_MainTex"); }
			set { SetTextureScale("_MainTex", value); }
		}

		/// <summary>
		/// True here only for names already set through a color, float, int or texture setter, and
		/// never for offsets or scales; Unity answers from the properties the material's shader
		/// declares.
		/// </summary>
		public bool HasProperty(string name) {
			return colors.ContainsKey(name) || floats.ContainsKey(name) || textures.ContainsKey(name);
		}

		public void SetColor(string name, Color value) {
			colors[name] = value;
		}

		public Color GetColor(string name) {
			if (name == "_Color") return color;
			return colors.TryGetValue(name, out var c) ? c : default(Color);
		}

		public void SetFloat(string name, float value) {
			floats[name] = value;
		}

		public float GetFloat(string name) {
			return floats.TryGetValue(name, out var f) ? f : 0f;
		}

		public void SetInt(string name, int value) {
			floats[name] = value;
		}

		public int GetInt(string name) {
			return (int)GetFloat(name);
		}

		public void SetTexture(string name, Texture value) {
			textures[name] = value;
		}

		public Texture GetTexture(string name) {
			return textures.TryGetValue(name, out var t) ? t : null;
		}

		public void SetTextureOffset(string name, Vector2 value) {
			offsets[name] = value;
		}

		public Vector2 GetTextureOffset(string name) {
			return offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
		}

		public void SetTextureScale(string name, Vector2 value) {
			scales[name] = value;
		}

		public Vector2 GetTextureScale(string name) {
			return scales.TryGetValue(name, out var v) ? v : Vector2.one;
		}
	}

	public class Texture : Object {
		protected Texture() {
			name = "";
		}

		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture {
		Color[] pixels = new Color[0];

		internal Texture2D() {
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) {
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) {
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) {
			this.width = width;
			this.height = height;
			format = textureFormat;
			pixels = new Color[width * height];
		}

		public TextureFormat format { get; private set; }

		public void SetPixel(int x, int y, Color color) {
			if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
		}

		public Color GetPixel(int x, int y) {
			if (x >= 0 && y >= 0 && x < width && y < height) return pixels[y * width + x];
			return default(Color);
		}

		/// <summary>
		/// Does nothing here; Unity uploads the pixels set so far to the GPU.
		/// </summary>
		public void Apply() {
		}
	}

	public class RenderTexture : Texture {
		internal RenderTexture() {
		}

		public RenderTexture(int width, int height, int depth) {
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public int depth { get; set; }
		/// <summary>
		/// Create always succeeds and no GPU surface is made; IsCreated only echoes the last Create
		/// or Release.
		/// </summary>
		public bool IsCreated() => created;

		bool created;

		public bool Create() {
			created = true;
			return true;
		}

		public void Release() {
			created = false;
		}
	}

	public class Sprite : Object {
		internal Sprite() {
			name = "";
		}

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect => rect;
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
			return Create(texture, rect, pivot, 100f);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) {
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
		}
	}

	public sealed class Mesh : Object {
		public Mesh() {
			name = "";
		}

		public Vector3[] vertices { get; set; } = new Vector3[0];
		/// <summary>
		/// Bounds is never computed from vertices here, where Unity recalculates a mesh's bounds
		/// when its vertices are assigned.
		/// </summary>
		public Bounds bounds { get; set; }
	}

	public class Renderer : Component {
		Material[] mats = new Material[0];
		bool ownMaterials;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";

		/// <summary>
		/// Here only enabled and active in hierarchy; Unity's isVisible is true only while some
		/// camera sees the renderer.
		/// </summary>
		public bool isVisible => enabled && gameObject.activeInHierarchy;

		/// <summary>
		/// A zero-size box at the transform position here; Unity's bounds enclose what the renderer
		/// draws, in world space.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);

		public Material sharedMaterial {
			get { return mats.Length > 0 ? mats[0] : null; }
			set {
				mats = value == null ? new Material[0] : new[] { value };
				ownMaterials = false;
			}
		}

		public Material[] sharedMaterials {
			get { return (Material[])mats.Clone(); }
			set {
				mats = value == null ? new Material[0] : (Material[])value.Clone();
				ownMaterials = false;
			}
		}

		public Material material {
			get {
				Own();
				if (mats.Length == 0) mats = new[] { new Material() };
				return mats[0];
			}
			set {
				mats = value == null ? new Material[0] : new[] { value };
				ownMaterials = true;
			}
		}

		public Material[] materials {
			get {
				Own();
				return (Material[])mats.Clone();
			}
			set {
				mats = value == null ? new Material[0] : (Material[])value.Clone();
				ownMaterials = true;
			}
		}

		void Own() {
			if (ownMaterials) return;
			for (int i = 0; i < mats.Length; i++) {
				if (mats[i] != null) mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" };
			}
			ownMaterials = true;
		}
	}

	public class MeshRenderer : Renderer {
	}

	public class SkinnedMeshRenderer : Renderer {
		public Mesh sharedMesh { get; set; }
	}

	public sealed class SpriteRenderer : Renderer {
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
	}

	public sealed class LineRenderer : Renderer {
		Vector3[] positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

		public bool useWorldSpace { get; set; } = true;
		public bool loop { get; set; }
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;

		public int positionCount {
			get { return positions.Length; }
			set {
				var next = new Vector3[System.Math.Max(0, value)];
				System.Array.Copy(positions, next, System.Math.Min(positions.Length, next.Length));
				positions = next;
			}
		}

		public void SetPosition(int index, Vector3 position) {
			positions[index] = position;
		}

		public Vector3 GetPosition(int index) {
			return positions[index];
		}

		public void SetPositions(Vector3[] positions) {
			System.Array.Copy(positions, this.positions, System.Math.Min(positions.Length, this.positions.Length));
		}

		public int GetPositions(Vector3[] positions) {
			int n = System.Math.Min(positions.Length, this.positions.Length);
			System.Array.Copy(this.positions, positions, n);
			return n;
		}
	}
}
