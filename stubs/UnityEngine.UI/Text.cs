// Stand-in for Unity's legacy UnityEngine.UI.Text (engine not available here): stores its string and settings.
namespace UnityEngine.UI {
	public class Text : MaskableGraphic {
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] private int m_FontSize = 14;
		[SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
		[SerializeField] private bool m_RichText = true;

		protected Text() {
		}

		public virtual string text {
			get { return m_Text; }
			set {
				if (m_Text != value) {
					m_Text = value ?? string.Empty;
					SetVerticesDirty();
					SetLayoutDirty();
				}
			}
		}

		public int fontSize {
			get { return m_FontSize; }
			// This only stores the size. Unity also marks vertices and layout dirty on a change.
			set { m_FontSize = value; }
		}

		public TextAnchor alignment {
			get { return m_Alignment; }
			set { m_Alignment = value; }
		}

		public bool supportRichText {
			get { return m_RichText; }
			set { m_RichText = value; }
		}
	}
}
