using UnityEngine;
using DorvaDex.Data;
using DorvaDex.UIHelper;

/// <summary>
/// Declares something as a Keyword in-game, which can be attached to cards as part of their skills,
/// display with the proper information, and have tooltips accumulate in place, if per card basis
/// </summary>
	public class TacticsCombatKeyword : ServiceData
    {
		public string KeywordID;// Definition ID
		public int Value;		

		#region Constructors

		public TacticsCombatKeyword() {}

		/// <summary>
		/// Fields missing from the JSON default to an empty ID and a value of 0.
		/// </summary>
		public TacticsCombatKeyword(JSONObject json) {
			json.FieldValue("id", out KeywordID, string.Empty);
			json.FieldValue("value", out Value, 0);
		}

		#endregion

		#region Public Methods

		public override IServiceData Create(JSONObject json) {
			return new TacticsCombatKeyword(json);
		}

        public string GetFormattedDescription(bool includeKeywordHints) {

            var keywordDef = Managers.Card.GetKeywordDefinition (KeywordID);

            // Uses white for the value; this throws if no definition exists for KeywordID.
            return keywordDef.GetFormattedDescription(Value, "white", includeKeywordHints);
        }

		#endregion
    }
