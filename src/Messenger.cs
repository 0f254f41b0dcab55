using System;
using System.Collections.Generic;

/// <summary>
/// Event bus keyed by event name. Listeners are kept per event name and per argument types, called
/// in the order they were added. Broadcasting an event nobody listens to, and removing a listener
/// that was never added, do nothing. A broadcast calls the listeners registered when it started,
/// so a listener may add or remove listeners while it runs. Cleanup forgets every listener of
/// every argument type (a fresh game in the same process).
/// </summary>
public static class Messenger {
	public const string MANAGERS_BECAME_READY = "MANAGERS_BECAME_READY";
	public const string ASSET_LOADING_PROGRESS = GameEvent.ASSET_LOADING_PROGRESS;

	private static readonly Dictionary<string, Action> eventTable = new Dictionary<string, Action>();
	private static readonly List<Action> tableCleaners = new List<Action>();

	internal static void RegisterTable(Action clear) {
		tableCleaners.Add(clear);
	}

	public static void Cleanup() {
		eventTable.Clear();
		foreach (Action clear in tableCleaners) {
			clear();
		}
	}

	public static void AddListener(string eventType, Action handler) {
		Action current;
		eventTable.TryGetValue(eventType, out current);
		eventTable[eventType] = current + handler;
	}

	public static void RemoveListener(string eventType, Action handler) {
		Action current;
		if (!eventTable.TryGetValue(eventType, out current)) {
			return;
		}
		current -= handler;
		if (current == null) {
			eventTable.Remove(eventType);
		} else {
			eventTable[eventType] = current;
		}
	}

	public static void Broadcast(string eventType) {
		Action current;
		if (eventTable.TryGetValue(eventType, out current)) {
			current();
		}
	}
}

/// <summary>
/// Event bus for events that carry one argument; see Messenger.
/// </summary>
public static class Messenger<T> {
	private static readonly Dictionary<string, Action<T>> eventTable = new Dictionary<string, Action<T>>();

	static Messenger() {
		Messenger.RegisterTable(eventTable.Clear);
	}

	public static void AddListener(string eventType, Action<T> handler) {
		Action<T> current;
		eventTable.TryGetValue(eventType, out current);
		eventTable[eventType] = current + handler;
	}

	public static void RemoveListener(string eventType, Action<T> handler) {
		Action<T> current;
		if (!eventTable.TryGetValue(eventType, out current)) {
			return;
		}
		current -= handler;
		if (current == null) {
			eventTable.Remove(eventType);
		} else {
			eventTable[eventType] = current;
		}
	}

	public static void Broadcast(string eventType, T arg) {
		Action<T> current;
		if (eventTable.TryGetValue(eventType, out current)) {
			current(arg);
		}
	}
}

/// <summary>
/// Event bus for events that carry two arguments; see Messenger.
/// </summary>
public static class Messenger<T, U> {
	private static readonly Dictionary<string, Action<T, U>> eventTable = new Dictionary<string, Action<T, U>>();

	static Messenger() {
		Messenger.RegisterTable(eventTable.Clear);
	}

	public static void AddListener(string eventType, Action<T, U> handler) {
		Action<T, U> current;
		eventTable.TryGetValue(eventType, out current);
		eventTable[eventType] = current + handler;
	}

	public static void RemoveListener(string eventType, Action<T, U> handler) {
		Action<T, U> current;
		if (!eventTable.TryGetValue(eventType, out current)) {
			return;
		}
		current -= handler;
		if (current == null) {
			eventTable.Remove(eventType);
		} else {
			eventTable[eventType] = current;
		}
	}

	public static void Broadcast(string eventType, T arg1, U arg2) {
		Action<T, U> current;
		if (eventTable.TryGetValue(eventType, out current)) {
			current(arg1, arg2);
		}
	}
}
