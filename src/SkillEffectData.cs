/*
 * Component exposing a read-only effect duration set in the Inspector.
 */
using UnityEngine;

public class SkillEffectData : MonoBehaviour
{
	public float EffectDuration { get { return this._effectDuration; } }

	[SerializeField]
	private float _effectDuration = 1f;
}
