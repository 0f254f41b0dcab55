/*
 * Manages one board slot in the combat grid. It holds the card in the slot, creates the card's
 * visual and health bar, and works out health from the card's base value plus the statuses stored
 * in the SkillInstanceTracker. Setup must run before any card is placed, because it supplies the
 * BattleController and the tracker's turn function. SetInitailUnit or PlayCard fills an empty slot
 * and adds it to the controller's turn queue, while PlayCard on a slot that already holds a live
 * card performs a team-up instead. ApplyStatus records each incoming effect and returns the unit's
 * reaction actions for the caller to run, and Death removes the visuals and empties the slot. Taps
 * go to a targeting callback when one is set, and otherwise open a detail popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(SkillInstanceTracker))]
public class CombatFieldSlot : MonoBehaviour, IHandleCardStatDisplay, IFieldEntity, IFieldSlot, IPointerClickHandler
{
    /// <summary>
    /// GetJumpPointTarget uses this offset; its x is mirrored per side, so it points toward the
    /// opposing side.
    /// </summary>
    public static readonly Vector3 JumpToTargetOffset = new Vector3(2, 0, 0);
    ///// PREFABS /////
    [SerializeField]
    private CardVisual CardPrefab;
    public WorldToCanvasFollower FollowerPrefab;
    [SerializeField]
    private Transform HealthBarPrefab;
    [SerializeField]
    private Transform SkillVFXSlot;
    [SerializeField]
    private Image Frame;
    [SerializeField]
    private SkillEffect playEffect;
    [SerializeField]
    private SkillEffect playEnemyEffect;
    [SerializeField]
    private SkillEffect deathEffect;
    [SerializeField]
    private GameObject activeHero;

    [SerializeField]
    private GameObject ActiveTarget;

    ///// SAVED STUFF /////
    public CardVisual _visual;
    public ServiceCombatCardData CardData { get; private set; } // external card data reference
    public bool IsCardAlive { get; private set; }           // true if a card is alive in this slot
    public BattleController Controller { get; private set; }    // owning controller
    /// <summary>
    /// With three slots per row, SlotID 4 gives LaneID 1 and RowID 1, and SlotID 2 gives LaneID 2
    /// and RowID 0.
    /// </summary>
    public int LaneID => SlotID % 3;                        // which column the field slot is in (left, middle, right)
    public int RowID => SlotID / 3;                         // which row the field slot is in (front row or back row)
    /// <summary>
    /// Column returns RowID and Row returns LaneID, so these two are named with the opposite axes
    /// from LaneID and RowID.
    /// </summary>
    public int Column => RowID;
    public int Row => LaneID;
    public bool IsValidDragTarget => IsPlayerSlot;          // slot can be a valid target for cards to detemine when field slots light up hen dragging and card from hand
    public int SlotID { get; private set; }                 // which slot number this slot is
    public int playedOnTurn { get; private set; }           // what turn the card was played out 

    // animations
    public bool AnimationTriggered { get; set; }            // flag to know when an animation broadcasts an effect should be applied to unit

    public SkillInstanceTracker Tracker => statusTracker;
    
    ///// PRIVATE STATUFF /////
    private SkillInstanceTracker statusTracker;
    private bool _isPlayerSlot;                             // true if this is a player-owned field slot
    /// <summary>
    /// SetTargetable sets this and OnTapped uses it once; while it is non-null the slot counts as
    /// targetable.
    /// </summary>
    private Action<IFieldEntity> callback;
    /// <summary>
    /// Keeps the spawned health bar so that Death can destroy it.
    /// </summary>
    private Transform healthBarInstance;
    private bool lowHealthLit;                              // true while the low-health red light runs
    [SerializeField]
    private GameObject TargetReticle;
    [SerializeField]
    private Transform grid;
    [SerializeField]
    private CombatHand hand;

    /// <summary>
    /// Slots start empty. TargetReticle is optional, which is why it is null-checked, but
    /// ActiveTarget must be assigned in the inspector.
    /// </summary>
    private void Awake()
    {
        IsCardAlive = false;
        statusTracker = AssetUtils.GetOrAddComponent<SkillInstanceTracker>(gameObject);
        if (TargetReticle != null) { TargetReticle.SetActive(false); }
        ActiveTarget.SetActive(false);
    }

    private void OnDestroy()
    {
    }

    ///// INIT /////
    public void Setup(BattleController controller, int lane, int slot, bool isPlayer)
    {
        Controller = controller;
        // Gives the tracker the controller's turn source; GetStatusIcons later checks each status
        // against statusTracker.Turn.
        statusTracker.SetTurnFunc(controller.GetTurn);          // init turn stuff
        // Lane and row are not stored; LaneID and RowID derive them from this number.
        SlotID = slot;                                          // set internal slot
        _isPlayerSlot = isPlayer;                               // save isPlayer
    }

    /// <summary>
    /// Always false in tutorial mode. ShowGrid uses it to decide whether an occupied slot can still
    /// light up as a drop target.
    /// </summary>
    public bool CanTeamUp => Managers.Combat.GetCombatMode() != CombatMode.Tutorial && !Controller.IsTeamUpLocked;

    ///// SKILLS /////

    // Set the unit without the summon FX on match start
    public void SetInitailUnit(ServiceCombatCardData cardData)
    {
        // clear out old data
        if (statusTracker)
        {
            // Clears statuses left by an earlier occupant so they do not count toward the new
            // card's health.
            statusTracker.ClearStatus();
        }

        // play visualization
        if (_visual == null)
        {
            // The visual is created only when none exists. Death destroys it, so the next card
            // placed here builds a new one.
            _visual = AssetUtils.CreateChild(transform, CardPrefab, true, Vector2.zero);    // create object to visualize the card
            _visual.SetDisplayHandler(this);
            // Art is flipped for non-player slots.
            _visual.FlipArt(!_isPlayerSlot);

            if (statusTracker)
            {
                statusTracker.SetVisual(_visual);
            }
        }

        CardData = cardData;                                // set internal model
        IsCardAlive = true;

        if (_visual != null)
        {
            _visual.Load(CardData, true);                   // set visualizer to model
            _visual.gameObject.SetActive(true);             // show
            _visual.gameObject.name = string.Format("{0}-{1}", CardData.CombatUID, CardData.Definition.Name);

            // Runs after Load because CreateHealthBar needs a loaded CardSprite and reads the new
            // CardData through UpdateAffinities.
            CreateHealthBar();                              // create healthbar
        }
        
        Debug.LogWarning("Played card to slot: " + CardData.CombatUID);

        Controller.AddCombatSlotToTurnQueue(this);          // queue up unit
        // Broadcast with null arguments to ask listeners to refresh the turn-order preview.
        Messenger<ServiceCombatCardData, IFieldSlot>.Broadcast("COMBAT_PREVIEW_TURN_ORDER", null, null);
    }

    private void CreateHealthBar()
    {
        // Only a CardSprite visual gets a bar, and only when it has none yet, so repeated calls do
        // not stack bars.
        CardSprite cardVisual = _visual as CardSprite;
        if (cardVisual != null && cardVisual.HealthBar == null) { 
            // The bar is spawned at this slot's position but parented like the prefab, not under
            // the slot.
            Transform hbarTransform = Instantiate(HealthBarPrefab, transform.position, HealthBarPrefab.rotation, HealthBarPrefab.parent);
            healthBarInstance = hbarTransform;
            if (!IsPlayerSlot)
            {
              Vector3 r = HealthBarPrefab.localRotation.eulerAngles;
              // Enemy bars are mirrored: a prefab rotation of (30, 0, 0) becomes (-30, 180, 0).
              hbarTransform.localRotation = Quaternion.Euler(-r.x, r.y + 180, r.z);
            }
            CombatHealthBar hbar = hbarTransform.GetComponentInChildren<CombatHealthBar>();
            cardVisual.HealthBar = hbar;
            hbar.SetPlayerColor(_isPlayerSlot);

            // Must follow the HealthBar assignment above, since UpdateAffinities writes through
            // cardVisual.HealthBar.
            UpdateAffinities();

            // The bar starts fully transparent.
            hbar.UpdateBarOpacity(0);
            hbarTransform.gameObject.SetActive(true);
            cardVisual.AddSelectionBox();
        }
    }

    // Play the actual card on the field
    public IEnumerator PlayCard(ServiceCombatCardData cardData, bool isEffectPlayed = true, Action onPlayCallback = null)
    {
        // A live card already here turns this play into a team-up on the existing card; the slot
        // is not re-queued and on-play triggers do not run.
        if (IsCardAlive && CardData != null)
        {
            // we're already alive, and this is a team up
            yield return StartCoroutine(DoTeamUp(cardData));

            if (onPlayCallback != null)
            {
                onPlayCallback();
            }

            Messenger<ServiceCombatCardData, IFieldSlot>.Broadcast("COMBAT_PREVIEW_TURN_ORDER", null, null);
        }
        else
        {
            // clear out old data
            if (statusTracker)
            {
                statusTracker.ClearStatus();
            }

            // play visualization
            if (_visual == null)
            {
                _visual = AssetUtils.CreateChild(transform, CardPrefab, true, Vector2.zero);    // create object to visualize the card
                _visual.SetDisplayHandler(this);
                _visual.FlipArt(!_isPlayerSlot);

                if (statusTracker)
                {
                    statusTracker.SetVisual(_visual);
                }
            }

            CardData = cardData;                                // set internal model
            IsCardAlive = true;

            // play portal pull FX
            if (_visual != null)
            {
                // The portal effect starts first, and the card appears 0.5 seconds later.
                Controller.SummonHEroFromPortal(transform, _isPlayerSlot);
                yield return new WaitForSeconds(0.5f);
                _visual.Load(CardData, true);                   // set visualizer to model
                _visual.gameObject.SetActive(true);             // show
                // Started without waiting, so the flash runs alongside the rest of the summon.
                StartCoroutine(HitFlash(0.5f));               // flash the card
                _visual.gameObject.name = string.Format("{0}-{1}", CardData.CombatUID,CardData.Definition.Name);

                CreateHealthBar();                              // create healthbar

                // activeHero moves under the new visual. Death moves it back before destroying the
                // visual so it is not destroyed too.
                activeHero.transform.SetParent(_visual.transform);
                activeHero.transform.Identity();
            }
            if (onPlayCallback != null)
            {
                onPlayCallback();
            }


            Debug.LogWarning("Played card to slot: " + CardData.CombatUID);

            // The summon effect is picked by side. It plays only when playEffect is assigned and
            // the caller did not pass isEffectPlayed false.
            if (playEffect && isEffectPlayed)
            {
                SkillEffect summonEffect = IsPlayerSlot ? playEffect : playEnemyEffect;
                yield return StartCoroutine(CombatUtils.PlayEffect(this, summonEffect.actorEffect, new EffectData()
                {
                    actor =this,
                    cardCausingSkill = CardData

                }));
            }


            // The unit joins the turn queue only after the summon effect has finished, and the
            // global on-play triggers run last.
            Controller.AddCombatSlotToTurnQueue(this);          // queue up unit
            Messenger<ServiceCombatCardData, IFieldSlot>.Broadcast("COMBAT_PREVIEW_TURN_ORDER", null, null);

            yield return StartCoroutine(Controller.DoOnPlayTriggers(this));     // run global triggers
        }
    }

    /// <summary>
    /// Waits one frame at a time while the match is paused. It then upgrades the existing CardData,
    /// but collects the TeamUp actions from the incoming card.
    /// </summary>
    public IEnumerator DoTeamUp(ServiceCombatCardData cardData)
    {
        // pause if necessary (match paused)
        while (Controller.IsMatchPaused)
        {
            yield return null;
        }

        CardData.TeamUp();                              // upgrade the data
        Managers.Audio.PlaySound(AudioKeys.COMBAT_TEAM_UP, 1.5f);
        // do skills
        yield return StartCoroutine(Controller.DoCombatActions(CombatUtils.GetActionsFor(cardData, CardSkillTrigger.TeamUp, this)));

        // Global team-up triggers are skipped in tutorial mode.
        if (Managers.Combat.GetCombatMode() != CombatMode.Tutorial)
        {
            yield return StartCoroutine(Controller.DoOnTeamUpTriggers(this));     // run global triggers
        }
    }

    // add status effect to card, broadcasts OnDamaged and OnDeath as needed
    public void ApplyStatus(CombatActionEffect actionEffect, out List<CombatAction> responses)
    {
        // set units reponse to nothing
        responses = new List<CombatAction>();

        // effect tracker
        this.statusTracker.AddStatus(actionEffect);

        // hit flash
        bool wasHit = String.Compare("attack", actionEffect.StatusDefinition.StatusID, true) == 0;                // figure out if it's a hit or not

        // The new status was added just above, so this health already includes it and can be
        // negative.
        int health = GetTrueHealth();

        // responses time <-- death
        if (IsCardAlive && health <= 0)
        {
            // Set to false before building responses, so a later lethal status on the same unit
            // takes the alive checks as false and produces no second death.
            IsCardAlive = false;
            // Any OnDeath skill actions come first, followed by the trample or death action.
            responses = CombatUtils.GetActionsFor(this, CardSkillTrigger.OnDeath, false);

            // responses can be null if never defined.. so create a response list
            if (responses == null)
            {
                responses = new List<CombatAction>();
            }

            // let card handle the death
            if (wasHit && health < 0)
            {
                // yep.. we be getting trampled..
                responses.Add(CombatUtils.CreateTrample(this, health));
            }
            else {
                // no trample here
                responses.Add(new CombatAction()
                {
                    ActingEntity = this,
                    ActorData = CardData,
                    Kind = CombatActionType.Death
                });
            }
        }
        // respons time <-- onDamaged
        else if (IsCardAlive && wasHit && actionEffect.X < 0)
        {
            // The damaged reaction happens only for a hit with negative X that the unit survives.
            _visual.SetAnimation("Hit");
            StartCoroutine(HitFlash(0.2f));
            Managers.Audio.PlaySound(Managers.Audio.GetRandomClipWithPrefix(AudioKeys.COMBAT_HITS_PREFIX));
            responses = CombatUtils.GetActionsFor(this, CardSkillTrigger.OnDamaged, true);
        }

        // life color
        int currentHealth = GetHealth();
        int maxHealth = GetMaxHealth();
        // Lights up below 26% of max health while still above zero: 2 of 10 gives 0.2 and lights,
        // 3 of 10 gives 0.3 and does not. A dead unit reports 0 for both values, so the light goes
        // off.
        if ((float)currentHealth / (float)maxHealth < 0.26f
            && currentHealth > 0)
        {
            LowHealthRedLight();
        }
        else if (lowHealthLit)
        {
            // Stops the tween and resets the tint to clear, but only if the light was on.
            lowHealthLit = false;
            iTween.StopByName(gameObject, "LowHealthRedLight");
            if (_visual) { OnRedFlashUpdate(0); }
        }

        RefreshStatuses();                                  // refresh
    }

    public Vector3 GetJumpPointTarget()
    {
        Vector3 p = IsPlayerSlot ? Vector3.left : Vector3.right;
        // For a player slot at (5, 0, 0) the result is (3, 0, 0); for an enemy slot it is (7, 0,
        // 0).
        return transform.position + Vector3.Scale(JumpToTargetOffset, p);
    }

    public void ApplyDormantStatuses()
    {
        statusTracker.ApplyDormantStatuses();
    }

    public bool IsPlayerSlot => _isPlayerSlot;                  // true if this belongs to the player

    /// <summary>
    /// Returns 0 when the slot is empty.
    /// </summary>
    public int CombatUID => CardData != null ? CardData.CombatUID : 0;

    ///// GAMEPLAY /////
    public void SetTargetable(Action<IFieldEntity> callback)
    {
        this.callback = callback;

        // show targeting icon
        if (TargetReticle != null)
        {
            // Setting the callback and showing the reticle go together; RemoveTargetable undoes
            // both.
            TargetReticle.SetActive(true);
        }
    }

    public bool IsTargetable => callback != null;

    public void RemoveTargetable()
    {
        callback = null;

        // hide targeting icon
        if (TargetReticle != null)
        {
            TargetReticle.SetActive(false);
        }
    }

    public void TriggerStatuses(CardSkillTrigger trigger)
    {
        statusTracker.TriggerStatuses(trigger);
    }

    public Transform StatusTextSpawnPoint => transform;

    public IEnumerator HitFlash(float delay = 0.2f)
    {
        Color col = new Color(1.0f, 0.9f, 0.8f, 1);
        // Each direct child of the visual is flashed in turn for delay seconds, so a visual with
        // three children takes about 3 × delay in total. Requires _visual to be set.
        foreach (Transform child in _visual.transform)
        {
            foreach (Renderer rend in child.GetComponentsInChildren<Renderer>())
            {
                rend.material.SetColor("_HitFlash", col);
            }

            yield return new WaitForSeconds(delay);
            
            foreach (Renderer rend in child.GetComponentsInChildren<Renderer>())
            {
                rend.material.SetColor("_HitFlash", Color.clear);
            }
        }
    }

    public void LowHealthRedLight()
    {
        // This ping-pong tween repeats until health recovers, or until OnRedFlashUpdate finds no
        // visual and stops every iTween on this object.
        lowHealthLit = true;
        // Stops the named tween before starting a new one, so repeated calls do not stack tweens.
        iTween.StopByName(gameObject, "LowHealthRedLight");
        // Goes from 0 to 1 over 0.6 seconds and back, calling OnRedFlashUpdate with each value.
        iTween.ValueTo(this.gameObject, iTween.Hash("name", "LowHealthRedLight", "from", 0, "to", 1, "time", 0.6f, "easetype", iTween.EaseType.linear, "onupdate", "OnRedFlashUpdate", "onupdatetarget", gameObject,
            "looptype", iTween.LoopType.pingPong));
    }

    public void OnRedFlashUpdate(float f)
    {
        // A value of 0 clears the tint and 1 applies the full red. If the visual is gone, every
        // iTween on this object is stopped instead.
        Color col = new Color(0.86f, 0.137f, 0, .596f);
        if (_visual)
        {
            foreach (Transform child in _visual.transform)
            {
                foreach (Renderer rend in child.GetComponentsInChildren<Renderer>())
                {
                    rend.material.SetColor("_HitFlash",
                        Color.Lerp(Color.clear, col, f));
                }
            }
        }
        else
        {
            iTween.Stop(this.gameObject);
        }
    }

    /// <summary>
    /// Remembers only the first material seen per renderer, so swaps that overlap restore the real
    /// original and not an earlier swap material.
    /// </summary>
    private readonly Dictionary<Renderer, Material> originalMaterials = new Dictionary<Renderer, Material>();

    public IEnumerator MaterialSwap(Material newMat, float duration)
    {
        foreach (Transform child in _visual.transform)
        {
            foreach (Renderer rend in child.GetComponentsInChildren<Renderer>())
            {
                // Objects named "shadow" keep their material.
                if (rend.gameObject.name != "shadow")
                {
                    if (!originalMaterials.ContainsKey(rend))
                        originalMaterials[rend] = rend.material;
                    rend.material = newMat;
                }
            }

            yield return new WaitForSeconds(duration);

            foreach (Renderer rend in child.GetComponentsInChildren<Renderer>())
            {
                if (rend.gameObject.name != "shadow" && originalMaterials.ContainsKey(rend))
                {
                    rend.material = originalMaterials[rend];
                }
            }
        }
    }

    public void AnimationHitTrigger()
    {
        // This class only sets the flag and never clears it.
        AnimationTriggered = true;
    }

    // get the card's total health
    public int GetHealth()
    {
        // Clamps at zero for display and ratios; GetTrueHealth keeps negative values, which
        // trample uses.
        return Mathf.Max(GetTrueHealth(), 0);
    }

    // get the actual card's health (<-- still a cannon fodder)
    public int GetTrueHealth()
    {
        if (!IsCardAlive) { return 0; }
        // Returns 0 for an empty slot before CardData is read.
        int baseHealth = CardData.GetValueWithCardMods(CardData.Definition.Health);
        int health = baseHealth;
        int maxHealth = baseHealth;

        // mods
        statusTracker.ForEach((status) =>
        {
            if (status.X != 0)
            {
                if (status.StatusDefinition.Attribute == CombatAttribute.MaxHealth)
                {
                    maxHealth += status.X;
                }
                if (status.StatusDefinition.Attribute == CombatAttribute.Health)
                {
                    health = Mathf.Min(health + status.X, maxHealth);
                }
            }
        });

        return health;
    }

    // get the cards total max health
    public int GetMaxHealth()
    {
        if (!IsCardAlive) { return 0; }
        // base
        int healthBase = CardData.GetValueWithCardMods(CardData.Definition.Health);

        // mods
        healthBase += statusTracker.GetModifierValues(CombatAttribute.MaxHealth);

        return Mathf.Max(healthBase, 0);
    }

    // Play a combat effect
    public IEnumerator PlayEffect(EffectDescription desc, EffectData data)
    {
        // Nothing happens without a description. A description with no prefab still waits out its
        // delay before returning.
        if (desc == null) { yield break; }

        // play an effect
        if (desc.delay > 0)
        {
            yield return new WaitForSeconds(desc.delay);
        }
        if (desc.prefab == null) { yield break; }

        if (data.effect != null && data.effect.mat != null)
        {
            // Started without waiting, so the material swap runs alongside the spawned effect.
            StartCoroutine(MaterialSwap(data.effect.mat, desc.duration));
        }

        if (desc.prefab != null)
        {
            GameObject fxObj = Instantiate(desc.prefab, transform);
            fxObj.transform.Identity();

            SkinnedMeshRenderer meshRend = null;
            switch (desc.spawnPoint)
            {
                case EffectDescription.EffectSpawnLocation.Top:
                    meshRend = _visual.GetComponentInChildren<SkinnedMeshRenderer>();
                    if (meshRend != null)
                    {
                        // Puts the effect at the top of the mesh bounds: a center y of 1 with an
                        // extent y of 0.8 gives y 1.8.
                        fxObj.transform.position = meshRend.bounds.center + Vector3.Project(meshRend.bounds.extents, Vector3.up);
                    }
                    break;
                case EffectDescription.EffectSpawnLocation.Midpoint:
                    meshRend = _visual.GetComponentInChildren<SkinnedMeshRenderer>();
                    if (meshRend != null)
                    {
                        fxObj.transform.position = meshRend.bounds.center;
                    }
                    break;
                case EffectDescription.EffectSpawnLocation.Weaponpoint:
                    // If the named transform is not found, the effect stays at the slot origin, as
                    // it does for Root.
                    Transform weaponpoint = _visual.transform.FindInHierarchy("weaponpoint");
                    if (weaponpoint)
                    {
                        fxObj.transform.position = weaponpoint.position;
                    }
                    break;
                case EffectDescription.EffectSpawnLocation.Root:
                default:
                    break;
            }
            if (desc.is2D)
            {
                // 2D effects get a canvas follower that tracks the spawned object.
                WorldToCanvasFollower follower = AssetUtils.CreateChild(transform, FollowerPrefab, true);
                follower.follower = fxObj.transform;
                follower.Refresh();
                follower.transform.name = "Effect Follower";
            }

            // Find the Effect Helper Component and populate if it exists
            EffectHelper helper = fxObj.GetComponent<EffectHelper>();
            if (helper != null)
            {
                helper.Populate(data);
            }

            // The spawned object is destroyed after desc.duration whether or not the caller waits.
            StartCoroutine(WaitToDestroyObject(fxObj, desc.duration));
        }

        // Callers wait for the duration unless the description sets DontWait.
        if (desc.duration > 0 && !desc.DontWait)
        {
            yield return new WaitForSeconds(desc.duration);
        }
    }

    public IEnumerator WaitToDestroyObject(GameObject g, float time)
    {
        yield return new WaitForSeconds(time);
        Destroy(g);
    }


    public void Death()
    {
        if (_visual)
        {
            _visual.gameObject.SetActive(false);
        }

        // Runs before CardData is set to null below, because it reads UnitID.
        Managers.Card.PlayCardSFX(CardData.UnitID, CardSFXType.Death);

        // The controller is notified while CardData and the statuses are still in place.
        Controller.CardDied(this);                          // notify controller of death
        CardData = null;
        IsCardAlive = false;                                
        statusTracker.ClearStatus();
        playedOnTurn = 0;                                   // reset turn
        // activeHero is moved back under the slot before the visual that held it is destroyed.
        if (_visual) { activeHero.transform.SetParent(transform); Destroy(_visual.gameObject); }  // destroy visuals
        if (healthBarInstance) { Destroy(healthBarInstance.gameObject); }    // destroy health bar
        if (_visual is CardSprite) { (_visual as CardSprite).HealthBar.SetStatuses(new List<CombatStatusDefinition>()); }    // clear health bar
    }

    ///// DISPLAY HANDLING /////
    public void OnTapped()
    {
        if (callback != null)
        {
            // The callback runs once and is then cleared. The reticle stays visible until
            // RemoveTargetable is called.
            callback(this);
            callback = null;
        }
        else if (CardData != null)
        {
            Managers.Audio.PlaySound(AudioKeys.UI_GENERAL);
            ResourcePopup.StaticLoadAndOpenPopup<CardDetailPopup>()
                .Populate(this);
        }
        else
        {
            Managers.Audio.PlaySound(AudioKeys.UI_EMPTY);
        }
    }


    public void ShowGrid(bool isShown)
    {
        if (grid == null)
        {
            // Looked up once as a sibling named "Grid" under the parent, then cached.
            grid = transform.parent.Find("Grid");
        }
        if (grid != null)
        {
            // The grid shows only when requested and the slot is either empty or open to a
            // team-up.
            grid.gameObject.SetActive(isShown && !(IsCardAlive && !CanTeamUp));
        }
    }

    public void SetActiveHighlight(bool isFocused)
    {
        ActiveTarget.SetActive(isFocused ? true : false);
    }

    public void RefreshStatuses()
    {
        // Status icons are never shown in tutorial mode.
        if (Managers.Combat.GetCombatMode() == CombatMode.Tutorial)
        {
            return;
        }
        CardSprite cardVisual = _visual as CardSprite;
        if (cardVisual && cardVisual.HealthBar)
        {
            cardVisual.HealthBar.SetStatuses(GetStatusIcons());                                    // show the finalized health
        }
    }

    public List<ServiceAssetPrefabData> GetStatusIcons()
    {
        // Keyed by icon asset name, so two active statuses that share an icon show one icon.
        Dictionary<string, ServiceAssetPrefabData> images = new Dictionary<string, ServiceAssetPrefabData>();
        statusTracker.ForEach((status) =>
        {
            // Expired statuses and plain Health changes get no icon.
            if (status.IsStillActive(statusTracker.Turn) 
            && status.StatusDefinition.Attribute != CombatAttribute.Health)
            {
                images[status.StatusDefinition.Icon.assetName] = status.StatusDefinition.Icon;
            }
        });

        return images.Values.ToList();
    }

    public void UpdateAffinities()
    {
        // Returns early for an empty slot or a card with no affinities.
        if (!IsCardAlive || AssetUtils.IsNullOrEmpty(CardData.Definition.AffinityIDs))
        {
            return;
        }

        CardSprite cardVisual = _visual as CardSprite;
        if (cardVisual != null && cardVisual.HealthBar != null)
        {
            cardVisual.HealthBar.SetAffinities(this, CardData);
        }
    }

    // Set a field slot to preview a card (used when dragging a card from hand)
    public void PreviewCardInSlot(ServiceCombatCardData cardData)
    {
        // borrow the internal card, set the new one, reset it after calculations <-- ewww.. it's not clean.. but it works!
        CombatPanel panel = IsPlayerSlot ? Controller.PlayerPanel : Controller.EnemyPanel;
        // Briefly marks the slot as holding the candidate card so the panel's affinity pass
        // includes it. The slot ends up marked empty afterward.
        CardData = cardData;                                // set internal model
        IsCardAlive = true;
        panel.UpdateAffinities();                           // ask panel to process affinities
        IsCardAlive = false;
        CardData = null;
        // nothing to update right here, will be updated when the call is processed.
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Only when the hand does not take this slot as a selection is the object selected and the
        // click forwarded to the card sprite.
        if (!hand.FieldSlotSelected(this))
        {
            EventSystem.current.SetSelectedGameObject(this.gameObject, eventData);
            CardSprite cardSprite = _visual as CardSprite;
            // The object cast checks only the reference and skips Unity's destroyed-object null
            // check.
            if ((object)cardSprite != null)
            {
                cardSprite.OnPointerClick(eventData);
            }
            return;
        }
    }
}
