/*
 * Holds guide entries and guide categories received from API responses and serves them to the
 * guide popup. OnAPIResponse replaces each list wholesale when its field is present, deserializing
 * the field's raw string with Newtonsoft.Json; GetGuidesForCategory filters guides by category ID,
 * and OpenGuidePopupAndGoToID opens the popup and scrolls it to a guide or category.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

using DorvaDex;
using DorvaDex.Data;

public class GuideManager : AbstractManager
{
	private List<ServiceGuideCategoryData> categories = new List<ServiceGuideCategoryData>();
	private List<ServiceGuideData> allGuides = new List<ServiceGuideData>();

	public List<ServiceGuideCategoryData> GuideCategories {
		get { return categories; }
	}

	public List<ServiceGuideData> Guides {
		get { return allGuides; }
	}

	public override void PreInit() {}

	public override void Startup() {
		_status = TManagerStatus.INITIALIZED;
	}

	public override void Shutdown() {
		_status = TManagerStatus.SHUTDOWN;
	}

	public override void OnAPIResponse(JSONObject json) {
		base.OnAPIResponse(json);

		// Each field is handled independently, so a response carrying only one of them keeps the
		// other list from an earlier response.
		if (json.HasField("guide_data")) {
			string guideString = json.GetField("guide_data").baseString;
			allGuides = JsonConvert.DeserializeObject<List<ServiceGuideData>>(guideString);

		}

		if (json.HasField("guide_category_data")) {
			string categoryString = json.GetField("guide_category_data").baseString;
			categories = JsonConvert.DeserializeObject<List<ServiceGuideCategoryData>>(categoryString);
		}
	}

	/// <summary>
	/// Builds a new list on each call, in loaded order; it is empty when no guide matches.
	/// </summary>
	public List<ServiceGuideData> GetGuidesForCategory(string categoryId) {
		List<ServiceGuideData> catGuides = new List<ServiceGuideData>();
		foreach (var guide in allGuides) {
			if (guide.category == categoryId) {
				catGuides.Add(guide);
			}
		}

		return catGuides;
	}





	public void OpenGuidePopupAndGoToID(string guideId) {
		
		GuidePopup popup = ResourcePopup.StaticLoadAndOpenPopup<GuidePopup>();
		if (popup) {
			// The popup is populated before scrolling; scrolling runs only when the ID matches a
			// loaded guide or category and is started on this manager, not on the popup.
			popup.Populate();
			var guide = allGuides.Find ((g) => g.id == guideId);
			if (guide || categories.Exists((c) => c.id == guideId)) {
				StartCoroutine(popup.ScrollToId(guideId));
			}
		}


	}

}
