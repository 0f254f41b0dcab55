/*
 * Holds research definitions, the user's research progress and research bonuses, all read from
 * server API responses. OnAPIResponse reads each field it finds into dictionaries keyed by ID.
 * When definitions arrive, it regroups them by category, and when progress or definitions arrive,
 * it rebuilds one DirectionalTree per category. It broadcasts UPDATED_DATA_RESEARCH only when user
 * progress changed. The lookup methods read those dictionaries and return null or 0 for unknown
 * keys, and the two research starters hand the request to ServerAPI in a coroutine.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DorvaDex.Data;
using UnityEngine;

public class ResearchManager : AbstractManager {
    /// <summary>
    /// Categories in the order they are first met while walking the definitions; this list is
    /// rebuilt together with _categorizedResearchables.
    /// </summary>
    protected List<ServiceWrapperData<string>> _researchCategories = new List<ServiceWrapperData<string>>();
    protected Dictionary<string, DirectionalTree> _researchTrees = new Dictionary<string, DirectionalTree>();
    protected Dictionary<int, ServiceUserResearchableData> _userResearchablesData = new Dictionary<int, ServiceUserResearchableData>();
    protected Dictionary<int, ServiceResearchableDefinition> _researchablesDefinition = new Dictionary<int, ServiceResearchableDefinition>();
    protected Dictionary<string, List<ServiceResearchableDefinition>> _categorizedResearchables = new Dictionary<string, List<ServiceResearchableDefinition>>();
    protected Dictionary<string, ServiceResearchBonusData> _userResearchBonusDict = new Dictionary<string, ServiceResearchBonusData>();

    public ReadOnlyCollection<ServiceWrapperData<string>> ResearchCategories {
        get { return _researchCategories.AsReadOnly(); }
    }
    /// <summary>
    /// Null until a response carries user_research_boost_data; each such response replaces it with
    /// a new read-only copy of the dictionary values.
    /// </summary>
    public ReadOnlyCollection<ServiceResearchBonusData> ResearchBonuses { get; private set; }

    public override void PreInit() {
    }

    public override void Startup() {
        _status = TManagerStatus.Started;
    }

    public override void Shutdown() {
        _status = TManagerStatus.Shutdown;
    }

    public override void OnAPIResponse(JSONObject json) {
        bool userDataChanged = false;
        bool repopulateResearchables = false;

        if (json.FieldValue("user_research_data", ref _userResearchablesData, userData => userData.ResearchID)) {
            userDataChanged = true;
            repopulateResearchables = true;
        }

        if (json.FieldValue("user_research_boost_data", ref _userResearchBonusDict, bonus => bonus.ID)) {
            ResearchBonuses = new List<ServiceResearchBonusData>(_userResearchBonusDict.Values).AsReadOnly();
        }

        // Definitions must be regrouped before the tree rebuild below, because the trees are built
        // from _categorizedResearchables.
        if (json.HasField("research_data")) {
            json.FieldValue("research_data", ref _researchablesDefinition, def => def.ResearchID);
            repopulateResearchables = true;
            RepopulateResearchCategories();
        }

        // Runs when either user progress or definitions arrived; Clear drops trees for categories
        // that no longer exist.
        if (repopulateResearchables == true) {
            _researchTrees.Clear();
            foreach (var category in _categorizedResearchables) {
                _researchTrees[category.Key] = new DirectionalTree(category.Value);
            }
        }

        // Only user progress triggers the broadcast; definitions or bonuses on their own do not.
        if (userDataChanged == true) {
            Messenger.Broadcast(MessengerEvents.UPDATED_DATA_RESEARCH);
        }
    }

    /// <summary>
    /// For example, definitions A in X, B in Y and C in X give the categories [X, Y], with X
    /// holding [A, C] and Y holding [B].
    /// </summary>
    private void RepopulateResearchCategories() {
        _categorizedResearchables.Clear();
        _researchCategories.Clear();
        foreach (var research in _researchablesDefinition.Values) {
            if (!_categorizedResearchables.ContainsKey(research.Category)) {
                _researchCategories.Add(new ServiceWrapperData<string>(research.Category));
                _categorizedResearchables.Add(research.Category, new List<ServiceResearchableDefinition>());
            }

            _categorizedResearchables[research.Category].Add(research);
        }
    }

    public ServiceUserResearchableData GetUserResearch(int researchID) {
        return _userResearchablesData.ContainsKey(researchID) ? _userResearchablesData[researchID] : null;
    }

    public ServiceResearchableDefinition GetResearchDef(int researchID) {
        return _researchablesDefinition.ContainsKey(researchID) ? _researchablesDefinition[researchID] : null;
    }

    public DirectionalTree GetResearchTree(string category) {
        return _researchTrees.ContainsKey(category) ? _researchTrees[category] : null;
    }

    public float GetResearchBonus(string modifierID) {
        return _userResearchBonusDict.ContainsKey(modifierID) ? _userResearchBonusDict[modifierID].Value : 0;
    }

    /// <summary>
    /// Returns true as soon as the coroutine starts, whatever the server answers; the outcome only
    /// reaches the callback.
    /// </summary>
    public bool StartResearch(int researchID, APICallback callback = null) {
        StartCoroutine(ServerAPI.StartResearch(researchID, false, callback));

        return true;
    }

    public bool InstantResearch(int researchID, APICallback callback = null) {
        StartCoroutine(ServerAPI.StartResearch(researchID, true, callback));

        return true;
    }
}

public class ServiceWrapperData<T> : DataObject {
    public T Value = default(T);

    public ServiceWrapperData() { }
    public ServiceWrapperData(T value) {
        Value = value;
    }
}
