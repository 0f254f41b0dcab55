// Stand-in for the Kongregate publisher SDK's KongregateAPI (SDK not available here): it exists once a
// KongregateGameObject has woken, records analytics events in memory and opens no window.
using System.Collections.Generic;

public class KongregateAPI {
	static KongregateAPI s_api;

	public static KongregateAPI GetAPI() => s_api;

	internal static void Initialize() {
		s_api ??= new KongregateAPI();
	}

	public AnalyticsServices Analytics { get; } = new AnalyticsServices();

	public MobileServices Mobile { get; } = new MobileServices();

	/// <summary>One recorded analytics call: its name and a copy of its fields.</summary>
	public sealed class AnalyticsEvent {
		public string Name { get; }
		public Dictionary<string, object> Fields { get; }

		internal AnalyticsEvent(string name, Dictionary<string, object> fields) {
			Name = name;
			Fields = fields != null ? new Dictionary<string, object>(fields) : new Dictionary<string, object>();
		}
	}

	public sealed class AnalyticsServices {
		/// <summary>Every event in the order it was sent (stand-in only).</summary>
		public List<AnalyticsEvent> Events { get; } = new List<AnalyticsEvent>();

		public void AddEvent(string name, Dictionary<string, object> fields) {
			Events.Add(new AnalyticsEvent(name, fields));
		}

		public void StartPurchase(string productId, int quantity, Dictionary<string, object> fields) {
			var all = new Dictionary<string, object>(fields ?? new Dictionary<string, object>()) {
				["product_id"] = productId,
				["quantity"] = quantity
			};
			Events.Add(new AnalyticsEvent("start_purchase", all));
		}

		public void FinishPurchase(string result, string transactionId, Dictionary<string, object> fields) {
			var all = new Dictionary<string, object>(fields ?? new Dictionary<string, object>()) {
				["result"] = result,
				["transaction_id"] = transactionId
			};
			Events.Add(new AnalyticsEvent("finish_purchase", all));
		}
	}

	public sealed class MobileServices {
		/// <summary>The windows asked for (stand-in only); none is shown.</summary>
		public List<string> OpenedWindows { get; } = new List<string>();

		public void OpenKongregateWindow(string target) {
			OpenedWindows.Add(target);
		}
	}
}
