// Stand-in for the Kongregate publisher SDK's KongregateGameObject (SDK not available here): the SDK's hook in
// the scene; waking it makes KongregateAPI.GetAPI() available. Its account button opens nothing.
using UnityEngine;

public class KongregateGameObject : MonoBehaviour {
	void Awake() {
		KongregateAPI.Initialize();
	}

	public static void OnButtonSelected() {
		KongregateAPI.GetAPI()?.Mobile.OpenKongregateWindow("account");
	}
}
