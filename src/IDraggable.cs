using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Elements of this type can be dragged around the screen.
/// </summary>
public interface IDraggable : IBeginDragHandler, IDragHandler, IEndDragHandler
{
	/// <summary>
	/// Inherits the EventSystems begin, drag and end-drag handlers, so implementers must provide
	/// all three callbacks.
	/// </summary>
	Transform ParentIfDropped {get;set;}
	Transform ParentToReturnTo {get;set;}
	
	void DroppedInZone(DraggableDropzone zone);
	void EnteredZone(DraggableDropzone zone);
	void ExitedZone(DraggableDropzone zone);
}
