/*
 * Holds the common fields of a server response: timestamp, version, result flag, result messages
 * and warnings. Map fills them from JSON, and ResultMessage and AllWarnings join the message lists
 * into single strings.
 */
using System;
using System.Collections.Generic;
using DorvaDex.Data;

public class ServiceBasicData : ServiceData 
{
	public ServiceBasicData() 
	{
	}

	public ServiceBasicData(JSONObject json) 
	{
		Map(json);
	}

	public string TimeStamp { get; set; }
	public string Version { get; set; }
	public bool Result { get; set; }
	public List<string> ResultMessages { get; set; }
	public List<ServiceWarningData> Warnings { get; set; }

	// daily bonus
	/// <summary>
	/// Indicator that the user has played n days in a row
	/// </summary>
	public bool DailyBonus { get; set; }
	/// <summary>
	/// Number of consecutive days played
	/// </summary>
	public int DailyBonusConsecutiveDays { get; set; }
	/// <summary>
	/// Time when the bonus will be unlocked
	/// </summary>
	public long DailyBonusTime { get; set; }
	
	/// <summary>
	/// Joins the lines with no separator, so ["a", "b"] becomes "ab". Returns an empty string when
	/// the list is null or empty.
	/// </summary>
	public string ResultMessage {
	    get
        {
            if (ResultMessages == null || ResultMessages.Count == 0)
                return string.Empty;
            string message = string.Empty;
            foreach (string line in ResultMessages)
                message += line;
            return message;
        }
    }

	/// <summary>
	/// Joins each warning's Message with no separator. Returns an empty string when there are no
	/// warnings.
	/// </summary>
	public string AllWarnings {
		get {
			if(Warnings == null || Warnings.Count == 0) 
			{
				return string.Empty;
			}
			
			string warning = string.Empty;
			foreach(ServiceWarningData data in Warnings) 
			{
			    warning += data.Message;
			}
			return warning;
		}
	}

	/// <summary>
	/// A missing "result" field counts as success (true). Warnings is replaced by a new list on
	/// every call, so earlier warnings are discarded.
	/// </summary>
	public void Map(JSONObject json) 
	{
		TimeStamp = JSONUtils.ToJSONString(json, "time", string.Empty);
		Version = JSONUtils.ToJSONString(json, "version", string.Empty);
		Result = JSONUtils.ToJSONBool(json, "result", true);
		ResultMessages = JSONUtils.ToJSONStringList(json, "result_message");
		
		if (json.HasField("invalid_credentials"))
		{
		}
		
		Warnings = new List<ServiceWarningData>();
		if (json.HasField("warnings")) 
		{
			foreach(JSONObject warning in json.GetField("warnings").list)
			{
				Warnings.Add(new ServiceWarningData(warning));
			}
		}
	}

	public override string ToString ()
	{
		return string.Format ("[ServiceBasicData: TimeStamp={0}, Version={1}, Result={2}, ResultMessages={3}, Warnings={4}, DailyBonus={5}, AllWarnings={6}, ResultMessage={7}]", TimeStamp, Version, Result, ResultMessages, Warnings, DailyBonus, AllWarnings, ResultMessage);
	}

	public override IServiceData Create (JSONObject json)
	{
		return new ServiceBasicData(json);
	}
}
