/*
 * Base for layout groups that slide a child into place with an iTween value tween instead of
 * placing it at once. Each positioning call stores the child and size and registers the driven
 * properties. In play mode it then tweens toward pos, and UpdatePOS re-insets the child from the
 * parent's left edge on each step. A new call stops the running tween, so only the latest child
 * animates.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI {
	public abstract class AnimatedLayoutGroup : LayoutGroup {
		public float TimePerItemAdded = 0.5f;

		/// <summary>
		/// Shared with UpdatePOS and overwritten by each positioning call.
		/// </summary>
		float currentSize;
		RectTransform currentRect;


		protected float finalPos;


		[ExecuteInEditMode]
		protected void SetChildAlongAxisAnimated(RectTransform rect, int axis, float pos, float size) {
			if (rect == null)
				return;

			finalPos = pos;

			m_Tracker.Add(this, rect, DrivenTransformProperties.Anchors | 
				(axis == 0 ? DrivenTransformProperties.PivotX | DrivenTransformProperties.AnchoredPositionX : DrivenTransformProperties.PivotY | DrivenTransformProperties.AnchoredPositionY));

			this.currentSize = size;
			this.currentRect = rect;

			if (Application.isPlaying) {
				iTween.Stop(this.gameObject);
				// Starts at minus the grandparent's width, so the child slides in from the left.
				iTween.ValueTo(gameObject, iTween.Hash("from", -((rect.transform.parent.parent) as RectTransform).rect.size.x, "to", pos, "time", TimePerItemAdded,
										"onupdatetarget", this.gameObject, "onupdate", "UpdatePOS", "easetype", iTween.EaseType.easeInCubic));

			}

		}

		protected void SetChildAlongAxisAnimated(RectTransform rect, int axis, float pos) {
			if (rect == null)
				return;

			finalPos = pos;

			m_Tracker.Add(this, rect, DrivenTransformProperties.Anchors |
				(axis == 0 ? DrivenTransformProperties.AnchoredPositionX : DrivenTransformProperties.AnchoredPositionY));

			this.currentSize = rect.sizeDelta[axis];
			this.currentRect = rect;

			if (Application.isPlaying) {

				iTween.Stop(this.gameObject);
				// Starts at the parent's width plus 1000, so the child slides in from the right.
				iTween.ValueTo(gameObject, iTween.Hash("from", (rect.transform.parent as RectTransform).rect.size.x+1000f, "to", pos,
						 "time", TimePerItemAdded, "onupdatetarget", this.gameObject, "onupdate", "UpdatePOS", "easetype", iTween.EaseType.easeInCubic));

			
			}

		}

		public void UpdatePOS(float value) {
			currentRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, value, currentSize);
		}
	}
}
