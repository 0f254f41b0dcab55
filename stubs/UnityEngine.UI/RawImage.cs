// Stand-in for Unity's UnityEngine.UI.RawImage (engine not available here): stores its texture and uvRect.
namespace UnityEngine.UI {
	public class RawImage : MaskableGraphic {
		[SerializeField] private Texture m_Texture;
		[SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		protected RawImage() {
		}

		public override Texture mainTexture => m_Texture;

		public Texture texture {
			get { return m_Texture; }
			set {
				if (m_Texture != value) {
					m_Texture = value;
					SetVerticesDirty();
					SetMaterialDirty();
				}
			}
		}

		public Rect uvRect {
			get { return m_UVRect; }
			// Unlike Unity, which marks vertices dirty when the rect changes, this setter only
			// stores it.
			set { m_UVRect = value; }
		}

		public override void SetNativeSize() {
			Texture tex = mainTexture;
			if (tex == null) {
				return;
			}
			rectTransform.anchorMax = rectTransform.anchorMin;
			rectTransform.sizeDelta = new Vector2(tex.width * uvRect.width, tex.height * uvRect.height);
		}
	}
}
