// Stand-in for Unity's UnityEngine.UI.Button (engine not available here): a left click or a submit invokes
// onClick when the button is active and interactable, as in Unity.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Button : Selectable, IPointerClickHandler, ISubmitHandler {
		[Serializable]
		public class ButtonClickedEvent : UnityEvent {
		}

		[SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		protected Button() {
		}

		public ButtonClickedEvent onClick {
			get { return m_OnClick ??= new ButtonClickedEvent(); }
			set { m_OnClick = value; }
		}

		private void Press() {
			if (!IsActive() || !IsInteractable()) {
				return;
			}
			UISystemProfilerApi.AddMarker("Button.onClick", this);
			onClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left) {
				return;
			}
			Press();
		}

		public virtual void OnSubmit(BaseEventData eventData) {
			Press();
		}
	}
}
