/*
 * Represents one unit on the battlefield. The controller's CreateEntity calls LoadUnit, which
 * records the unit's side and card, fills its stats and loads the card visual with a health bar.
 * Damage flows from Attack into the target's TakeDamage, which updates stats and asks the
 * controller for floating text. PlayEffect spawns an effect prefab at a point on the visual and
 * removes it after the effect's duration. If the effect has a material, SwapMaterial swaps it in
 * for a while, keeping each renderer's first-seen material.
 */
using RealtimeBattle;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SynCode.AR;

public class RealtimeBattleEntity : MonoBehaviour , RealtimeBattle.IEntityTarget
{
	[SerializeField] private Transform HealthBarPrefab = null;
	[SerializeField] private CardVisual CardPrefab = null;
	[SerializeField] [UnityEngine.Serialization.FormerlySerializedAs("_visual")] public CardVisual Visual = null;
	public RealtimeBattleController BattleController;

	Transform IEntityTarget.transform { get { return this.transform; } }

	public EntityStatsData Stats { get; private set; }
	public EntityBrain Brain { get; set; }

	public bool IsAlive { get { return Stats.IsAlive; } }

	public bool IsPlayerEntity { get; private set; }

	public ServiceCombatCardData CardData { get; private set; }
	/// <summary>
	/// Gives 0 when CardData tests false.
	/// </summary>
	public int CombatUID { get { return this.CardData ? this.CardData.CombatUID : 0; } }

	private void Awake()
	{
		// Stats are created in Awake, so they exist before LoadUnit populates them.
		this.Stats = new EntityStatsData();
	}

	public void LoadUnit(bool isAllied, ServiceCombatCardData cardData )
	{
		if (this.Visual == null)
		{
			// A visual is made from CardPrefab only when none was assigned.
			this.Visual = AssetUtils.CreateChild(this.transform, this.CardPrefab, true, Vector2.zero );
		}
		
		this.IsPlayerEntity = isAllied;
		this.CardData = cardData;

		this.Stats.Populate ( this );

		if ( this.Visual != null )
		{
			this.Visual.Load( this.CardData );
			this.Visual.gameObject.SetActive( true );
			this.Visual.gameObject.name = string.Format("{0}-{1}",this.CardData.CombatUID,CardData.Definition.Name);

			this.CreateHealthBar();
		}

		Debug.LogWarning( "Played card to slot: " + this.CardData.CombatUID );
		Messenger<ServiceCombatCardData, IFieldSlot>.Broadcast("COMBAT_PREVIEW_TURN_ORDER", null, null);
	}

	void CreateHealthBar()
	{
		CardSprite card = this.Visual as CardSprite;

		// Only a CardSprite without a health bar gets one, so loading again adds no second bar.
		if ( card != null && card.HealthBar == null )
		{
			/// Instantiate the health bar object from a template/prefab
			Transform healthTransform = GameObject.Instantiate(HealthBarPrefab, this.transform.position, HealthBarPrefab.rotation, HealthBarPrefab.parent);

			// If Enenmy entity, rotate to face correctly
			if ( this.IsPlayerEntity == false )
			{
				Vector3 rot = HealthBarPrefab.localRotation.eulerAngles;
				// Enemy bars negate the x angle and add 180 degrees on y so they face the other
				// side.
				healthTransform.localRotation = Quaternion.Euler( -rot.x, rot.y + 180.0f, rot.z );
			}

			/// Store healthbar on the card
			var healthBar = healthTransform.GetComponentInChildren<CombatHealthBar>();
			card.HealthBar = healthBar;

			/// Set the color based of the player who has summoned he unit (aka Is this card from the player or a bot)
			healthBar.SetPlayerColor( this.IsPlayerEntity );
			// The bar starts fully transparent.
			healthBar.UpdateBarOpacity( 0.0f );

			healthTransform.gameObject.SetActive( true );

			// Add in Selection action
			card.AddSelectionBox();
		}
	}

	public void Attack(RealtimeBattle.IEntityTarget target)
	{
		target.TakeDamage(Stats.Attack);
	}

	public void TakeDamage(int amount)
	{
		this.Stats.Damage (amount);
		// Needs BattleController assigned. The floating text shows the raw amount at this entity.
		this.BattleController.SpawnStatusEffectText (amount, this.transform, null, string.Empty);
	}


	/// <summary>
	/// Holds each renderer's material from its first swap. Later swaps then restore that material,
	/// not an effect material.
	/// </summary>
	private readonly Dictionary<Renderer, Material> originalMaterials = new Dictionary<Renderer, Material>();

	public IEnumerator SwapMaterial( EffectDescription effectDescription)
	{
		List<Material> mats = new List<Material>();

		Dictionary<Renderer, Material> lookup = new Dictionary<Renderer, Material>();
		foreach (Transform child in this.Visual.transform)
		{

			Renderer[] renderers = child.GetComponentsInChildren<Renderer>();
			foreach (var rend in renderers)
			{
				// Renderers on objects named "shadow" keep their material.
				if (rend.gameObject.name != "shadow")
				{
					Material original;
					if (!this.originalMaterials.TryGetValue(rend, out original))
					{
						original = rend.material;
						this.originalMaterials[rend] = original;
					}
					lookup[rend] = original;
					rend.material = effectDescription.mat;
				}
			}

			// Runs once per child of the visual, waiting the full duration before restoring that
			// child's renderers.
			yield return new WaitForSeconds(effectDescription.duration);
			foreach (KeyValuePair<Renderer, Material> rendLook in lookup)
			{
				if (rendLook.Key.gameObject.name != "shadow")
				{
					rendLook.Key.material = rendLook.Value;
				}
			}
		}
	}

	public void PlayEffect(EffectDescription effectDescription)
	{
		// Without a prefab nothing happens, not even the material swap.
		if (effectDescription?.prefab == null)
			return;

		if (effectDescription.mat != null)
		{
			StartCoroutine( this.SwapMaterial(effectDescription) );
		}

		Transform child = AssetUtils.CreateChild(this.transform, effectDescription.prefab.transform);
		SkinnedMeshRenderer mesh = null;
		switch (effectDescription.spawnPoint)
		{
			case EffectDescription.EffectSpawnLocation.Top:
				mesh = Visual.GetComponentInChildren<SkinnedMeshRenderer>();
				if (mesh != null)
				{
					// Bounds center plus the upward part of the extents gives the top of the mesh
					// bounds.
					child.position = mesh.bounds.center + Vector3.Project(mesh.bounds.extents, Vector3.up);
				}
				break;
			case EffectDescription.EffectSpawnLocation.Midpoint:
				mesh = Visual.GetComponentInChildren<SkinnedMeshRenderer>();
				if (mesh != null)
				{
					child.position = mesh.bounds.center;
				}
				break;
			case EffectDescription.EffectSpawnLocation.Weaponpoint:
				Transform weaponBone = Visual.transform.FindInHierarchy("weaponpoint");
				if (weaponBone)
				{
					child.position = weaponBone.position;
				}
				break;
		}

		Destroy(child.gameObject, effectDescription.duration);
	}
}
