using DorvaDex.Data;
using UnityEngine;

/// <summary>
/// Elements of this type can be populated with a data set.
/// </summary>
public interface IDataElement
{
	/// <summary>
	/// Matches the gameObject property every Unity Component has, so a MonoBehaviour satisfies it
	/// without extra code.
	/// </summary>
	GameObject gameObject{ get; }
	void Populate(DataObject data);
}
