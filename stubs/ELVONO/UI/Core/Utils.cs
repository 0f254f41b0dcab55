// Stand-in for the ELVONO chat SDK's UI helpers (ELVONO.UI.Core.Utils; SDK not available here).
using System;
using ELVONO.Actions;
using UnityEngine;

namespace ELVONO.UI.Core {
	public static class Utils {
		private static readonly Color[] nickColors = {
			new Color(1f, 0.53f, 0.54f), new Color(0.12f, 0.89f, 0.92f), new Color(0.84f, 0.69f, 0.57f),
			new Color(0.6f, 1f, 0.4f), new Color(1f, 0.8f, 0.3f), new Color(0.75f, 0.55f, 1f),
		};

		/// <summary>Local time of a timestamp in milliseconds since 1970 (UTC); now when it can't be read.</summary>
		public static DateTime GetDateTimeToUnixTime(string unixTimeStamp) {
			long milliseconds;
			if (!long.TryParse(unixTimeStamp, out milliseconds)) {
				return DateTime.Now;
			}
			return DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).LocalDateTime;
		}

		/// <summary>True when the shown text holds Arabic script.</summary>
		public static bool ShouldFixRTLMessage(IFIZZChatMessageAction action) {
			string text = action == null ? null : action.GetActiveMessage();
			if (text == null) {
				return false;
			}
			foreach (char c in text) {
				if ((c >= '\u0600' && c <= '\u06FF') || (c >= '\u0750' && c <= '\u077F') || (c >= '\uFB50' && c <= '\uFEFF')) {
					return true;
				}
			}
			return false;
		}

		/// <summary>A colour picked from the user id, the same for a user every time.</summary>
		public static Color GetUserNickColor(string userId) {
			int hash = 0;
			foreach (char c in userId ?? string.Empty) {
				hash = unchecked(hash * 31 + c);
			}
			return nickColors[(hash & int.MaxValue) % nickColors.Length];
		}
	}
}
