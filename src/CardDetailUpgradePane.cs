/*
 * Shows a card before and after an upgrade, side by side. Populate turns on the level, mastery and
 * rank groups whose flags are set in the upgrade type. It then fills the pre-upgrade display with
 * plain values and fills the post-upgrade display by comparing each stat with the pre-upgrade
 * card, coloring the changed ones green. Each LevelDisplay skips any label left unassigned in the
 * inspector.
 */
using DorvaDex.Data;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class CardDetailUpgradePane : MonoBehaviour
{
    /// <summary>
    /// These are flags, so values combine: LevelUp | RankUp is 5 and shows both groups, and All
    /// sets the low 28 bits, so it includes every listed flag.
    /// </summary>
    [Flags]
    public enum UpgradeType
    {
        None = 0,
        LevelUp = 1,
        MasteryUp = 2,
        RankUp = 4,
        All = 0x0FFFFFFF
    }

    /// <summary>
    /// A serializable struct, so its references are set per field in the inspector; PreModification
    /// and PostModification each hold their own copy.
    /// </summary>
    [Serializable]
    public struct LevelDisplay
    {
        [SerializeField]
        private Image[] Stars;
        [SerializeField]
        private SynTextMeshPro LevelLabel;
        [SerializeField]
        private SynTextMeshPro MasteryLabel;
        [SerializeField]
        private SynTextMeshPro HealthLabel;
        [SerializeField]
        private SynTextMeshPro AttackLabel;
        [SerializeField]
        private SynTextMeshPro SpeedLabel;
        [SerializeField]
        private SynTextMeshPro Powerlabel;
        [SerializeField]
        private DataList FullSkillList;
        [SerializeField]
        private Sprite StarOn;
        [SerializeField]
        private Sprite StarOff;

        public void Refresh(ServiceCardData cardData)
        {
            RefreshLabels(cardData);
            RefreshStars(cardData.Rank);
            RefreshSkills(cardData);
        }

        /// <summary>
        /// Unlike Refresh, this highlights the stats that differ from comparedTo; the stars and
        /// skills reflect only cardData.
        /// </summary>
        public void RefreshDifferences(ServiceCardData cardData, ServiceCardData comparedTo)
        {
            CompareLabels(cardData, comparedTo);
            RefreshStars(cardData.Rank);
            RefreshSkills(cardData);
        }

        private void RefreshLabels(ServiceCardData cardData)
        {
            if (LevelLabel)
            {
                LevelLabel.text = cardData.Level.ToString();
            }
            if (MasteryLabel)
            {
                MasteryLabel.text = cardData.Mastery.ToString();
            }
            if (HealthLabel)
            {
                HealthLabel.text = cardData.GetValueWithCardMods(cardData.Definition.Health).ToString();
            }
            if (AttackLabel)
            {
                AttackLabel.text = cardData.GetValueWithCardMods(cardData.Definition.Attack).ToString();
            }
            if (SpeedLabel)
            {
                SpeedLabel.text = cardData.Definition.Speed.ToString();
            }
            if (Powerlabel)
            {
                // Power is GetValueWithCardMods applied to a constant 100, not to a stat from the
                // definition, while Speed is shown without mods.
                Powerlabel.text = cardData.GetValueWithCardMods(100).ToString();
            }
        }

        private void CompareLabels(ServiceCardData cardData, ServiceCardData compareTo)
        {
            int result1 = 0;
            int result2 = 0;
            
            result1 = compareTo.Level;
            result2 = cardData.Level;
            if (LevelLabel)
            {
                // An equal value prints bare and a differing one uses MODIFIED, so a level of 4
                // before and 5 after gives <color=#00FF00>5</color>; the new value is shown, never
                // the old one.
                LevelLabel.text = string.Format(result1 == result2 ? "{0}" : MODIFIED, result2);
            }

            result1 = compareTo.Mastery;
            result2 = cardData.Mastery;
            if (MasteryLabel)
            {
                MasteryLabel.text = string.Format(result1 == result2 ? "{0}" : MODIFIED, result2);
            }

            result1 = compareTo.GetValueWithCardMods(compareTo.Definition.Health);
            result2 = cardData.GetValueWithCardMods(cardData.Definition.Health);
            if (HealthLabel)
            {
                HealthLabel.text = string.Format(result1 == result2 ? "{0}" : MODIFIED, result2);
            }

            result1 = compareTo.GetValueWithCardMods(compareTo.Definition.Attack);
            result2 = cardData.GetValueWithCardMods(cardData.Definition.Attack);
            if (AttackLabel)
            {
                AttackLabel.text = string.Format(result1 == result2 ? "{0}" : MODIFIED, result2);
            }

            result1 = compareTo.Definition.Speed;
            result2 = cardData.Definition.Speed;
            if (SpeedLabel)
            {
                SpeedLabel.text = string.Format(result1 == result2 ? "{0}" : MODIFIED, result2);
            }

            result1 = compareTo.GetValueWithCardMods(100);
            result2 = cardData.GetValueWithCardMods(100);
            if (Powerlabel)
            {
                Powerlabel.text = string.Format(result1 == result2 ? "{0}" : MODIFIED, result2);
            }
        }

        private void RefreshSkills(ServiceCardData cardData)
        {
            if (FullSkillList)
            {
                // Copies the definition's skills into a new list, so the DataList gets its own
                // list and not the definition's.
                List<CombatSkill> allSkills = new List<CombatSkill>();
                foreach (CombatSkill skill in cardData.Definition.Skills)
                {
                    allSkills.Add(skill);
                }
                FullSkillList.Populate(allSkills);
            }
        }

        private void RefreshStars(int count)
        {
            if(Stars != null && Stars.Length > 0)
            {
                for (int i = 0; i < Stars.Length; i++)
                {
                    // Star i is lit when the rank exceeds i, so rank 3 on five stars lights the
                    // first three, and a rank above the star count lights them all.
                    Stars[i].sprite = count > i ? StarOn : StarOff;
                }
            }
        }

        /// <summary>
        /// A TextMeshPro rich-text tag that colors the formatted value green.
        /// </summary>
        private static readonly string MODIFIED = "<color=#00FF00>{0}</color>";
    }

    [SerializeField]
    private GameObject LevelGroup;
    [SerializeField]
    private GameObject MasteryGroup;
    [SerializeField]
    private GameObject RankGroup;

    /// <summary>
    /// FormerlySerializedAs loads data serialized under the names Pre and Post into these fields.
    /// </summary>
    [FormerlySerializedAs("Pre")]
    [SerializeField]
    private LevelDisplay PreModification;
    [FormerlySerializedAs("Post")]
    [SerializeField]
    private LevelDisplay PostModification;

    public void Populate(ServiceCardData preCardData, ServiceCardData postCardData, UpgradeType upType)
    {
        Refresh(preCardData, postCardData, upType);
    }

    private void Refresh(ServiceCardData preCardData, ServiceCardData postCardData, UpgradeType upType)
    {
        if (LevelGroup)
        {
            LevelGroup.SetActive((upType & UpgradeType.LevelUp) != 0);
        }
        if (MasteryGroup)
        {
            MasteryGroup.SetActive((upType & UpgradeType.MasteryUp) != 0);
        }
        if (RankGroup)
        {
            RankGroup.SetActive((upType & UpgradeType.RankUp) != 0);
        }

        // Both displays refresh whatever upType is; the flags only toggle the visibility of the
        // groups.
        PreModification.Refresh(preCardData);
        PostModification.RefreshDifferences(postCardData, preCardData);
    }
}
