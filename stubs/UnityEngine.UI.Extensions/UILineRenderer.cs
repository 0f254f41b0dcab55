// Stand-in for Unity UI Extensions' UnityEngine.UI.Extensions.UILineRenderer (library not available here): a UI
// graphic that stores its points and line settings; nothing is drawn.
namespace UnityEngine.UI.Extensions {
	public class UILineRenderer : MaskableGraphic {
		[SerializeField] private Vector2[] m_points = new Vector2[0];
		[SerializeField] private float lineThickness = 2;
		[SerializeField] private bool relativeSize;
		[SerializeField] private bool lineList;
		[SerializeField] private bool lineCaps;

		public Vector2[] Points {
			get { return m_points; }
			set {
				if (m_points != value) {
					m_points = value;
					SetAllDirty();
				}
			}
		}

		public float LineThickness {
			get { return lineThickness; }
			set { lineThickness = value; }
		}

		public bool RelativeSize {
			get { return relativeSize; }
			set { relativeSize = value; }
		}

		public bool LineList {
			get { return lineList; }
			set { lineList = value; }
		}

		public bool LineCaps {
			get { return lineCaps; }
			set { lineCaps = value; }
		}
	}
}
