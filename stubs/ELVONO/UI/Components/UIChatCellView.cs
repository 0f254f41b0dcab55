// Stand-in for the ELVONO chat SDK's chat row base (ELVONO.UI.Components.UIChatCellView; SDK not available
// here): the base of the row views in src/ELVONO/UI/Components. It keeps the row's action, its translation
// flags and its row number, and hosts a custom view under customNode.
using ELVONO.Actions;
using ELVONO.UI.Config;
using UnityEngine;

namespace ELVONO.UI.Components {
	public class UIChatCellView : MonoBehaviour {
		[SerializeField]
		protected TextWithEmoji messageLabel = null;
		[SerializeField]
		protected RectTransform customNode = null;

		/// <summary>Index of the row's action in its room's history; set by the list that made the row.</summary>
		public int rowNumber;

		protected IFIZZAction _model;
		protected bool _appTranslationEnabled;
		protected bool _autoTranslationEnabled;
		protected UIChatCellViewConfig _config;

		public IFIZZAction Model { get { return _model; } }

		protected virtual void Awake() {
		}

		public virtual void SetData(IFIZZAction model, bool appTranslationEnabled, bool autoTranslationEnabled) {
			_model = model;
			_appTranslationEnabled = appTranslationEnabled;
			_autoTranslationEnabled = autoTranslationEnabled;
		}

		public virtual void SetCustomData(RectTransform customView) {
			if (customView != null && customNode != null) {
				customView.SetParent(customNode, false);
			}
		}

		public void UpdateConfiguration(UIChatCellViewConfig config) {
			_config = config;
		}
	}
}
