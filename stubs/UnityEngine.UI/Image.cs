// Stand-in for Unity's UnityEngine.UI.Image (engine not available here): stores its sprite and fill settings;
// fillAmount is clamped to 0..1; preferred size and SetNativeSize come from the sprite's rect as in Unity.
namespace UnityEngine.UI {
	public class Image : MaskableGraphic, ILayoutElement {
		public enum Type {
			Simple,
			Sliced,
			Tiled,
			Filled
		}

		public enum FillMethod {
			Horizontal,
			Vertical,
			Radial90,
			Radial180,
			Radial360
		}

		public enum OriginHorizontal {
			Left,
			Right
		}

		public enum OriginVertical {
			Bottom,
			Top
		}

		public enum Origin90 {
			BottomLeft,
			TopLeft,
			TopRight,
			BottomRight
		}

		public enum Origin180 {
			Bottom,
			Left,
			Top,
			Right
		}

		public enum Origin360 {
			Bottom,
			Right,
			Top,
			Left
		}

		[SerializeField] private Sprite m_Sprite;
		[System.NonSerialized] private Sprite m_OverrideSprite;
		[SerializeField] private Type m_Type = Type.Simple;
		[SerializeField] private bool m_PreserveAspect;
		[SerializeField] private bool m_FillCenter = true;
		[SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
		[SerializeField] private float m_FillAmount = 1.0f;
		[SerializeField] private bool m_FillClockwise = true;
		[SerializeField] private int m_FillOrigin;
		[SerializeField] private float m_AlphaHitTestMinimumThreshold;
		[SerializeField] private bool m_UseSpriteMesh;
		[SerializeField] private float m_PixelsPerUnitMultiplier = 1.0f;

		protected Image() {
		}

		public Sprite sprite {
			get { return m_Sprite; }
			set {
				if (m_Sprite != value) {
					m_Sprite = value;
					SetAllDirty();
				}
			}
		}

		public Sprite overrideSprite {
			get { return activeSprite; }
			set {
				if (m_OverrideSprite != value) {
					m_OverrideSprite = value;
					SetAllDirty();
				}
			}
		}

		private Sprite activeSprite => m_OverrideSprite != null ? m_OverrideSprite : sprite;

		public Type type {
			get { return m_Type; }
			set { m_Type = value; }
		}

		public bool preserveAspect {
			get { return m_PreserveAspect; }
			set { m_PreserveAspect = value; }
		}

		public bool fillCenter {
			get { return m_FillCenter; }
			set { m_FillCenter = value; }
		}

		public FillMethod fillMethod {
			get { return m_FillMethod; }
			set {
				if (m_FillMethod != value) {
					m_FillMethod = value;
					m_FillOrigin = 0;
				}
			}
		}

		public float fillAmount {
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}

		public bool fillClockwise {
			get { return m_FillClockwise; }
			set { m_FillClockwise = value; }
		}

		public int fillOrigin {
			get { return m_FillOrigin; }
			set { m_FillOrigin = value; }
		}

		/// <summary>
		/// Only stored: this stub never reads sprite alpha, while Unity, for a threshold above 0,
		/// rejects raycasts on texels whose alpha is below it.
		/// </summary>
		public float alphaHitTestMinimumThreshold {
			get { return m_AlphaHitTestMinimumThreshold; }
			set { m_AlphaHitTestMinimumThreshold = value; }
		}

		public bool useSpriteMesh {
			get { return m_UseSpriteMesh; }
			set { m_UseSpriteMesh = value; }
		}

		public float pixelsPerUnitMultiplier {
			get { return m_PixelsPerUnitMultiplier; }
			set { m_PixelsPerUnitMultiplier = Mathf.Max(0.01f, value); }
		}

		/// <summary>
		/// Always false; Unity returns true when the active sprite has a nonzero border.
		/// </summary>
		public bool hasBorder => false;

		/// <summary>
		/// Null without a sprite, where Unity falls back to the material's main texture or a white
		/// texture.
		/// </summary>
		public override Texture mainTexture => activeSprite != null ? activeSprite.texture : null;

		public float pixelsPerUnit {
			get {
				float spritePixelsPerUnit = activeSprite != null ? activeSprite.pixelsPerUnit : 100f;
				Canvas c = canvas;
				float referencePixelsPerUnit = c != null ? c.referencePixelsPerUnit : 100f;
				return spritePixelsPerUnit / referencePixelsPerUnit;
			}
		}

		public override void SetNativeSize() {
			if (activeSprite == null) {
				return;
			}
			float w = activeSprite.rect.width / pixelsPerUnit;
			float h = activeSprite.rect.height / pixelsPerUnit;
			rectTransform.anchorMax = rectTransform.anchorMin;
			rectTransform.sizeDelta = new Vector2(w, h);
			SetAllDirty();
		}

		public virtual void CalculateLayoutInputHorizontal() {
		}

		public virtual void CalculateLayoutInputVertical() {
		}

		public virtual float minWidth => 0;

		/// <summary>
		/// Uses the whole sprite rect for every type; Unity uses the sprite's border-based minimum
		/// size for Sliced and Tiled images.
		/// </summary>
		public virtual float preferredWidth => activeSprite == null ? 0 : activeSprite.rect.size.x / pixelsPerUnit;

		public virtual float flexibleWidth => -1;

		public virtual float minHeight => 0;

		public virtual float preferredHeight => activeSprite == null ? 0 : activeSprite.rect.size.y / pixelsPerUnit;

		public virtual float flexibleHeight => -1;

		public virtual int layoutPriority => 0;
	}
}
