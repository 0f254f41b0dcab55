using DorvaDex.Data;
using UnityEngine;

/// <summary>
/// Base of every manager component on the Managers object. Managers calls PreInit on all of them,
/// then Startup, and waits until each reports a ready status; every server reply reaches
/// OnAPIResponse.
/// </summary>
public abstract class AbstractManager : MonoBehaviour {
	protected TManagerStatus _status = TManagerStatus.None;

	public TManagerStatus Status { get { return _status; } }

	public virtual void PreInit() {
	}

	public virtual void Startup() {
	}

	public virtual void Shutdown() {
	}

	public virtual void OnAPIResponse(JSONObject json) {
	}

	public virtual void AppendSaveData(JSONObject saveData) {
	}
}
