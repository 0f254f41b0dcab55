/*
 * Extends Unity's standalone input module so that one restricted target can be made the only thing
 * the player may press, with a callback that runs when it is clicked. Process filters each frame's
 * input against that target before handing it to the base module. GetMousePointerEventData
 * raycasts at most once per pointer id per frame, and ProcessMove keeps the latest pointer event
 * so GetPointerPosition can report where the pointer hits non-UI geometry.
 */
using DorvaDex;
using DorvaDex.SynDebug;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SynapseInputModule : StandaloneInputModule
{
	public static LocalPref_bool CopyInputPathsToClipboard = new LocalPref_bool("CopyInputPathsToClipboard");
	private static StringBuilder InputHistory = new StringBuilder();
	public static LocalPref_bool SelectInputInHierarchy = new LocalPref_bool("SelectInputInHierarchy");
	/// <summary>
	/// When true, Process neither blocks on a lost target nor restricts clicks to the target's
	/// receiver.
	/// </summary>
	public static bool IgnoreRestrictedInputForDebugging = false;
	public static void ClearInputHistory()
	{
		InputHistory = new StringBuilder();
	}
	
	private const float inchesDragThreshold = 0.05f;

	private string restrictedInputTargetPath;
	private GameObject restrictedInputTarget;
	private Action restrictedInputCallback;
	private Dictionary<int, int> eventDataSetOnFrame = new Dictionary<int, int>();
	private readonly MouseState m_MouseState = new MouseState();
	private GameObject pressedObject;

	protected PointerEventData _latestPointerEvent;

	public static SynapseInputModule current
	{
		get
		{
			return UnityEngine.EventSystems.EventSystem.current == null ? null : UnityEngine.EventSystems.EventSystem.current.currentInputModule as SynapseInputModule;
		}
	}
	
	/// <summary>
	/// Waits for an EventSystem to exist, because SetPixelDragThreshold writes to
	/// EventSystem.current.
	/// </summary>
	private IEnumerator Start()
	{
		while (EventSystem.current == null)
		{
			yield return null;
		}
		SetPixelDragThreshold(false);
	}

	public void SetPixelDragThreshold(bool isShowingTooltip)
	{
		int multiplier = isShowingTooltip ? 10 : 1;
		// A 0.05-inch drag at 326 dpi is 16 pixels, or 160 while a tooltip shows; a dpi of 0 falls
		// back to the 5-pixel floor.
		EventSystem.current.pixelDragThreshold = Mathf.Max(5, (int)(Screen.dpi * inchesDragThreshold)) * multiplier;
	}

	public void SetRestrictedInput(GameObject target, Action callback)
	{
		// The path is kept separately so Process can tell a target that has since been destroyed,
		// which then compares equal to null, from no target at all.
		restrictedInputTargetPath = target == null ? string.Empty : target.transform.GetPath();
		restrictedInputTarget = target;
		restrictedInputCallback = callback;
	}

	/// <summary>
	/// Climbs from target through its parents to the first object carrying T; with no such
	/// ancestor, target itself is the receiver.
	/// </summary>
	private GameObject GetEventReceiver<T>(GameObject target) where T : MonoBehaviour
	{
		if (target == null)
		{
			return null;
		}
		Transform transform = target.transform;
		while (transform != null)
		{
			T component = transform.GetComponent<T>();
			if (component != null)
			{
				return component.gameObject;
			}
			transform = transform.parent;
		}
		return target;
	}

	public override void Process()
	{
		// A restriction whose target is gone blocks all input until SetRestrictedInput is called
		// again.
		if (restrictedInputTarget == null && !String.IsNullOrEmpty(restrictedInputTargetPath) && !IgnoreRestrictedInputForDebugging)
		{
			return;
		}

		if (restrictedInputTarget != null && Input.touchCount > 1)
		{
			return;
		}

		MouseState mousePointerEventData = GetMousePointerEventData();
		MouseButtonEventData eventData = mousePointerEventData.GetButtonState(PointerEventData.InputButton.Left).eventData;
		GameObject rootGameObject = eventData.buttonData.pointerCurrentRaycast.gameObject;

		GameObject restrictedReciever = restrictedInputTarget != null ? GetEventReceiver<Button>(restrictedInputTarget) : null;

		if (IgnoreRestrictedInputForDebugging)
		{
			restrictedReciever = null;
		}

		bool buttonDown = false;
		bool buttonUp = false;
		bool buttonPressed = false;
		// buttonPressed is true only for a mouse down or up; for touches it stays false, so under
		// a restriction a touch reaches the base module only as a valid restricted click.
		if (Input.touchCount > 0)
		{
			buttonDown = Input.touches[0].phase == TouchPhase.Began;
			buttonUp = Input.touches[0].phase == TouchPhase.Ended;
			buttonPressed = false;
		}
		else
		{
			buttonDown = Input.GetMouseButtonDown(0);
			buttonUp = Input.GetMouseButtonUp(0);
			buttonPressed = buttonDown || buttonUp;
		}


		if (buttonDown)
		{
			pressedObject = rootGameObject;
		}

		// Input over anything whose Button receiver differs from the restricted one is swallowed,
		// and a release there cancels the pending press.
		if (restrictedReciever != null && restrictedReciever != GetEventReceiver<Button>(rootGameObject))
		{
			if (buttonUp)
			{
				pressedObject = null;
			}
			return;
		}
		// Check to see if the mouse down maps to the restricted input and we're clicking on that target
		bool validRestrictedClick = false;
		if (restrictedReciever != null && restrictedInputCallback != null && buttonUp)
		{
			GameObject releasedObject = rootGameObject;
			// A click counts only when it is released over the same object that was hit on press.
			validRestrictedClick = pressedObject != null && releasedObject != null && releasedObject == pressedObject;
			pressedObject = null;
		}
		// Allow the standard buttons to react normally, if there's nothing else restricting them
		if (restrictedReciever == null || buttonPressed || validRestrictedClick)
		{
			base.Process();
		}


		// Mouse presses resolve the receiver from the raycast hit; otherwise the selected object
		// is used, falling back to the hit's receiver when nothing is selected.
		GameObject eventReceiver = buttonPressed ? GetEventReceiver<Button>(rootGameObject) : UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
		if (buttonPressed == false)
		{
			if (eventReceiver == null)
			{
				eventReceiver = GetEventReceiver<Button>(rootGameObject);
			}
		}
		// The callback runs only when the receiver is the restricted target's receiver, so a target
		// that sits inside a Button fires it through that Button.
		if (restrictedInputCallback != null && validRestrictedClick && eventReceiver == restrictedReciever)
		{
			restrictedInputCallback();
		}
	}

	protected override MouseState GetMousePointerEventData(int id)
	{
		PointerEventData data;
		bool usedExistingMouseState = GetPointerData(kMouseLeftId, out data, create: true);

		data.Reset();
		if (usedExistingMouseState)
		{
			data.position = Input.mousePosition;
		}
		int dataFrame = -1;
		// Each pointer id records the frame its data was last built, so a later call in the same
		// frame skips the raycast and returns the cached state.
		if (!eventDataSetOnFrame.TryGetValue(id, out dataFrame))
		{
			eventDataSetOnFrame.Add(id, Time.frameCount);
		}
		if (dataFrame < Time.frameCount)
		{
			eventDataSetOnFrame[id] = Time.frameCount;
			Vector2 mousePosition = Input.mousePosition;
			data.delta = mousePosition - data.position;
			data.position = mousePosition;
			data.scrollDelta = Input.mouseScrollDelta;
			data.button = PointerEventData.InputButton.Left;
			eventSystem.RaycastAll(data, m_RaycastResultCache);
			RaycastResult pointerCurrentRaycast = FindFirstRaycast(m_RaycastResultCache);
			data.pointerCurrentRaycast = pointerCurrentRaycast;
			m_RaycastResultCache.Clear();
			PointerEventData hoverData;
			// The right and middle pointer data are copies of the left data with only the button
			// changed, so all three share one raycast.
			GetPointerData(kMouseRightId, out hoverData, create: true);
			CopyFromTo(data, hoverData);
			hoverData.button = PointerEventData.InputButton.Right;
			GetPointerData(kMouseMiddleId, out var leftData, create: true);
			CopyFromTo(data, leftData);
			leftData.button = PointerEventData.InputButton.Middle;
			m_MouseState.SetButtonState(PointerEventData.InputButton.Left, StateForMouseButton(0), data);
			m_MouseState.SetButtonState(PointerEventData.InputButton.Right, StateForMouseButton(1), hoverData);
			m_MouseState.SetButtonState(PointerEventData.InputButton.Middle, StateForMouseButton(2), leftData);
		}

		return m_MouseState;
	}

	protected override void ProcessMove(PointerEventData pointerEvent)
	{
		base.ProcessMove(pointerEvent);
		_latestPointerEvent = pointerEvent;
	}

	public Vector3? GetPointerPosition()
	{
		// Returns null when there is no pointer event, nothing was hit, or the hit is on the UI
		// layer; otherwise it returns the world-space hit point.
		if (_latestPointerEvent == null || _latestPointerEvent.pointerCurrentRaycast.gameObject == null || _latestPointerEvent.pointerCurrentRaycast.gameObject.layer == LayerMask.NameToLayer("UI"))
		{
			return null;
		}

		return _latestPointerEvent.pointerCurrentRaycast.worldPosition;
	}
}
