// Stand-in for Unity's UnityEngine.EventSystems.EventSystem and BaseRaycaster (engine not available here).
// The first enabled EventSystem is `current`; it keeps the selection and, each frame, lets its first
// active input module Process. RaycastAll asks every enabled BaseRaycaster; the stand-in ships none (nothing
// is rendered), so it finds nothing unless a test adds its own raycaster.
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
	[DisallowMultipleComponent]
	public class EventSystem : UIBehaviour {
		static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

		private List<BaseInputModule> m_SystemInputModules = new List<BaseInputModule>();
		private BaseInputModule m_CurrentInputModule;

		[SerializeField] private GameObject m_FirstSelected;
		[SerializeField] private bool m_sendNavigationEvents = true;
		[SerializeField] private int m_DragThreshold = 10;

		private GameObject m_CurrentSelected;
		private bool m_SelectionGuard;
		private BaseEventData m_DummyData;

		protected EventSystem() {
		}

		public static EventSystem current {
			get { return m_EventSystems.Count > 0 ? m_EventSystems[0] : null; }
			// An EventSystem that is not enabled is not in the list and is ignored here without a
			// message. Unity logs an error for it.
			set {
				int index = m_EventSystems.IndexOf(value);
				if (index > 0) {
					m_EventSystems.RemoveAt(index);
					m_EventSystems.Insert(0, value);
				}
			}
		}

		public bool sendNavigationEvents {
			get { return m_sendNavigationEvents; }
			set { m_sendNavigationEvents = value; }
		}

		public int pixelDragThreshold {
			get { return m_DragThreshold; }
			set { m_DragThreshold = value; }
		}

		public BaseInputModule currentInputModule => m_CurrentInputModule;

		public GameObject firstSelectedGameObject {
			get { return m_FirstSelected; }
			set { m_FirstSelected = value; }
		}

		public GameObject currentSelectedGameObject => m_CurrentSelected;

		public bool alreadySelecting => m_SelectionGuard;

		BaseEventData baseEventDataCache => m_DummyData ??= new BaseEventData(this);

		public void UpdateModules() {
			m_SystemInputModules = new List<BaseInputModule>(GetComponents<BaseInputModule>());
			m_SystemInputModules.RemoveAll(m => m == null || !m.IsActive());
		}

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) {
			if (m_SelectionGuard) {
				Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
				return;
			}
			m_SelectionGuard = true;
			if (selected == m_CurrentSelected) {
				m_SelectionGuard = false;
				return;
			}
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
			m_CurrentSelected = selected;
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
			m_SelectionGuard = false;
		}

		public void SetSelectedGameObject(GameObject selected) {
			SetSelectedGameObject(selected, baseEventDataCache);
		}

		/// <summary>
		/// Results stay in the order the raycasters were enabled. Unity sorts them after this loop,
		/// so here the first entry need not be the topmost hit.
		/// </summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) {
			raycastResults.Clear();
			foreach (BaseRaycaster raycaster in BaseRaycaster.s_Raycasters.ToArray()) {
				if (raycaster != null && raycaster.IsActive()) {
					raycaster.Raycast(eventData, raycastResults);
				}
			}
		}

		public bool IsPointerOverGameObject() {
			return IsPointerOverGameObject(PointerInputModule.kMouseLeftId);
		}

		public bool IsPointerOverGameObject(int pointerId) {
			return m_CurrentInputModule != null && m_CurrentInputModule.IsPointerOverGameObject(pointerId);
		}

		protected override void OnEnable() {
			base.OnEnable();
			m_EventSystems.Add(this);
		}

		protected override void OnDisable() {
			if (m_CurrentInputModule != null) {
				m_CurrentInputModule.DeactivateModule();
				m_CurrentInputModule = null;
			}
			m_EventSystems.Remove(this);
			base.OnDisable();
		}

		private void TickModules() {
			foreach (BaseInputModule module in m_SystemInputModules) {
				if (module != null) {
					module.UpdateModule();
				}
			}
		}

		protected virtual void Update() {
			if (current != this) {
				return;
			}
			TickModules();
			bool changedModule = false;
			foreach (BaseInputModule module in m_SystemInputModules) {
				if (module.IsModuleSupported() && module.ShouldActivateModule()) {
					if (m_CurrentInputModule != module) {
						ChangeEventModule(module);
						changedModule = true;
					}
					break;
				}
			}
			if (m_CurrentInputModule == null) {
				foreach (BaseInputModule module in m_SystemInputModules) {
					if (module.IsModuleSupported()) {
						ChangeEventModule(module);
						changedModule = true;
						break;
					}
				}
			}
			if (!changedModule && m_CurrentInputModule != null) {
				m_CurrentInputModule.Process();
			}
		}

		private void ChangeEventModule(BaseInputModule module) {
			if (m_CurrentInputModule == module) {
				return;
			}
			if (m_CurrentInputModule != null) {
				m_CurrentInputModule.DeactivateModule();
			}
			if (module != null) {
				module.ActivateModule();
			}
			m_CurrentInputModule = module;
		}

		public override string ToString() {
			return "<b>Selected:</b>" + currentSelectedGameObject;
		}
	}

	public abstract class BaseRaycaster : UIBehaviour {
		internal static readonly List<BaseRaycaster> s_Raycasters = new List<BaseRaycaster>();

		protected override void OnEnable() {
			base.OnEnable();
			s_Raycasters.Add(this);
		}

		protected override void OnDisable() {
			s_Raycasters.Remove(this);
			base.OnDisable();
		}

		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

		public abstract Camera eventCamera { get; }

		public virtual int sortOrderPriority => int.MinValue;

		public virtual int renderOrderPriority => int.MinValue;
	}
}
