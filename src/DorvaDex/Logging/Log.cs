using UnityEngine;

namespace DorvaDex.Logging
{
	/// <summary>
	/// Logging front end over the engine console.
	/// </summary>
	public static class Log {
		public static void Warning(string message) {
			Debug.LogWarning(message);
		}
	}
}
