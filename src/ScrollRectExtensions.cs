/*
 * Scrolls a ScrollRect so a target transform lands at a chosen normalized point of the view,
 * either eased by a coroutine or at once. ScrollToTransform runs the coroutine on the ScrollRect
 * itself. The ByProxy variant runs it on another MonoBehaviour, so the coroutine's lifetime
 * follows that behaviour instead. Both paths compute the target the same way from the target's
 * content-local position, the content size and the viewport size.
 */
using UnityEngine;
using UnityEngine.Events; 
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public static class ScrollRectExtensions
{
	public static void ScrollToTransform(this ScrollRect scrollRect, 
		Transform target, 
		float duration = 1, 
		iTween.EaseType easeType = iTween.EaseType.linear,
		float targetX = 0.5f,
		float targetY = 0.5f 
	)
	{
		scrollRect.StartCoroutine(CoroutineScrollToTransform(scrollRect, target, duration, easeType, targetX, targetY));
	}

	public static void ScrollToTransformByProxy(this ScrollRect scrollRect, 
		MonoBehaviour proxy, 
		Transform target, 
		float duration = 1, 
		iTween.EaseType easeType = iTween.EaseType.linear,
		float targetX = 0.5f,
		float targetY = 0.5f 
	)
	{
		proxy.StartCoroutine(CoroutineScrollToTransform(scrollRect, target, duration, easeType, targetX, targetY));
	}

	private static IEnumerator CoroutineScrollToTransform(ScrollRect scrollRect, Transform target, float duration, iTween.EaseType easeType, float targetX, float targetY)
	{
		Vector2 startNormalizedPosition = scrollRect.normalizedPosition;

		RectTransform content = scrollRect.content; 
		RectTransform viewport = scrollRect.viewport; 

		// Without both rects there is nothing to measure, so the coroutine ends without moving.
		if ( content == null || viewport == null ) {
			yield break; 
		}

		Vector3 			invTranPos		= content.InverseTransformPoint( target.position );

		Vector2 targetNormalizedPosition; 
		{
			// Example: content 1000 wide, viewport 500, target 750 units from the content pivot,
			// targetX 0.5. Then contentRatio is 2, relativeX is 0.25 and the result is clamp01(0.5
			// + 0.25 × 2) = 1.
			float	contentRatio	= content.rect.width / (content.rect.width - viewport.rect.width);
			float 	offX 			= Mathf.Abs( invTranPos.x ); 
			float 	relativeX 		= 1 - offX / content.rect.width; 
			targetNormalizedPosition.x 	= Mathf.Clamp01( 1 - targetX + (targetX - relativeX) * contentRatio ); 
		}
		{
			// Unlike x, relativeY is not flipped. With content 1000 high, viewport 500 and a
			// target 250 from the pivot, relativeY is 0.25 and the result is clamp01(0.5 + 0.25 ×
			// 2) = 1.
			float 	contentRatio 	= content.rect.height / (content.rect.height - viewport.rect.height);
			float 	offY 			= Mathf.Abs( invTranPos.y ); 
			float 	relativeY 		= offY / content.rect.height; 
			targetNormalizedPosition.y 	= Mathf.Clamp01( 1 - targetY + (targetY - relativeY) * contentRatio );
		}
		
		float 					time			= 0; 
		// Each frame the easing function is sampled between the start and target positions at t =
		// time / duration.
		iTween.EasingFunction 	ease 			= iTween.GetEasingFunction( easeType ); 

		// The loop can end with t still below 1, so the lines after it set the exact target.
		while ( time <= duration ) {
			float t = time / duration; 
			scrollRect.horizontalNormalizedPosition = ease( startNormalizedPosition.x, targetNormalizedPosition.x, t ); 
			scrollRect.verticalNormalizedPosition = ease( startNormalizedPosition.y, targetNormalizedPosition.y, t ); 

			time += Time.deltaTime; 
			yield return null; 
		}

		scrollRect.horizontalNormalizedPosition = targetNormalizedPosition.x; 
		scrollRect.verticalNormalizedPosition = targetNormalizedPosition.y; 
	}

	/// <summary>
	/// Uses the same target calculation as the coroutine but applies it in one call, without
	/// easing.
	/// </summary>
	public static void JumpToTransform(this ScrollRect scrollRect, 
		Transform target, 
		float targetX = 0.5f,
		float targetY = 0.5f 
	)
	{
		Vector2 startNormalizedPosition = scrollRect.normalizedPosition;

		RectTransform content = scrollRect.content; 
		RectTransform viewport = scrollRect.viewport; 

		if ( content == null || viewport == null ) {
			return; 
		}

		Vector3 invTranPos = content.InverseTransformPoint( target.position );
		Vector2 			targetNormalizedPosition;
		{
			float 	contentRatio	= content.rect.width / (content.rect.width - viewport.rect.width);
			float 	offX 			= Mathf.Abs( invTranPos.x ); 
			float 	relativeX 		= 1 - offX / content.rect.width; 
			targetNormalizedPosition.x	= Mathf.Clamp01( 1 - targetX + (targetX - relativeX) * contentRatio );
		}
		{
			float 	contentRatio	= content.rect.height / (content.rect.height - viewport.rect.height);
			float 	offY 			= Mathf.Abs( invTranPos.y ); 
			float 	relativeY 		= offY / content.rect.height; 
			targetNormalizedPosition.y 	= Mathf.Clamp01( 1 - targetY + (targetY - relativeY) * contentRatio );
		}

		scrollRect.horizontalNormalizedPosition = targetNormalizedPosition.x; 
		scrollRect.verticalNormalizedPosition = targetNormalizedPosition.y; 
	}
}
