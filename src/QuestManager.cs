/*
 * Holds the player's quest list and the per-category display cap, both replaced from API
 * responses. When quest data arrives it broadcasts UPDATED_DATA_QUESTS so open UI can rebuild. The
 * query and claim methods live in the other part of this partial class.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DorvaDex.Data;

///////////////////////////
// QuestManager
///////////////////////////
public partial class QuestManager : AbstractManager
{
	private List<ServiceQuestData> _quests = new List<ServiceQuestData>();
	private int _maxQuestsPerCategory = 5;

	public int MaxQuestsPerCategory { get { return _maxQuestsPerCategory; } }
	/// <summary>
	/// AsReadOnly wraps the live list rather than copying it, so later API responses show through.
	/// </summary>
	public ReadOnlyCollection<ServiceQuestData> Quests		{	get { return _quests.AsReadOnly(); }	}


	//////////////////////////
	// AbstractManager Methods
	//////////////////////////
	public override void PreInit()
	{
	}

	public override void Startup()
	{
		_status = TManagerStatus.Started;
	}

	public override void Shutdown()
	{
		_status = TManagerStatus.Shutdown;
	}

	////////////////
	// API Callback
	////////////////
	public override void OnAPIResponse(JSONObject json)
	{
		base.OnAPIResponse(json);

		// Check for data
		if ( json.HasField( "user_achievements" ) )
		{
			// Replaces the whole list from the response field.
			json.FieldValue("user_achievements", ref _quests);

			Messenger.Broadcast( "UPDATED_DATA_QUESTS" );
		}

		if ( json.HasField( "completed_achievements" ) )
		{

		}

		JSONObject configJson;
		if (json.TryGetField("config_data", out configJson))
		{
			// The cap stays at 5 until a config response supplies a value.
			configJson.FieldValue("max_quest_per_category", ref _maxQuestsPerCategory);
		}
	}
}
