/*
 * Helpers that set up Unity UI components and draw IMGUI widgets. Most Make methods fetch or add a
 * component through AssetUtils.GetOrAddComponent, then configure it. Tooltip visibility goes
 * through the static onShow and onHide hooks, which ShowTooltip and HideTooltip invoke only when
 * they are set. The scroll helpers compute normalized or anchored positions for a target inside a
 * ScrollRect's content.
 */
using System.Collections.Generic; 
using UnityEngine; 
using UnityEngine.Events; 
using UnityEngine.UI;

public static class UtilitiesUI
{	
	/// <summary>
	/// Shared static hooks: assigning one replaces any earlier handler, and while it is null the
	/// matching Show or Hide call does nothing.
	/// </summary>
	public static UnityAction onHide = null; 
	public static UnityAction onShow = null; 

	/// <summary>
	/// Shifts the target back by pivot × sizeDelta; pivot (0.5, 0.5) and size 100×40 subtract (50,
	/// 20). The point is then converted to content-local space and mapped to 0–1 over the content
	/// rect.
	/// </summary>
	public static Vector2 GetNormalizedPositionOf( this ScrollRect scrollRect, RectTransform targetTransform ) 
	{	Rect rect = scrollRect.content.rect; 
		Vector2 retval = Rect.PointToNormalized(
			rect,
			scrollRect.content.InverseTransformPoint(targetTransform.position - (Vector3)Vector2.Scale( targetTransform.pivot, targetTransform.sizeDelta) ) 
		);
		return retval; 
	}

	// Generic Button
	public static Button MakeButton( MonoBehaviour inMonoBehaviour, UnityAction inAction ) {
		Button button = AssetUtils.GetOrAddComponent<Button>(inMonoBehaviour);
		// Only a button not already using the Animation transition gets these trigger names, so an
		// animated button keeps its own triggers.
		if ( button.transition != Selectable.Transition.Animation ) {
			button.transition = Selectable.Transition.Animation; 
			button.animationTriggers = new AnimationTriggers() { 
				normalTrigger = "Normal", 
				highlightedTrigger = "Highlighted", 
				pressedTrigger = "Pressed", 
				disabledTrigger = "Disabled" 
			};
		}

		// Clearing first leaves inAction as the only runtime listener, so repeated calls do not
		// stack handlers.
		button.onClick.RemoveAllListeners(); 
		button.onClick.AddListener( inAction );
		return button; 
	}

	public static void MakeForwardDragEvents( MonoBehaviour inMonoBehaviour, bool invokeWhenDrag = true ) {
		ScrollRect scrollRect = inMonoBehaviour.GetComponentInParent<ScrollRect>();
		// The bool cast uses Unity's object test; with no ScrollRect in the parents nothing is
		// added.
		if ( ( bool )scrollRect ) { 
			ForwardDragEventsToScrollRect forwardDragEvents = AssetUtils.GetOrAddComponent<ForwardDragEventsToScrollRect>(inMonoBehaviour); 
			forwardDragEvents.scrollRect = scrollRect; 
		}
	}

	public static void MakeInfoToolTip( GameObject inGameObject, ITooltipInfoSource inTooltipSource, float inWait, UnityAction inAction = null, bool sidePos = false  ) {
		// sidePos moves the offset from straight above, (0, 175) after the 25× scale, to right and
		// below, (225, -150).
		Vector2 dir = sidePos ? new Vector2(9.0f, -6.0f) : new Vector2(0.0f, 7.0f);
		AssetUtils.GetOrAddComponent<TooltipListener>(inGameObject.transform).Initialize( 
			inTooltipSource, 
			inWait, 
			new WidgetTooltip.Options() { 
				titleColor = Color.white, 
				descColor = Color.green, 
				anchor = new Vector2(0.5f,0.5f), 
				pivot = new Vector2(0.5f,0.0f), 
				offset = dir * 25.0f 
			}
		);
		// inAction runs right away after setup, not when the tooltip appears.
		if ( inAction != null ) {                
			inAction(); 
		}
	}
	/// <summary>
	/// Same options and offsets as MakeInfoToolTip, but for an item-list source.
	/// </summary>
	public static void MakeItemListToolTip( GameObject inGameObject, ITooltipItemListSource inTooltipSource, float inWait, UnityAction inAction = null, bool sidePos = false  ) {
		Vector2 dir = sidePos ? new Vector2(9.0f, -6.0f) : new Vector2(0.0f, 7.0f);
		AssetUtils.GetOrAddComponent<TooltipListener>(inGameObject.transform).Initialize( 
			inTooltipSource, 
			inWait, 
			new WidgetTooltip.Options() { 
				titleColor = Color.white, 
				descColor = Color.green, 
				anchor = new Vector2(0.5f,0.5f), 
				pivot = new Vector2(0.5f,0.0f), 
				offset = dir * 25.0f 
			}
		);
		if ( inAction != null ) {                
			inAction(); 
		}
	}

	/// <summary>
	/// Skill and combat-unit tooltips pass no wait time and always use the above offset (0, 175).
	/// </summary>
	public static void MakeSkillToolTip( GameObject inGameObject, List<CombatSkill> inTooltipSource  ) {
		AssetUtils.GetOrAddComponent<TooltipListener>(inGameObject.transform).Initialize( 
			inTooltipSource, 
			new WidgetTooltip.Options() { 
				titleColor = Color.white, 
				descColor = Color.green, 
				anchor = new Vector2(0.5f,0.5f), 
				pivot = new Vector2(0.5f,0.0f), 
				offset = new Vector2(0.0f, 7.0f) * 25.0f 
			}
		);        
	}

	public static void MakeCombatUnitToolTip( GameObject inGameObject, CombatUnitTooltipData inTooltipSource  ) {
		AssetUtils.GetOrAddComponent<TooltipListener>(inGameObject.transform).Initialize( 
			inTooltipSource, 
			new WidgetTooltip.Options() { 
				titleColor = Color.white, 
				descColor = Color.green, 
				anchor = new Vector2(0.5f,0.5f), 
				pivot = new Vector2(0.5f,0.0f), 
				offset = new Vector2(0.0f, 7.0f) * 25.0f 
			}
		);        
	}

	public static void ShowTooltip() {
		if ( onShow != null ) {
			onShow(); 
		}
	}

	public static void HideTooltip() {
		if ( onHide != null ) {
			onHide(); 
		}
	}

	/// <summary>
	/// An empty horizontal group supplies the current layout rect. The method then reserves padding
	/// + size + padding of vertical space and draws a white texture tinted by inColor, offset down
	/// by inPadding. With the defaults it reserves 10 px, and the 2 px bar starts 4 px down.
	/// </summary>
	public static void DrawDivider( Color inColor, float inSize = 2, float inPadding = 4 ) {
		GUILayout.BeginHorizontal();
		GUILayout.Space(0);
		GUILayout.EndHorizontal();
		Rect rect = GUILayoutUtility.GetLastRect();
		rect.height = inSize; 
		rect.y += inPadding; 

		Color originalColor = inColor; 
		GUI.color = originalColor;
		GUI.contentColor = originalColor;

		GUILayout.BeginVertical();
		GUILayout.Space( inPadding + inSize );
		GUI.DrawTexture( rect, whiteTexture );
		GUILayout.Space( inPadding );
		GUILayout.EndVertical();

		// Resets both colors to white, not to whatever they were before the call.
		originalColor = Color.white      ; 
		GUI.color = originalColor;
		GUI.contentColor = originalColor; 
	}

	static Texture2D _whiteTexture;
	/// <summary>
	/// Built on first use and cached; the null check also rebuilds it if Unity has destroyed it.
	/// </summary>
	static Texture2D whiteTexture
	{
		get
		{
			if( _whiteTexture == null )
			{
				_whiteTexture = new Texture2D( 1, 1, TextureFormat.ARGB32, false, true );
				_whiteTexture.SetPixel( 0, 0, Color.white );
				_whiteTexture.Apply();
			}
			return _whiteTexture;
		}
	}

	public static bool IsAspectCloseTo4x3() {
		float aspect = (Screen.width / (float)Screen.height);
		// Picks whichever of 4:3 and 16:10 is nearer. 1024×768 gives 1.333 and true, while
		// 1920×1080 gives 1.778 and false.
		bool retval = Mathf.Abs(aspect - (4.0f/3.0f)) < Mathf.Abs(aspect - (16.0f/10.0f)); 
		return retval; 
	}

	/// <summary>
	/// Pads both sides by half the canvas width so the first and last children can sit at the
	/// centre. The width is cast to int before halving, so 1081 gives 540.
	/// </summary>
	public static void ExpandHorizontalPaddingToCenterFirstAndLastNodes( this HorizontalLayoutGroup inLayoutGroup ) {
		Canvas canvas = inLayoutGroup.GetComponentInParent<Canvas>();
		if ( ( bool )canvas ) {
			Rect canvasRect = ( canvas.transform as RectTransform ).rect;
			RectOffset padding = inLayoutGroup.padding;
			padding.left = ( int )canvasRect.width / 2;
			padding.right = ( int )canvasRect.width / 2;
			inLayoutGroup.padding = padding;
		}
	}

	/// <summary>
	/// Returns a content position that moves the target's x, less the left padding, to the
	/// content's origin, clamped to the content width. Target x 1040, padding 540 and width 2000
	/// give offset 0.25 and x −500. The y value passes through unchanged.
	/// </summary>
	public static Vector2 GetAnchoredPositionForScrollRectToCenterTarget( ScrollRect inScrollRect, HorizontalLayoutGroup inLayoutGroup, RectTransform inTarget ) {
		Vector2 oldSize = inScrollRect.content.rect.size;
		// Last anchored position is absolute: compute position relative (0.0, 1.0) 
		Vector2 fromLeft = inTarget.anchoredPosition;
		float offset = Mathf.Clamp01( ( fromLeft.x - inLayoutGroup.padding.left ) / oldSize.x );
		Vector2 retval = new Vector2(
			-offset * oldSize.x,
			fromLeft.y 
		);
		return retval; 
	}
}
