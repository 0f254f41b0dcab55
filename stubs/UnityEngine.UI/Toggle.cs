// Stand-in for Unity's UnityEngine.UI.Toggle and ToggleGroup (engine not available here): isOn fires
// onValueChanged when it changes; a group keeps at most one toggle on, as in Unity.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler, ICanvasElement {
		public enum ToggleTransition {
			None,
			Fade
		}

		[Serializable]
		public class ToggleEvent : UnityEvent<bool> {
		}

		public ToggleTransition toggleTransition = ToggleTransition.Fade;
		/// <summary>
		/// Unity fades this graphic in or out with isOn. This stub never touches it.
		/// </summary>
		public Graphic graphic;
		[SerializeField] private ToggleGroup m_Group;
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] private bool m_IsOn;

		protected Toggle() {
		}

		public ToggleGroup group {
			get { return m_Group; }
			set {
				SetToggleGroup(value, true);
			}
		}

		public bool isOn {
			get { return m_IsOn; }
			set { Set(value); }
		}

		public void SetIsOnWithoutNotify(bool value) {
			Set(value, false);
		}

		public virtual void Rebuild(CanvasUpdate executing) {
		}

		public virtual void LayoutComplete() {
		}

		public virtual void GraphicUpdateComplete() {
		}

		protected override void OnEnable() {
			base.OnEnable();
			SetToggleGroup(m_Group, false);
		}

		protected override void OnDisable() {
			SetToggleGroup(null, false);
			base.OnDisable();
		}

		private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue) {
			if (m_Group != null) {
				m_Group.UnregisterToggle(this);
			}
			if (setMemberValue) {
				m_Group = newGroup;
			}
			if (newGroup != null && IsActive()) {
				newGroup.RegisterToggle(this);
			}
			if (newGroup != null && m_IsOn && IsActive()) {
				newGroup.NotifyToggleOn(this);
			}
		}

		void Set(bool value, bool sendCallback = true) {
			if (m_IsOn == value) {
				return;
			}
			m_IsOn = value;
			if (m_Group != null && m_Group.isActiveAndEnabled && IsActive()) {
				if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)) {
					m_IsOn = true;
					m_Group.NotifyToggleOn(this, sendCallback);
				}
			}
			if (sendCallback) {
				UISystemProfilerApi.AddMarker("Toggle.value", this);
				onValueChanged.Invoke(m_IsOn);
			}
		}

		private void InternalToggle() {
			if (!IsActive() || !IsInteractable()) {
				return;
			}
			isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left) {
				return;
			}
			InternalToggle();
		}

		public virtual void OnSubmit(BaseEventData eventData) {
			InternalToggle();
		}
	}

	/// <summary>
	/// Unity's group also fixes its state on enable, turning its first toggle on when none is on
	/// and switch-off is barred. This stub has no such pass.
	/// </summary>
	[DisallowMultipleComponent]
	public class ToggleGroup : UIBehaviour {
		[SerializeField] private bool m_AllowSwitchOff;

		protected List<Toggle> m_Toggles = new List<Toggle>();

		protected ToggleGroup() {
		}

		public bool allowSwitchOff {
			get { return m_AllowSwitchOff; }
			set { m_AllowSwitchOff = value; }
		}

		/// <summary>
		/// Unity throws ArgumentException here when the toggle is not in this group. This stub has
		/// no such check.
		/// </summary>
		public void NotifyToggleOn(Toggle toggle, bool sendCallback = true) {
			foreach (Toggle t in m_Toggles.ToArray()) {
				if (t == toggle) {
					continue;
				}
				if (sendCallback) {
					t.isOn = false;
				} else {
					t.SetIsOnWithoutNotify(false);
				}
			}
		}

		public void UnregisterToggle(Toggle toggle) {
			m_Toggles.Remove(toggle);
		}

		public void RegisterToggle(Toggle toggle) {
			if (!m_Toggles.Contains(toggle)) {
				m_Toggles.Add(toggle);
			}
		}

		public bool AnyTogglesOn() {
			return m_Toggles.Find(t => t.isOn) != null;
		}

		public IEnumerable<Toggle> ActiveToggles() {
			return m_Toggles.FindAll(t => t.isOn);
		}

		public Toggle GetFirstActiveToggle() {
			return m_Toggles.Find(t => t.isOn);
		}

		public void SetAllTogglesOff(bool sendCallback = true) {
			bool oldAllowSwitchOff = m_AllowSwitchOff;
			m_AllowSwitchOff = true;
			foreach (Toggle t in m_Toggles.ToArray()) {
				if (sendCallback) {
					t.isOn = false;
				} else {
					t.SetIsOnWithoutNotify(false);
				}
			}
			m_AllowSwitchOff = oldAllowSwitchOff;
		}
	}
}
