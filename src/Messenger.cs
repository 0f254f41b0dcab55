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

	/// <summary>Adds the handler to the event's listeners in the table of one argument-type set.</summary>
	internal static void Add<D>(Dictionary<string, D> table, string eventType, D handler) where D : Delegate {
		D current;
		table.TryGetValue(eventType, out current);
		table[eventType] = (D)Delegate.Combine(current, handler);
	}

	/// <summary>Removes the handler; an event left with no listener is forgotten.</summary>
	internal static void Remove<D>(Dictionary<string, D> table, string eventType, D handler) where D : Delegate {
		D current;
		if (!table.TryGetValue(eventType, out current)) {
			return;
		}
		current = (D)Delegate.Remove(current, handler);
		if (current == null) {
			table.Remove(eventType);
		} else {
			table[eventType] = current;
		}
	}

	public static void Cleanup() {
		eventTable.Clear();
		foreach (Action clear in tableCleaners) {
			clear();
		}
	}

	public static void AddListener(string eventType, Action handler) {
		Messenger.Add(eventTable, eventType, handler);
	}

	public static void RemoveListener(string eventType, Action handler) {
		Messenger.Remove(eventTable, eventType, handler);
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
		Messenger.Add(eventTable, eventType, handler);
	}

	public static void RemoveListener(string eventType, Action<T> handler) {
		Messenger.Remove(eventTable, eventType, handler);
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
		Messenger.Add(eventTable, eventType, handler);
	}

	public static void RemoveListener(string eventType, Action<T, U> handler) {
		Messenger.Remove(eventTable, eventType, handler);
	}

	public static void Broadcast(string eventType, T arg1, U arg2) {
		Action<T, U> current;
		if (eventTable.TryGetValue(eventType, out current)) {
			current(arg1, arg2);
		}
	}
}
