/*
 * Editor-created asset grouping an equipment item's sound, actor, projectile and target effects,
 * plus two flags.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "EquipmentName", menuName = "SOLRALIO/EquipmentSO")]
public class EquipmentArtAsset : ScriptableObject
{
	public AudioClip AudioSFX;
	public GameObject ActorVFX;
	public GameObject ProjectileVFX;
	public bool DontWait;
	public GameObject TargetVFX;
	public bool spin;
}
