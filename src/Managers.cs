using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The component on the "Managers" object of the first scene, which holds every manager component
/// (on itself or on its children) and survives scene changes. Start runs PreInit on every manager,
/// then Startup, then reports INIT_PROGRESS (percent of managers ready) until all are ready and
/// broadcasts MANAGERS_BECAME_READY once. The static accessors find their manager on first use, so
/// they work before this object has woken.
/// </summary>
public class Managers : AbstractManagers {
	public const string INIT_PROGRESS = "INIT_PROGRESS";

	private static readonly Dictionary<Type, AbstractManager> cache = new Dictionary<Type, AbstractManager>();
	private static string firstSceneName;

	public static CardsManager Card { get { return Get<CardsManager>(); } }
	public static HideoutManager Hideout { get { return Get<HideoutManager>(); } }
	public static ScreenManager Display { get { return Get<ScreenManager>(); } }
	public static InventoryManager Inventory { get { return Get<InventoryManager>(); } }
	public static VehicleManager Vehicle { get { return Get<VehicleManager>(); } }
	public static TaskManager Task { get { return Get<TaskManager>(); } }
	public static ChampionManager Champion { get { return Get<ChampionManager>(); } }
	public static UserManager User { get { return Get<UserManager>(); } }
	public static ChatManager Chat { get { return Get<ChatManager>(); } }
	public static GuildManager Guild { get { return Get<GuildManager>(); } }
	public static ResearchManager Research { get { return Get<ResearchManager>(); } }
	public static PerformanceManager Performance { get { return Get<PerformanceManager>(); } }
	public static QuestManager Quests { get { return Get<QuestManager>(); } }
	public static StoreManager Store { get { return Get<StoreManager>(); } }
	public static KitchenManager Kitchen { get { return Get<KitchenManager>(); } }
	public static AutoRunManager AutoRun { get { return Get<AutoRunManager>(); } }
	public static GoToManager GoTo { get { return Get<GoToManager>(); } }
	public static GuideManager Guide { get { return Get<GuideManager>(); } }
	public static TutorialManager Tutorial { get { return Get<TutorialManager>(); } }
	public static AudioManager Audio { get { return Get<AudioManager>(); } }
	public static MissionManager Missions { get { return Get<MissionManager>(); } }
	public static DeckManager Deck { get { return Get<DeckManager>(); } }
	public static RiftMapManager RiftMap { get { return Get<RiftMapManager>(); } }
	public static CombatManager Combat { get { return Get<CombatManager>(); } }
	public static MapManager Map { get { return Get<MapManager>(); } }
	public static ArenaManager Arena { get { return Get<ArenaManager>(); } }
	public static MailboxManager Mailbox { get { return Get<MailboxManager>(); } }
	public static SafesManager Safes { get { return Get<SafesManager>(); } }
	public static AuthenticationManager Authentication { get { return Get<AuthenticationManager>(); } }
	public static PurchaseManager Purchase { get { return Get<PurchaseManager>(); } }
	public static LeaderboardsManager Leaderboards { get { return Get<LeaderboardsManager>(); } }
	public static ClientObjectManager ClientObject { get { return Get<ClientObjectManager>(); } }

	/// <summary>
	/// The manager component of type T: on the Managers object or its children, else anywhere in
	/// the scene, else the last one found; null when there has been none.
	/// </summary>
	protected static T Get<T>() where T : AbstractManager {
		AbstractManager cached;
		if (cache.TryGetValue(typeof(T), out cached) && cached != null) {
			return (T)cached;
		}
		AbstractManagers owner = Instance;
		T found = owner != null ? owner.GetComponentInChildren<T>(true) : null;
		if (found == null) {
			found = FindObjectOfType<T>();
		}
		if (found != null) {
			cache[typeof(T)] = found;
		}
		// Until new managers wake after a restart, the destroyed one still answers, as a reference kept
		// to it would in Unity (the old scene's objects reach it as they are disabled).
		return found ?? (T)cached;
	}

	protected virtual void Awake() {
		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		restarting = false;
		cache.Clear();
		if (firstSceneName == null && SceneManager.sceneCount > 0) {
			firstSceneName = SceneManager.GetSceneAt(0).name;
		}
		RegisterManagers();
		DontDestroyOnLoad(gameObject);
	}

	protected virtual void Start() {
		if (instance != this) {
			return;
		}
		List<AbstractManager> managers = new List<AbstractManager>(RegisteredManagers);
		foreach (AbstractManager manager in managers) {
			Run(manager, "PreInit", manager.PreInit);
		}
		foreach (AbstractManager manager in managers) {
			Run(manager, "Startup", manager.Startup);
		}
		StartCoroutine(WaitForManagers());
	}

	private IEnumerator WaitForManagers() {
		int lastReady = -1;
		while (true) {
			int total = RegisteredManagers.Count;
			int ready = CountReady();
			if (ready != lastReady) {
				lastReady = ready;
				Messenger<int>.Broadcast(INIT_PROGRESS, total == 0 ? 100 : ready * 100 / total);
			}
			if (ready == total) {
				break;
			}
			yield return null;
		}
		Messenger.Broadcast(Messenger.MANAGERS_BECAME_READY);
	}

	private static void Run(AbstractManager manager, string step, Action action) {
		try {
			action();
		} catch (Exception e) {
			Debug.LogError(manager.GetType().Name + "." + step + " failed: " + e);
		}
	}

	/// <summary>
	/// Restarts the game from the first scene, e.g. after a new server version or an account
	/// deletion. Requests made while a restart is already under way are ignored.
	/// </summary>
	public static void RestartGame() {
		if (restarting) {
			return;
		}
		ForceRestartGame();
	}

	/// <summary>
	/// Shuts every manager down, drops the Managers object and the start-up object, and loads the
	/// first scene again, which builds a fresh Managers object.
	/// </summary>
	public static void ForceRestartGame() {
		restarting = true;
		AbstractManagers current = instance;
		if (current != null) {
			foreach (AbstractManager manager in new List<AbstractManager>(RegisteredManagers)) {
				if (manager != null) {
					Run(manager, "Shutdown", manager.Shutdown);
				}
			}
			current.StopAllCoroutines();
			RegisteredManagers.Clear();
			Destroy(current.gameObject);
		}
		foreach (Startup startup in FindObjectsOfType<Startup>()) {
			Destroy(startup.gameObject);
		}
		instance = null;
		SceneManager.LoadScene(firstSceneName ?? SceneManager.GetSceneAt(0).name);
	}
}
