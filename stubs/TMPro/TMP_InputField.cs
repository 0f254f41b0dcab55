// Stand-in for TextMesh Pro's TMPro.TMP_InputField (package not available here): stores its text (cut to
// characterLimit) and shows it in its text component; the events fire as TMP fires them (onValueChanged on a
// text change, onSelect/onDeselect/onEndEdit/onSubmit around editing). No keyboard is read.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro {
	/// <summary>
	/// Content type is only stored here. TMP also filters the text by content type and masks a
	/// Password or Pin field, so this label shows the stored text as it is.
	/// </summary>
	public class TMP_InputField : Selectable, IPointerClickHandler, ISubmitHandler {
		public enum ContentType {
			Standard,
			Autocorrected,
			IntegerNumber,
			DecimalNumber,
			Alphanumeric,
			Name,
			EmailAddress,
			Password,
			Pin,
			Custom
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string> {
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> {
		}

		[Serializable]
		public class SelectionEvent : UnityEvent<string> {
		}

		[SerializeField] protected TMP_Text m_TextComponent;
		[SerializeField] protected Graphic m_Placeholder;
		[SerializeField] private ContentType m_ContentType = ContentType.Standard;
		[SerializeField] private int m_CharacterLimit;
		[SerializeField] private bool m_ReadOnly;
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
		[SerializeField] private SelectionEvent m_OnSelect = new SelectionEvent();
		[SerializeField] private SelectionEvent m_OnDeselect = new SelectionEvent();
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		private bool m_IsFocused;

		protected TMP_InputField() {
		}

		public TMP_Text textComponent {
			get { return m_TextComponent; }
			set { m_TextComponent = value; }
		}

		public Graphic placeholder {
			get { return m_Placeholder; }
			set { m_Placeholder = value; }
		}

		public ContentType contentType {
			get { return m_ContentType; }
			set { m_ContentType = value; }
		}

		public int characterLimit {
			get { return m_CharacterLimit; }
			set {
				m_CharacterLimit = Math.Max(0, value);
				SetText(m_Text, false);
			}
		}

		public bool readOnly {
			get { return m_ReadOnly; }
			set { m_ReadOnly = value; }
		}

		public bool isFocused => m_IsFocused;

		public string text {
			get { return m_Text; }
			set { SetText(value, true); }
		}

		public void SetTextWithoutNotify(string input) {
			SetText(input, false);
		}

		public SubmitEvent onEndEdit {
			get { return m_OnEndEdit; }
			set { m_OnEndEdit = value; }
		}

		public SubmitEvent onSubmit {
			get { return m_OnSubmit; }
			set { m_OnSubmit = value; }
		}

		public SelectionEvent onSelect {
			get { return m_OnSelect; }
			set { m_OnSelect = value; }
		}

		public SelectionEvent onDeselect {
			get { return m_OnDeselect; }
			set { m_OnDeselect = value; }
		}

		public OnChangeEvent onValueChanged {
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		protected void SetText(string value, bool sendCallback) {
			value ??= string.Empty;
			if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) {
				value = value.Substring(0, m_CharacterLimit);
			}
			if (m_Text == value) {
				UpdateLabel();
				return;
			}
			m_Text = value;
			UpdateLabel();
			if (sendCallback) {
				UISystemProfilerApi.AddMarker("InputField.value", this);
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		void UpdateLabel() {
			if (m_TextComponent != null) {
				m_TextComponent.text = m_Text;
			}
			if (m_Placeholder != null) {
				m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
			}
		}

		protected override void OnEnable() {
			base.OnEnable();
			UpdateLabel();
		}

		protected override void OnDisable() {
			// TMP calls DeactivateInputField when the field is disabled. Here focus is only
			// cleared, so onEndEdit does not fire.
			m_IsFocused = false;
			base.OnDisable();
		}

		/// <summary>
		/// Focus is set at once here. TMP only marks the field to activate in its next LateUpdate,
		/// so isFocused turns true a frame later there.
		/// </summary>
		public void ActivateInputField() {
			if (!IsActive() || !IsInteractable() || m_IsFocused) {
				return;
			}
			m_IsFocused = true;
		}

		public void DeactivateInputField(bool clearSelection = false) {
			if (!m_IsFocused) {
				return;
			}
			m_IsFocused = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		public override void OnSelect(BaseEventData eventData) {
			base.OnSelect(eventData);
			m_OnSelect.Invoke(m_Text);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData) {
			DeactivateInputField();
			m_OnDeselect.Invoke(m_Text);
			base.OnDeselect(eventData);
		}

		public virtual void OnPointerClick(PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left) {
				return;
			}
			ActivateInputField();
		}

		public virtual void OnSubmit(BaseEventData eventData) {
			if (!IsActive() || !IsInteractable()) {
				return;
			}
			if (!m_IsFocused) {
				ActivateInputField();
				return;
			}
			if (!m_ReadOnly) {
				m_OnSubmit.Invoke(m_Text);
			}
			DeactivateInputField();
		}
	}
}
