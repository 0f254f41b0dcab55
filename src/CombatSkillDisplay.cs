/*
 * Shows a banner for each combat action whose skill is not quiet. While enabled, it listens for
 * the COMBAT_ACTION_STARTED message, fills in the skill description and the actor's portrait, and
 * keeps the content visible for three seconds before Deactivate hides it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CombatSkillDisplay : MonoBehaviour
{
   [SerializeField] private GameObject Content;
   [SerializeField] private TextMeshProUGUI SkillLabel;
   [SerializeField] private Image Portrait;

   public void OnEnable( )
   {
      // Subscribing here and unsubscribing in OnDisable means a disabled display receives no
      // actions.
      Messenger<CombatAction>.AddListener("COMBAT_ACTION_STARTED", OnCombatActionStarted);
   }
   
   public void OnDisable(  )
   {
      Messenger<CombatAction>.RemoveListener("COMBAT_ACTION_STARTED", OnCombatActionStarted);
   }

   public void OnCombatActionStarted(CombatAction combatAction)
   {
      if (combatAction == null || combatAction.Skill == null || combatAction.Skill.IsQuiet)
      {
         return;
      }

      // The level passed is 1 plus the actor's matching affinity count, so two matches describe
      // the skill at 3.
      SkillLabel.text = combatAction.Skill.GetFormattedDescription(combatAction.ActorData, 1 + CombatUtils.GetMatchingCombatAffinityCountFor(combatAction.ActingEntity) );

      // The portrait arrives through a callback and may be set after the text.
      Managers.Card.LoadCardPortrait(combatAction.ActorData.UnitID, (x =>
      {
          Portrait.sprite = x;
      }), CardsManager.CardPortraitStyle.Standard);
      
      Content.SetActive(true);
      // Stopping earlier tweens restarts the 3 s timer. An action 1 s into a display stays up for
      // 3 s after the new action.
      iTween.Stop(Content);
      
      iTween.PunchScale(Content, 0.1f * Vector3.one, 0.5f);
      
      iTween.ValueTo(Content, iTween.Hash("from", 0f, "to", 1f, 
         "time", 3.0f, "easetype", iTween.EaseType.linear, 
         "onupdate", "OnUpdate", 
         "onupdatetarget", this.gameObject,
         "oncomplete", "Deactivate",
         "oncompletetarget", this.gameObject
      ));
   }

   public void OnUpdate(float v)
   {
      
   }

   public void Deactivate()
   {
      Content.SetActive(false);
   }
}
