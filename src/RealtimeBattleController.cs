/*
 * Runs a realtime card battle scene from setup to result. Start reads the battle id, creates fresh
 * tracking data and indexes the scene's spawn groups. The COMBAT_DATA_LOADED message sets up both
 * player panels, registers enemy units with their spawn groups and starts RunCombat. Each frame,
 * RunCombat advances mana, picks for each side the active entity nearest the opposing riftstone,
 * and pulls the camera focus and player spawn group after it. Once the tracking data reports an
 * outcome, the result is sent to the missions manager and a popup opens. Entities made by
 * CreateEntity live in entityList, which targeting, camera tracking and EntityDied all read or
 * change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using AudioMessage = AudioManager.AudioMessage;

public class RealtimeBattleController : MonoBehaviour, IEscapeButtonHandler
{
	// Serialized fields

	// UI
	[SerializeField] private GameObject ExitButton = null;
	[SerializeField] private GameObject SceneSlot = null;
	[SerializeField] private TextMeshProUGUI DebugLabel = null;
	[SerializeField] private GameObject combatTextTemplate = null;
	[SerializeField] private GameObject effectTextTemplate = null;

	// Scene
	[SerializeField] private Transform CameraFocus = null;
	[SerializeField] private float CameraFollowSpeed = 500;
	[SerializeField] private Camera combatCamera = null;
	[SerializeField] private Camera ARCamera = null;
	[SerializeField] private GameObject ARControllers = null;

	[SerializeField] private Canvas canvas = null;
    [SerializeField] private SpriteRenderer fadecloth = null;
    [SerializeField] private ToggleButton ARButton = null;

	[SerializeField] public CombatUnitTooltip UnitTooltip = null;

    [SerializeField] Image LoadingFadeCloth = null;

	[SerializeField] GameObject Battlefield = null;

	[SerializeField] private RealtimeBattleEntity EntityTemplate = null;

	/// <summary>
	/// Keyed by each group's SpawnID and rebuilt in PreSetup. Dictionary.Add throws if two groups
	/// share an id.
	/// </summary>
	Dictionary<string, EntitySpawnGroup> SpawnGroups;

	List<RealtimeBattleEntity> entityList = new List<RealtimeBattleEntity>();
	/// <summary>
	/// A read-only wrapper over the live list, so entities added or removed later show through it.
	/// </summary>
	public ReadOnlyCollection<RealtimeBattleEntity> EntityList { get { return this.entityList.AsReadOnly(); } }

	public RealtimePlayerController PlayerPanel = null;
	public RealtimePlayerController EnemyPanel = null;

	public bool IsMatchPaused { get { return false; } }
	/// <summary>
	/// Stays false until tracking data exists and holds an outcome. RunCombat loops on this value.
	/// </summary>
	public bool IsMatchComplete {  get { return this.TrackingData != null && this.TrackingData.HasOutcome; } }

	public ServiceCombatData CombatData { get; private set; }
	public ServiceMissionDefinition MissionDef { get; private set; }
	CombatTrackingData TrackingData;
	
	EntitySpawnGroup playerSpawnGroup;

	Vector3 CameraStartPosition;
	/// <summary>
	/// Camera position before the first shake. Being nullable lets only that first shake record it.
	/// </summary>
	Vector3? origPos;

	[SerializeField] private Transform SelectionTemplate;
	/// <summary>
	/// One-shot callback, cleared after the first valid selection.
	/// </summary>
	private Action<CombatFieldSlot> onSelection;
	private List<Transform> SelectionButtons = new List<Transform>();

	private void Start()
	{
		Managers.Audio.PlayMusic(AudioKeys.MUSIC_BATTLE);
        this.PreSetup();

        this.UnitTooltip.Clear();
	}

	private void OnEnable()
	{
		// Listeners are added here and removed in OnDisable, so a disabled controller handles no
		// combat messages.
		Messenger<ServiceCombatData>.AddListener("COMBAT_DATA_LOADED", this.InitializeCombat);

		Messenger<int>.AddListener( "COMBAT_ENTITY_TAPPED", this.OnCombatEntityTapped );

		// Bound to the (int, CombatFieldSlot) overload of ShowCardTooltip.
		Messenger<int, CombatFieldSlot>.AddListener("SHOW_CARD_TOOLTIP", this.ShowCardTooltip);

		Messenger.AddListener("VS_POPUP_FINISHED", this.IntroFinished);
	}

    private void OnDisable()
	{
		Messenger<ServiceCombatData>.RemoveListener("COMBAT_DATA_LOADED", this.InitializeCombat);

		Messenger<int>.RemoveListener("COMBAT_ENTITY_TAPPED", OnCombatEntityTapped );

		Messenger<int, CombatFieldSlot>.RemoveListener("SHOW_CARD_TOOLTIP", this.ShowCardTooltip );

        Managers.Performance.PauseReporting( Managers.Combat.PerformanceSection );
        Messenger.RemoveListener("VS_POPUP_FINISHED", this.IntroFinished);
	}

	public bool IsWinner()
	{
		// Reads the tracking data created in PreSetup, so callers must run after Start.
		return this.TrackingData.IsWinner;
	}

	public void SetOutcomeStatus( CombatTrackingData.CombatStatus status )
	{
		this.TrackingData.SetStatus( status );
	}

	/// <summary>
	/// Called once by RunCombat after its loop ends. It hides the exit button so no surrender is
	/// offered, then reports the battle. The response callback picks which popup to open.
	/// </summary>
	void HasOutcome()
	{
		this.ExitButton.SetActive(false);

		Managers.Missions.CompletedBattle( CombatData, TrackingData, delegate(DorvaDex.Data.JSONObject jsonResponse)
		{
			if ( Managers.Display.ScreenParams.ContainsKey( "battle_id" ) && Managers.Display.ScreenParams[ "battle_id" ] == "arena" )
			{
				Managers.Display.ScreenParams[ "select_battle_id" ] = "arena";
			}

			// A reward_data field opens the rewards popup, and closing it returns to the world
			// map. Without that field the results popup shows win or loss; if it fails to load or
			// tracking data is gone, navigation goes straight to the world map.
			if ( jsonResponse.HasField( "reward_data" ) )
			{
				ServiceRewardSetData data = null;
				jsonResponse.FieldValue( "reward_data", out data );
				RewardsPopup popup = ResourcePopup.StaticLoadAndOpenPopup<RewardsPopup>();
				if ( popup )
				{
					popup.Populate( data,
						delegate { Managers.Display.NavigateTo( TScreen.WorldMap ); } );
				}
			}
			else
			{
				// Load popup and show results
				var results = ResourcePopup.StaticLoadAndOpenPopup<CombatResultsPopup>();
				if ( results && this.TrackingData != null )
				{
					results.Populate( this.TrackingData.IsWinner );
				}
				else
				{
					Managers.Display.NavigateTo( TScreen.WorldMap );
				}
			}
		} );
	}

	public void PreSetup()
	{
        // With no battle_id parameter, null is stored as BattleID and passed to GetBattle.
        string battleID = Managers.Display.ScreenParams.ContainsKey("battle_id") ? (string)Managers.Display.ScreenParams["battle_id"] : null;

		// Create temporary data
		this.TrackingData = new CombatTrackingData();
		this.TrackingData.BattleID = battleID;
		// Pull mission described by battleID
		this.MissionDef = Managers.Missions.GetBattle( battleID );

		//reset spawn positions
		this.SpawnGroups = new Dictionary<string, EntitySpawnGroup>();
		// Only spawn groups present in the loaded scene at this point are indexed.
		var groups = FindObjectsOfType<EntitySpawnGroup>();
		foreach (EntitySpawnGroup group in groups)
		{
			this.SpawnGroups.Add(group.SpawnID, group);
		}
		// Throws KeyNotFoundException unless some group has the SpawnID "Player".
		this.playerSpawnGroup = this.SpawnGroups[ "Player" ];

	}

	public void InitializeCombat(ServiceCombatData combatData)
	{
		this.CombatData = combatData;

		// When the popup finishes, VS_POPUP_FINISHED triggers IntroFinished, which hides the
		// loading cloth.
		var vs = ResourcePopup.StaticLoadAndOpenPopup<VSPopup>();
		vs.Populate( this.CombatData );

		PlayerPanel.Setup( true, combatData.IsPlayerAI, combatData.PlayerCombatUIDs, combatData.PlayerHealth, combatData.PlayerDeck.Commander );
		EnemyPanel.Setup( false, combatData.IsEnemyAI, combatData.EnemyCombatUIDs, combatData.EnemyHealth, combatData.EnemyDeck.Commander );

		this.CameraStartPosition = this.combatCamera.transform.position;

		EntitySpawnGroup currGroup = null;
		// Enemy units are placed at their named spawn group. A unit whose group name has no match
		// is neither tracked nor marked on the field.
		foreach (ServiceCombatCardData cardData in this.CombatData.EnemyDeck.Units)
		{
			currGroup = this.SpawnGroups.ContainsKey(cardData.SpawnGroup) ? this.SpawnGroups[cardData.SpawnGroup] : null;
			if( currGroup != null )
			{
				currGroup.TrackEntity(cardData);
				EnemyPanel.SetOnField(cardData.CombatUID);
			}
		}

		// Start Match
		this.StartCoroutine( this.RunCombat() );
	}

	public void IntroFinished()
	{
		this.LoadingFadeCloth.enabled = false;
	}

	public void OnCombatEntityTapped( int uid )
	{
	}

	Vector3 GetCenterPosition()
	{
		// Integer Random.Range excludes its upper bound, so z falls between 150 and 249.
		return new Vector3(0.0f, 0.0f, (200 + UnityEngine.Random.Range(-50, 50)));
	}

	// Hand

	public void PlayCard( int uid )
	{
		// One ownership check picks both the panel and the spawn group. Player cards always go to
		// the player spawn group.
		var isPlayer = this.CombatData.IsPlayerCard(uid);

		RealtimePlayerController playerController = isPlayer ? this.PlayerPanel : this.EnemyPanel;

		playerController.PlayCard(uid);
		
		//need to grab card data
		ServiceCombatCardData cardData = this.GetCardDataFromCombatUID(uid);

		//track the played entity; the enemy's units enter at their own spawn group
		EntitySpawnGroup group = isPlayer ? this.playerSpawnGroup : (this.SpawnGroups.ContainsKey(cardData.SpawnGroup) ? this.SpawnGroups[cardData.SpawnGroup] : null);
		if (group != null)
		{
			group.TrackEntity(cardData);
		}
	}

	public RealtimeBattleEntity CreateEntity(ServiceCombatCardData cardData)
	{
		// Adding the entity to entityList brings it into camera tracking, targeting and death
		// handling.
		RealtimeBattleEntity entity = AssetUtils.CreateChild(this.Battlefield.transform, this.EntityTemplate, true);

		this.entityList.Add(entity);

		bool IsAlly = CombatData.IsPlayerCard(cardData.CombatUID);

		entity.LoadUnit(IsAlly, cardData);

		// Allies turn 180 degrees about Y so the two sides face each other. Every unit is scaled
		// by 12.
		entity.transform.localRotation = Quaternion.Euler(0f, IsAlly ? 180f : 0f, IsAlly ? 0f : 0f);
		entity.transform.localScale = Vector3.one * 12.0f;

		return entity;
	}

	// Combat Window

	protected IEnumerator RunCombat()
	{
		// Waits until combat data is set. When started from InitializeCombat the data is already
		// there, so this passes at once.
		while (this.CombatData == null)
		{
			yield return null;
		}

		RealtimeBattleEntity playerLeader = null;
		RealtimeBattleEntity enemyLeader = null;
		RealtimeBattleEntity currentLeader = null;

		while (IsMatchComplete == false)
		{
			// Yielding before the work means each pass uses the delta time of a frame that has
			// been rendered.
			yield return null;

			PlayerPanel.UpdateMana( Time.deltaTime );
			EnemyPanel.UpdateMana( Time.deltaTime );

			playerLeader = null;
			enemyLeader = null;
			// Only entities with an active brain count. A side's leader is its entity closest to
			// the opposing riftstone.
			foreach (RealtimeBattleEntity entity in entityList)
			{ 
				if(entity.Brain.AiActive == false )
				{
					continue;
				}

				if (entity.IsPlayerEntity)
				{
					playerLeader = CompareEntityPosition(playerLeader, entity, EnemyPanel.Riftstone.transform);
				}
				else
				{
					enemyLeader = CompareEntityPosition(enemyLeader, entity, PlayerPanel.Riftstone.transform);
				}
			}

			// The camera follows the player's leader, and the enemy's only when the player has
			// none.
			currentLeader = playerLeader != null ? playerLeader : enemyLeader;
			if( currentLeader != null )
			{
				// MoveTowards limits each step to CameraFollowSpeed times delta time; at 500 and
				// 0.02 s, that is 10 units per frame.
				CameraFocus.position = Vector3.MoveTowards(CameraFocus.position, (playerLeader != null ? playerLeader : enemyLeader).transform.position, CameraFollowSpeed * Time.deltaTime);

				Vector3 newPos = playerSpawnGroup.transform.position;
				// Keeps the player spawn group 75 units past the camera focus on z, so newly
				// played units appear relative to the front of the action.
				newPos.z = CameraFocus.position.z + 75;

				playerSpawnGroup.transform.position = newPos;
			}
		}

		if (IsMatchComplete == true)
		{
			HasOutcome();
		}
	}

	public RealtimeBattleEntity CompareEntityPosition(RealtimeBattleEntity leader, RealtimeBattleEntity entity, Transform target)
	{
		// The first candidate becomes leader. Because the comparison is strict, a tie keeps the
		// current leader.
		if( leader == null) { return entity; }

		if (Vector3.Distance(entity.transform.position, target.position).CompareTo(Vector3.Distance(leader.transform.position, target.position)) < 0)
		{
			//entity is closer
			return entity;
		} else
		{
			return leader;
		}
	}

	#region Input

	public void Exit()
	{
		var confirmPopup = ResourcePopup.StaticLoadAndOpenPopup<ConfirmPopup>();
		if ( confirmPopup )
		{
			confirmPopup.PopulateConfirmation( "Surrender this battle?", delegate
			{
				// The combat loop sees the surrender and reports it once; a battle already decided
				// stays as it ended.
				if ( !this.IsMatchComplete )
				{
					this.TrackingData.IsSurrender = true;
				}
			} );
		}
	}

	/// <summary>
	/// Sets up which General tiles are selectable based on what the calling code informed it was able to select.
	/// </summary>
	public void SetupSelections( List<CombatFieldSlot> slots, Action<CombatFieldSlot> onSelection )
	{
		// A new call replaces any earlier callback. One selection marker is cloned under each
		// given slot.
		this.onSelection = onSelection;

		foreach ( CombatFieldSlot slot in slots )
		{
			Transform selection = AssetUtils.CreateChild( slot.transform, this.SelectionTemplate );
			selection.gameObject.SetActive( true );

			this.SelectionButtons.Add( selection );
		}
	}

	/// <summary>
	/// Invoked by a selectable button that was just tapped..
	/// </summary>
	public void OnSelectableSelected( Transform buttontransform )
	{
		// Get CombatFieldSlot
		CombatFieldSlot selectedSlot = buttontransform.GetComponentInParent<CombatFieldSlot>();

		// Pass this slot object back to the callback
		if ( this.onSelection != null && selectedSlot != null )
		{
			this.onSelection( selectedSlot );
			this.onSelection = null;
		}

		foreach ( Transform button in this.SelectionButtons )
		{
			Destroy( button.gameObject );
		}
		this.SelectionButtons.Clear();
	}

	/// <summary>
	/// Spawns a popup usingt he effect
	/// </summary>
	/// <param name="damage">Damage.</param>
	/// <param name="trans">Trans.</param>
	/// <param name="icon">Icon.</param>
	public void SpawnStatusEffectText( float damage, Transform trans = null, Sprite icon = null, string statusName = "" )
	{
		// The text is cloned beside its template. With no target it is placed at the controller's
		// own transform.
		FloatingCombatText effect = this.SpawnEffectText( this.effectTextTemplate.transform.parent, this.effectTextTemplate.transform, trans != null ? trans : this.transform );
		effect.Initialize( damage, icon, false, statusName );
	}


	FloatingCombatText SpawnEffectText( Transform parent, Transform template, Transform target )
	{
		Transform child = AssetUtils.CreateChild( parent, template );
		child.gameObject.SetActive( true );
		// Placed 25 world units above the target, converted to canvas space with the combat
		// camera, then moved up 200 over 1.5 s.
		child.position = this.canvas.WorldToCanvasPosition( target.position + Vector3.up * 25.0f, this.combatCamera );

		/// Use iTween to animate this branch
		var table = new Hashtable();
		table[ "y" ] = 200;
		table[ "time" ] = 1.5f;
		table[ "easetype" ] = iTween.EaseType.easeInQuad;
		iTween.MoveBy( child.gameObject, table );

		// The template must carry a FloatingCombatText, or the caller receives null.
		return child.GetComponent<FloatingCombatText>();
	}

	public Vector3 GetFieldCenter()
	{
		return transform.position;
	}

	#endregion

	#region System

	public void MoveToLayer( GameObject obj, int layerID )
	{
		obj.layer = layerID;
		// Passing true includes inactive children, and the list also holds obj itself, so the
		// whole hierarchy gets the layer.
		foreach ( Transform child in obj.GetComponentsInChildren<Transform>( true ) )
		{
			child.gameObject.layer = layerID;
		}
	}
	#endregion

	#region Combat Events
	
	public void CardDidSkill( bool isPlayerCard, CombatAction action )
	{
	}

	public void EntityDied(int uid)
	{

		// Finds the entity by CombatUID, clears its card from the owning panel, then removes and
		// destroys it.
		int entityIndex = this.entityList.FindIndex(e => e.CardData.CombatUID == uid);

		RealtimeBattleEntity entity = this.entityList[ entityIndex ];

		RealtimePlayerController panel = entity.IsPlayerEntity ? this.PlayerPanel : this.EnemyPanel;
		panel.KillCard(entity.CardData.CombatUID);

		//remove entity
		this.entityList.RemoveAt(entityIndex);
		//destroy it
		Destroy(entity.gameObject);
	}

	public void SummonHEroFromPortal( Transform target, bool isPlayer )
	{
	}

	public void OnARButtonTap()
	{
		this.ARButton.Toggle();

		// AR mode turns on the AR camera and controllers and turns off the combat camera and scene
		// slot. Toggling again reverses this.
		this.ARCamera.gameObject.SetActive( this.ARButton.IsSelected );
		this.combatCamera.gameObject.SetActive( !this.ARButton.IsSelected );
		
		this.ARControllers.SetActive( this.ARButton.IsSelected );
		this.SceneSlot.SetActive( !this.ARButton.IsSelected );
	}

    public void ShakeScreen( float amount, float time )
    {
        // Record original position, if first call
        if ( !this.origPos.HasValue )
        {
            // Later shakes reuse this first position, so every restore returns to the same spot.
            this.origPos = this.combatCamera.transform.position;
        }

        // Setup data
        Hashtable table = new Hashtable();
        table.Add( "amount", Vector3.one * amount );
        table.Add( "time", time );
        // iTween calls ShakeScreenComplete by name on this object when the shake ends.
        table.Add( "oncomplete", "ShakeScreenComplete" );
        table.Add( "oncompletetarget", gameObject );
        iTween.ShakePosition( this.combatCamera.gameObject, table );
    }

    public void ShakeScreenComplete()
    {
        // Restore original position if there are no other ShakeScreen calls
        iTween[] comps = this.combatCamera.GetComponents<iTween>();
        // Restores only when a single iTween component remains, the one finishing now. This keeps
        // overlapping shakes from snapping the camera back early.
        if ( comps == null || comps.Length == 1 )
        {
            if ( this.origPos.HasValue )
            {
                this.combatCamera.transform.position = this.origPos.Value;
            }
        }
    }

	#endregion

	#region Turn Animations

	#endregion

	#region Data Access

	public ServiceCombatCardData GetCardDataFromCombatUID( int combatUID )
	{
		// Returns null when the data, the map or the key is missing.
		if( this.CombatData == null )
			return null;

		if( this.CombatData.CardMap == null )
			return null;

		if( !this.CombatData.CardMap.ContainsKey( combatUID ) )
			return null;

		return this.CombatData.CardMap[ combatUID ];
	}

	public void ShowCardTooltip( CombatFieldSlot slot )
	{
		if( slot != null )
		{
			this.UnitTooltip.Populate( slot );
		}
	}

	public void ShowCardTooltip( int cardUID, CombatFieldSlot slot=null )
	{
		// An unknown uid passes null card data to the tooltip.
		this.UnitTooltip.Populate( this.GetCardDataFromCombatUID(cardUID), slot );
	}
	#endregion

	public RealtimeBattle.IEntityTarget GetBestTargetFor(RealtimeBattleEntity entity)
	{
		RealtimeBattle.IEntityTarget bestTarget = null;
		// Searches for the nearest entity on the other side, whether or not its AI is active. A
		// tie keeps the earlier one in the list.
		float bestDestSqr = 0;

		foreach (var target in this.entityList)
		{
			if( entity.IsPlayerEntity == target.IsPlayerEntity )
			{
				continue;
			}

			float targDistSqr = Vector3.Distance(entity.transform.position, target.transform.position);
			if (bestTarget == null || bestDestSqr > targDistSqr)
			{
				bestDestSqr = targDistSqr;
				bestTarget = target;
			}
		}

		if( bestTarget == null)
		{
			// With no opposing entity, the target falls back to the opposing riftstone.
			bestTarget = entity.IsPlayerEntity ? EnemyPanel.Riftstone : PlayerPanel.Riftstone;
		}

		return bestTarget;
	}
}
