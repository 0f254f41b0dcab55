using DorvaDex.Data;
using UnityEngine;

/// <summary>
/// Objects of this type can populate a node
/// </summary>
public interface INodeScript
{
	/// <summary>
	/// Interactable defaults to true, so callers that omit it get an interactive node.
	/// </summary>
	void Populate(DataObject data, bool interactable = true);
}
