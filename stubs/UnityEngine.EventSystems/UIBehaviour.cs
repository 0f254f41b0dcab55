// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour (engine not available here): the base of the UI
// components, whose lifecycle messages are protected virtual methods that subclasses override.
namespace UnityEngine.EventSystems {
	public abstract class UIBehaviour : MonoBehaviour {
		protected UIBehaviour() {
		}

		protected virtual void Awake() {
		}

		protected virtual void OnEnable() {
		}

		protected virtual void Start() {
		}

		protected virtual void OnDisable() {
		}

		protected virtual void OnDestroy() {
		}

		public virtual bool IsActive() {
			return isActiveAndEnabled;
		}

		protected virtual void OnValidate() {
		}

		protected virtual void Reset() {
		}

		protected virtual void OnRectTransformDimensionsChange() {
		}

		protected virtual void OnBeforeTransformParentChanged() {
		}

		protected virtual void OnTransformParentChanged() {
		}

		protected virtual void OnDidApplyAnimationProperties() {
		}

		protected virtual void OnCanvasGroupChanged() {
		}

		protected virtual void OnCanvasHierarchyChanged() {
		}

		public bool IsDestroyed() {
			return this == null;
		}
	}
}
