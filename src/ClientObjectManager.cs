using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Names the scene objects that tutorial lines point at: a line's focus or wait key is looked up in
/// this table (set on the component) to get the hierarchy path GameObject.Find takes. A key that
/// is not in the table is taken as the path itself.
/// </summary>
public class ClientObjectManager : AbstractManager {
	[Serializable]
	public class ClientObject {
		public string Key;
		public string Path;
	}

	[SerializeField] private List<ClientObject> objects = new List<ClientObject>();

	public override void Startup() {
		_status = TManagerStatus.Started;
	}

	public override void Shutdown() {
		_status = TManagerStatus.Shutdown;
	}

	public string GetObjectPath(string key) {
		ClientObject entry = objects.Find(o => o != null && o.Key == key);
		return entry != null && !string.IsNullOrEmpty(entry.Path) ? entry.Path : key;
	}
}
