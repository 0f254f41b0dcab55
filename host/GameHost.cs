using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host {
	/// <summary>
	/// What the game's scenes and prefabs hold: the host declares them to the engine stand-in, as Unity's
	/// scene and prefab files would. Fields the scene data would fill and the blank fill can't (templates,
	/// links between objects of a scene) are set here.
	/// </summary>
	public static partial class GameHost {
		public const string FirstScene = "Main";

		static bool declared;

		/// <summary>The folder of the data files that ship with the game (data/ of the project, copied beside the program).</summary>
		public static readonly string DataFolder = Path.Combine(AppContext.BaseDirectory, "data");

		public static void Declare() {
			if (declared) {
				return;
			}
			declared = true;
			EngineLoop.DeclareScene(FirstScene, BuildFirstScene);
			EngineLoop.DeclareScene("SplashScreen", () => Root("Splash", typeof(Canvas), typeof(InitLoadingBar)));
			EngineLoop.DeclareScene("DialogueScene", BuildDialogueScene);
			EngineLoop.DeclareScene("IntroScene", BuildIntroScene);
			DeclarePopups();
			DeclareTextAsset("Localization", "localization.json");
			DeclareHideout();
			DeclareHideoutRooms();
			DeclareCards();
			DeclareMap();
			DeclareRift();
			DeclareCombat();
			DeclareStore();
			DeclareSocial();
			DeclareMeta();
		}

		// Each area of the game declares its scenes, prefabs and assets in its own file.
		static partial void DeclareHideout();
		static partial void DeclareHideoutRooms();
		static partial void DeclareCards();
		static partial void DeclareMap();
		static partial void DeclareRift();
		static partial void DeclareCombat();
		static partial void DeclareStore();
		static partial void DeclareSocial();
		static partial void DeclareMeta();

		/// <summary>A root object with the given components.</summary>
		public static GameObject Root(string name, params Type[] components) {
			GameObject go = new GameObject(name);
			foreach (Type type in components) {
				go.AddComponent(type);
			}
			return go;
		}

		/// <summary>
		/// A canvas of the game's screens: drawn by the scene's camera (ScreenManager.AttachCamerasToCanvases
		/// gives it), in front of which the engine keeps it.
		/// </summary>
		public static GameObject DrawnByCamera(GameObject canvas) {
			canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
			return canvas;
		}

		public static GameObject Child(GameObject parent, string name, params Type[] components) {
			GameObject go = Root(name, components);
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		/// <summary>The boot loads the dialogue scene once and the tutorials use it on every screen after: it is kept across loads.</summary>
		static void BuildDialogueScene() {
			GameObject dialogue = DrawnByCamera(Root("Dialogue", typeof(Canvas), typeof(DialogueController)));
			UnityAction<Scene, LoadSceneMode> keep = null;
			keep = (scene, mode) => {
				SceneManager.sceneLoaded -= keep;
				Object.DontDestroyOnLoad(dialogue);
			};
			SceneManager.sceneLoaded += keep;
		}

		static void BuildFirstScene() {
			List<Type> managers = GameTypes().Where(t => typeof(AbstractManager).IsAssignableFrom(t) && !t.IsAbstract).ToList();
			managers.Insert(0, typeof(Managers));
			managers.Add(typeof(DorvaDex.PopupManager));
			GameObject root = Root("Managers", managers.ToArray());
			EngineLoop.SetField(root.GetComponent<ChatManager>(), "usingChat", true);
			GameObject popupParent = DrawnByCamera(Child(root, "PopupCanvas", typeof(Canvas)));
			Startup startup = Root("Startup").AddComponent<Startup>();
			startup.GlobalManagers = root.GetComponent<Managers>();
			startup.PopupParent = popupParent.transform;
			Root("Main Camera", typeof(Camera));
			Root("EventSystem", typeof(EventSystem), typeof(SynapseInputModule));
			Child(root, "AssetSingleton", typeof(AssetSingleton));
			// The developer tools and the quality test live beside the managers, which outlast every scene.
			GameObject debug = DrawnByCamera(Child(root, "Debug Canvas", typeof(Canvas), typeof(DebugController)));
			DebugController tools = debug.GetComponent<DebugController>();
			GameObject login = Child(debug, "accountLogin");
			foreach (string field in new[] { "userIdField", "passwordField", "noteField" }) {
				EngineLoop.SetField(tools, field, Child(login, field, typeof(TMPro.TMP_InputField)).GetComponent<TMPro.TMP_InputField>());
			}
			EngineLoop.SetField(tools, "accountEnter", Child(login, "accountEnter", typeof(Button)).GetComponent<Button>());
			EngineLoop.SetField(tools, "previousUsers", Child(login, "previousUsers"));
			EngineLoop.SetField(tools, "accountLogin", login);
			login.SetActive(false);
			Child(root, "Quality", typeof(QualitySettingAdapter));
			DeclareChampionArt(root.GetComponent<ChampionManager>());
			DeclareCardArt(root.GetComponent<CardsManager>());
		}

		/// <summary>The champion's parts: blank models (missing art), the colour palettes.</summary>
		static void DeclareChampionArt(ChampionManager champion) {
			CharacterArtDefinition art = ScriptableObject.CreateInstance<CharacterArtDefinition>();
			art.Prefab = Template("Champion", typeof(ChampionVisual)).transform;
			champion.ChampionArtDef = art;
			champion.BodyPrefabs = new List<GameObject>();
			champion.HeadPrefabs = new List<GameObject>();
			champion.HairPrefabs = new List<GameObject>();
			champion.WeaponPrefabs = new List<GameObject>();
			for (int i = 1; i <= 3; i++) {
				GameObject body = Template("Body " + i, typeof(Animator));
				Child(body, "HeadPoint");
				Child(body, "WeaponPoint");
				champion.BodyPrefabs.Add(body);
				champion.HeadPrefabs.Add(Template("Head " + i, typeof(MeshRenderer)));
				champion.HairPrefabs.Add(Template("Hair " + i, typeof(MeshRenderer)));
				champion.WeaponPrefabs.Add(Template("Weapon " + i, typeof(MeshRenderer)));
			}
			Color[] palette = { Color.black, new Color(0.45f, 0.3f, 0.15f), new Color(0.9f, 0.75f, 0.5f), Color.blue, Color.green };
			champion.EyeColors = new List<Color>(palette);
			champion.HairColors = new List<Color>(palette);
			champion.SkinColors = new List<Color>(palette);
			champion.WeaponColors = new List<Color>(palette);
		}

		/// <summary>A character's art (missing art): a blank model with the given components, no skill effects.</summary>
		static CharacterArtDefinition CharacterArt(string name, string model, params Type[] components) {
			CharacterArtDefinition art = ScriptableObject.CreateInstance<CharacterArtDefinition>();
			art.name = name;
			art.Prefab = Template(model, components).transform;
			art.Skills = new List<CharacterArtDefinition.SkillVFX>();
			return art;
		}

		/// <summary>A prefab (not in any scene) with the given components: a model or a template the scene data would hold.</summary>
		public static GameObject Template(string name, params Type[] components) {
			string path = "Host/" + name;
			EngineLoop.DeclarePrefab(path, components);
			return Resources.Load<GameObject>(path);
		}

		static void BuildIntroScene() {
			GameObject root = Root("Intro", typeof(Canvas), typeof(IntroCutsceneController));
			Animator animator = Child(root, "animator", typeof(Animator)).GetComponent<Animator>();
			animator.runtimeAnimatorController = new RuntimeAnimatorController("start", "crystal", "kraken", "servants", "help", "end", "exit");
			EngineLoop.SetField(root.GetComponent<IntroCutsceneController>(), "animator", animator);
		}

		/// <summary>Every popup class (a component with a static ResourcePath) is the prefab of that name.</summary>
		static void DeclarePopups() {
			foreach (Type type in GameTypes()) {
				if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && PopupPath(type) != null) {
					DeclarePopup(type, null);
				}
			}
		}

		static string PopupPath(Type type) {
			PropertyInfo path = type.GetProperty("ResourcePath", BindingFlags.Public | BindingFlags.Static);
			string name = path == null ? null : path.GetValue(null) as string;
			return string.IsNullOrEmpty(name) ? null : name;
		}

		static void DeclarePopup(Type type, Action<Component> setup) {
			EngineLoop.DeclareAsset(PopupPath(type), () => {
				GameObject go = new GameObject(PopupPath(type), typeof(RectTransform));
				go.AddComponent<DorvaDex.SynapsePopup>();
				Component popup = go.AddComponent(type);
				if (setup != null) {
					setup(popup);
				}
				return go;
			});
		}

		/// <summary>Declares the popup's prefab with what its prefab data holds beyond the blank fill (list templates...).</summary>
		public static void Popup<T>(Action<T> setup) where T : Component {
			DeclarePopup(typeof(T), popup => setup((T)popup));
		}

		/// <summary>An active child of parent (the owner's own object by default) named after the owner's field, carrying T, set into that field.</summary>
		public static T Part<T>(Component owner, string field, Transform parent = null) where T : Component {
			GameObject go = Child((parent ?? owner.transform).gameObject, field, typeof(RectTransform));
			T part = go.GetComponent<T>() ?? go.AddComponent<T>();
			EngineLoop.SetField(owner, field, part);
			return part;
		}

		/// <summary>The element template of a list (DataList, DirectionalGrid): an inactive child with the element's components.</summary>
		public static GameObject ElementTemplate(Component list, params Type[] components) {
			GameObject go = new GameObject("template", typeof(RectTransform));
			go.transform.SetParent(list.transform, false);
			foreach (Type type in components) {
				go.AddComponent(type);
			}
			go.SetActive(false);
			EngineLoop.SetField(list, "template", go.transform);
			return go;
		}

		/// <summary>
		/// Gives the owner's DataList field a list whose element template carries the given components;
		/// returns the template, to set up its own fields.
		/// </summary>
		public static GameObject List(Component owner, string field, params Type[] element) {
			return ElementTemplate(Part<DataList>(owner, field), element);
		}

		/// <summary>
		/// Makes a list row (or any object) tappable: a Button (its own, or on a child of that name) whose click calls the
		/// method on the target, passing the row (its component of the given type, or its GameObject) or nothing.
		/// </summary>
		public static Button TapCalls(GameObject row, Component target, string method, Type argument, string child = null) {
			GameObject tapped = child == null ? row : Child(row, child, typeof(RectTransform));
			Button button = tapped.GetComponent<Button>() ?? tapped.AddComponent<Button>();
			if (argument == null) {
				button.onClick.AddPersistentListener(target, method, PersistentListenerMode.Void);
			} else {
				Object arg = argument == typeof(GameObject) ? row : (Object)row.GetComponent(argument);
				button.onClick.AddPersistentListener(target, method, PersistentListenerMode.Object, arg);
			}
			return button;
		}

		/// <summary>A cost panel: its requirement rows, the action button with its label, the finish-now group.</summary>
		public static void CostPanel(CostDetail cost) {
			List(cost, "costList", typeof(CostElement));
			Button action = Part<Button>(cost, "actionButton");
			action.onClick.AddPersistentListener(cost, "OnActionButtonPressed");
			Child(action.gameObject, "Label", typeof(RectTransform), typeof(SynTextMeshPro));
			GameObject finish = Child(cost.gameObject, "finishGroup", typeof(RectTransform));
			EngineLoop.SetField(cost, "finishGroup", finish);
			Part<Button>(cost, "finishButton", finish.transform).onClick.AddPersistentListener(cost, "OnFinishButtonPressed");
			Part<ItemElement>(cost, "finishCost", finish.transform);
		}

		/// <summary>A reference the scene data leaves empty (Unity's "None"/"Missing"): a destroyed object, which compares equal to null.</summary>
		public static T Missing<T>() where T : Component {
			GameObject go = new GameObject("Missing " + typeof(T).Name);
			T component = go.AddComponent<T>();
			Object.DestroyImmediate(go);
			return component;
		}

		public static void DeclareTextAsset(string path, string file) {
			EngineLoop.DeclareAsset(path, () => new TextAsset(File.ReadAllText(Path.Combine(DataFolder, file))));
		}

		static IEnumerable<Type> GameTypes() {
			return typeof(Managers).Assembly.GetTypes();
		}
	}
}
