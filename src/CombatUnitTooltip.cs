/*
 * Fills a unit info panel from one of three sources (a combat entity, a field slot, or raw card
 * data) and hides the panel when that source is null. Each Populate overload keeps the card data
 * so the hero popup can show it later. The entity overload also keeps the entity, which the attack
 * confirmation panel treats as the attacker when previewing damage on a target. Showing the
 * confirmation swaps the health, skill, speed and power labels for the target's health before and
 * after the hit, and hiding it brings them back. Portraits load through a callback, so the sprite
 * may arrive after the panel is already visible.
 */
using DorvaDex.Data;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CombatUnitTooltip : MonoBehaviour {
    [SerializeField]
    private Image Frame = null;
    [SerializeField]
    private TextMeshProUGUI NameLabel = null;
    [SerializeField]
    private TextMeshProUGUI AttackLabel = null;
    [SerializeField]
    private TextMeshProUGUI HealthLabel = null;
    [SerializeField]
    private TextMeshProUGUI SkillLabel = null;
    [SerializeField]
    private TextMeshProUGUI SpeedLabel;
    [SerializeField]
    private TextMeshProUGUI PowerLabel;
    [SerializeField]
    private TextMeshProUGUI SurgeSkillLabel = null;
    [SerializeField]
    private GameObject SurgePanel = null;
    [SerializeField]
    private Image Portrait = null;

    [SerializeField]
    private GameObject AttackConfirmationPanel = null;
	[SerializeField]
	private TextMeshProUGUI AttackNameLabel = null;
	[SerializeField]
	private TextMeshProUGUI AttackHealthLabel = null;
	[SerializeField]
	private TextMeshProUGUI AfterAttackHealthLabel = null;
	[SerializeField]
	private Image AttackPortrait = null;
	[SerializeField]
	private float AttackPunchSize = 0.1f;
	[SerializeField]
	private float AttackPunchDuration = 0.5f;

    /// <summary>
    /// The attacker whose damage ShowAttackConfirmationPanel previews; only the TacticsCombatEntity
    /// overload of Populate sets it.
    /// </summary>
    private TacticsCombatEntity entity = null;
    private ServiceCardData cardData = null;
    /// <summary>
    /// Set by ShowAttackConfirmationPanel, and read by ShowEnemyHeroPopup.
    /// </summary>
    private ServiceCardData enemyCardData = null;

    public void Populate(TacticsCombatEntity entity) {
        if(entity == null) {
            gameObject.SetActive(false);
            return;
        }

        this.entity = entity;
        
        // Restores the stat labels in case a previous attack preview hid them.
        HideAttackConfirmationPanel();

        cardData = entity.CardData;
        NameLabel.text = entity.CardData.Definition.Name;
        int attack = entity.EntityData.GetAttackValue();
        int baseAttack = entity.EntityData.GetBaseAttackValue();
        // Green when buffs raise attack above base, red when it is lowered, white when equal.
        SetLabel(AttackLabel, attack, baseAttack);

        int health = entity.GetHealth();
        int maxHealth = entity.GetMaxHealth();
        SetLabel(HealthLabel, health, maxHealth);
        if (SpeedLabel) {
            SpeedLabel.text = entity.CardData.Definition.Speed.ToString();
        }
        if (PowerLabel) {
            PowerLabel.text = entity.CardData.Power.ToString();
        }
        SkillLabel.text = entity.CardData.GetSkillText(true);

        SurgePanel.SetActive(false);

        // Green marks a unit of the active player and red marks any other.
        Frame.color = entity.IsActivePlayer ? Color.green : Color.red;

        Managers.Card.LoadCardPortrait(entity.CardData.UnitID, x => {
            Portrait.sprite = x;
        }, CardsManager.CardPortraitStyle.Shard);

        gameObject.SetActive(true);
    }

    public void Populate(CombatFieldSlot entity)
    {
        if (entity == null)
        {
            gameObject.SetActive(false);
            return;
        }
        cardData = entity.CardData;

        NameLabel.text = entity.CardData.Definition.Name;

        int attack = entity.CardData.GetValueWithCardMods(entity.CardData.Definition.Attack);
        // With base set equal to the modified value, SetLabel always colours this label white.
        int baseAttack = attack;
        SetLabel(AttackLabel, attack, baseAttack);

        int health = entity.GetHealth();
        int maxHealth = entity.GetMaxHealth();
        SetLabel(HealthLabel, health, maxHealth);
        if (SpeedLabel) {
            SpeedLabel.text = entity.CardData.Definition.Speed.ToString();
        }
        if (PowerLabel) {
            PowerLabel.text = entity.CardData.Power.ToString();
        }
        if (SkillLabel) {
            // Skill values scale by one plus the matching affinities, e.g. two matches give a
            // multiplier of 3.
            SkillLabel.text = entity.CardData.GetSkillText(true, multiplier: 1 + CombatUtils.GetMatchingCombatAffinityCountFor(entity));
        }

        if (SurgePanel) {
            SurgePanel.SetActive(false);
        }

        Frame.color = Color.white;

        Managers.Card.LoadCardPortrait(entity.CardData.UnitID, x => {
            Portrait.sprite = x;
        }, CardsManager.CardPortraitStyle.Shard);

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Writes the value and colours it against a reference value; for health the reference is max
    /// health, so damaged units show red.
    /// </summary>
    private void SetLabel(TextMeshProUGUI label, int value, int baseValue)
    {
        label.text = value.ToString();
        if (value > baseValue)
        {
            label.color = Color.green;
        }
        else if (value < baseValue)
        {
            label.color = Color.red;
        }
        else
        {
            label.color = Color.white;
        }
    }


    public void Populate(ServiceCardData cardData, CombatFieldSlot entity = null) {
        if(cardData == null) {
            gameObject.SetActive(false);
            return;
        }
        if(PowerLabel) {
            PowerLabel.text = cardData.Power.ToString();
        }
        this.cardData = cardData;
        Frame.color = Color.green;
        NameLabel.text = cardData.Definition.Name;
        AttackLabel.text = cardData.GetValueWithCardMods(cardData.Definition.Attack).ToString();
        HealthLabel.text = cardData.GetValueWithCardMods(cardData.Definition.Health).ToString();
        if (SpeedLabel) {
            SpeedLabel.text = cardData.Definition.Speed.ToString();
        }
        // Without a slot the multiplier stays 1; with a slot, one matching affinity gives 2.
        int affinityCount = entity ? 1 + CombatUtils.GetMatchingCombatAffinityCountFor(cardData, entity) : 1;
        SkillLabel.text = cardData.GetSkillText(true, false, multiplier: affinityCount);
        // The surge panel appears only for cards with a team-up skill, whose text comes from the
        // second GetSkillText flag.
        if(cardData.HasTeamUpSkill()) {
            SurgeSkillLabel.text = cardData.GetSkillText(false, true);
            SurgePanel.SetActive(true);
        }
        else {
            SurgePanel.SetActive(false);
        }

        Managers.Card.LoadCardPortrait(cardData.UnitID, x => {
            Portrait.sprite = x;
            // Resizes to the loaded sprite's own size, unlike the other Populate overloads.
            Portrait.SetNativeSize();
        }, CardsManager.CardPortraitStyle.Shard);

        gameObject.SetActive(true);
    }

    public void Clear() {
        gameObject.SetActive(false);
    }

    public void ShowHeroPopup() {
        var popup = ResourcePopup.StaticLoadAndOpenPopup<CardDetailPopup>();
        popup.SetLevelDataVisible(false);
        popup.Populate(cardData);
    }

    public void ShowEnemyHeroPopup() {
        var popup = ResourcePopup.StaticLoadAndOpenPopup<CardDetailPopup>();
        popup.SetLevelDataVisible(false);
        // Shows nothing useful until ShowAttackConfirmationPanel has stored a target's card data.
        popup.Populate(enemyCardData);
    }

    public void HideAttackConfirmationPanel()
    {
        if (!AttackConfirmationPanel)
        {
            return;
        }

        AttackConfirmationPanel.SetActive(false);

		// Speed stays hidden for cards whose speed is zero or less.
		if (SpeedLabel && (DataObject)cardData && cardData.Definition.Speed > 0) 
		{
			SpeedLabel.gameObject.SetActive(true);
		}

        HealthLabel.gameObject.SetActive(true);
        SkillLabel.gameObject.SetActive(true);
        if(PowerLabel) {
            PowerLabel.gameObject.SetActive(true);
        }
    }

    public void ShowAttackConfirmationPanel(TacticsCombatEntity attackEntity)
    {
        enemyCardData = attackEntity.CardData;
		if(SpeedLabel) {
			SpeedLabel.gameObject.SetActive(false);
		}
        HealthLabel.gameObject.SetActive(false);
        SkillLabel.gameObject.SetActive(false);
        if (PowerLabel) {
            PowerLabel.gameObject.SetActive(false);
        }
		AttackNameLabel.text = attackEntity.CardData.Definition.Name;
		int health = attackEntity.EntityData.GetHealth();
		// The target's remaining health is clamped at zero, e.g. 8 health against 10 damage shows
		// 0.
		int attackHealth = health - attackEntity.GetAttackDamageFromEntity(entity);
        if (attackHealth < 0)
        {
            attackHealth = 0;
        }
        AttackHealthLabel.text = attackEntity.EntityData.FormatHealthText(health);
        AfterAttackHealthLabel.text = attackEntity.EntityData.FormatHealthText(attackHealth);

        Managers.Card.LoadCardPortrait(attackEntity.CardData.UnitID, sprite => {
            AttackPortrait.sprite = sprite;
            AttackPortrait.SetNativeSize();
        }, CardsManager.CardPortraitStyle.Shard);

        AttackConfirmationPanel.SetActive(true);
        // The punch scale briefly enlarges the panel to draw attention when the preview opens.
        iTween.PunchScale(AttackConfirmationPanel.gameObject, AttackPunchSize * Vector3.one, AttackPunchDuration);
    }
}
