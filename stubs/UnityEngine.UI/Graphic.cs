// Stand-in for Unity's UnityEngine.UI.Graphic, MaskableGraphic, ICanvasElement and CanvasUpdate (engine not
// available here). A Graphic stores its color, material and raycast flag; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public enum CanvasUpdate {
		Prelayout = 0,
		Layout = 1,
		PostLayout = 2,
		PreRender = 3,
		LatePreRender = 4,
		MaxUpdateValue = 5
	}

	public interface ICanvasElement {
		void Rebuild(CanvasUpdate executing);
		Transform transform { get; }
		void LayoutComplete();
		void GraphicUpdateComplete();
		bool IsDestroyed();
	}

	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour, ICanvasElement {
		static Material s_DefaultUI;

		[SerializeField] protected Material m_Material;
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private bool m_RaycastTarget = true;

		protected Graphic() {
		}

		public static Material defaultGraphicMaterial => s_DefaultUI ??= new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };

		public virtual Color color {
			get { return m_Color; }
			set {
				if (m_Color != value) {
					m_Color = value;
					SetVerticesDirty();
				}
			}
		}

		public virtual bool raycastTarget {
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		public RectTransform rectTransform => transform as RectTransform;

		public Canvas canvas => GetComponentInParent<Canvas>();

		/// <summary>
		/// Always -1 in this stub; Unity returns the CanvasRenderer's absolute depth, which is -1
		/// only while the graphic is not rendered.
		/// </summary>
		public int depth => -1;

		public virtual Material defaultMaterial => defaultGraphicMaterial;

		public virtual Material material {
			get { return m_Material != null ? m_Material : defaultMaterial; }
			set {
				if (m_Material != value) {
					m_Material = value;
					SetMaterialDirty();
				}
			}
		}

		public virtual Material materialForRendering => material;

		public virtual Texture mainTexture => null;

		public virtual void SetAllDirty() {
			SetLayoutDirty();
			SetVerticesDirty();
			SetMaterialDirty();
		}

		/// <summary>
		/// Empty here, as are the vertex and material dirty methods, so changes queue nothing;
		/// Unity registers the graphic for a rebuild.
		/// </summary>
		public virtual void SetLayoutDirty() {
		}

		public virtual void SetVerticesDirty() {
		}

		public virtual void SetMaterialDirty() {
		}

		public virtual void Rebuild(CanvasUpdate update) {
		}

		public virtual void LayoutComplete() {
		}

		public virtual void GraphicUpdateComplete() {
		}

		public virtual void SetNativeSize() {
		}

		/// <summary>
		/// Ignores the point and camera; Unity also lets ICanvasRaycastFilter components up the
		/// hierarchy, such as masks, reject the hit.
		/// </summary>
		public virtual bool Raycast(Vector2 sp, Camera eventCamera) {
			return isActiveAndEnabled;
		}

		protected override void OnEnable() {
			base.OnEnable();
			SetAllDirty();
		}

		protected override void OnRectTransformDimensionsChange() {
			if (gameObject.activeInHierarchy) {
				SetLayoutDirty();
			}
		}

		protected override void OnDidApplyAnimationProperties() {
			SetAllDirty();
		}
	}

	public abstract class MaskableGraphic : Graphic {
		[SerializeField] private bool m_Maskable = true;

		public bool maskable {
			get { return m_Maskable; }
			set { m_Maskable = value; }
		}
	}
}
