using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ProgressBar;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

/// <summary>
/// The scenes, built from the project's own classes as the engine's scene files would: 0 the
/// loading scene, 1 the game; or one of the SDK's test scenes.
/// </summary>
public static class Scenes
{
	public static readonly string[] testScenes = { "MentorTest", "MentorSimpleBatchTest", "CurrencySpammer" };

	/// <summary>Registers scenes 0 and 1 with the engine; the data files come from the output folder.</summary>
	public static void Register()
	{
		Resources.root = Path.Combine(AppContext.BaseDirectory, "Resources");
		Engine.scenes[0] = BuildLoading;
		Engine.scenes[1] = BuildGame;
	}

	public static void BuildLoading()
	{
		var loader = new GameObject("Loader").AddComponent<SceneLoader>();
		loader.scene = 1;
		loader.progressBar = new GameObject("ProgressBar").AddComponent<ProgressBarBehaviour>();
		loader.progressBar.transform.SetParent(loader.transform, false);
		loader.text = new GameObject("LoadingText").AddComponent<Text>();
		loader.text.transform.SetParent(loader.transform, false);
	}

	// The native plugins' settings asset, as the engine loads it from Resources.
	private class PluginSettings
	{
		public BillingSettings Billing;
		public GameServicesSettings GameServicesSettings;
	}

	public static void BuildGame()
	{
		var settings = JsonUtility.FromJson<PluginSettings>(Resources.Load<TextAsset>("NPSettings").text);
		NPSettings.Billing.Products = settings.Billing.Products;
		NPSettings.GameServicesSettings.LeaderboardIDCollection = settings.GameServicesSettings.LeaderboardIDCollection;
		NPSettings.GameServicesSettings.AchievementIDCollection = settings.GameServicesSettings.AchievementIDCollection;

		var system = new GameObject("System");
		// Start order: HighGUI and PlatformUtils set what GameController.Init uses.
		system.AddComponent<HighGUI>();
		system.AddComponent<PlatformUtils>();
		system.AddComponent<AudioSource>();
		system.AddComponent<AudioSource>();
		system.AddComponent<SoundManager>();
		GameController game = system.AddComponent<GameController>();

		var strains = new GameObject("Strains");
		for (int i = 0; i < game.busBars.Length; i++)
		{
			BusinessUI row = new GameObject("Row" + i).AddComponent<BusinessUI>();
			row.myIndex = i;
			row.transform.SetParent(strains.transform, false);
			// The locked panel shows the name and the first price until the strain is owned.
			row.locked = Child("locked", row.gameObject);
			row.nameLabel = Child("nameLabel", row.locked).AddComponent<Text>();
			row.buyTextLocked = Child("buyTextLocked", row.locked).AddComponent<Text>();
			// The unlocked panel holds the other texts and the bars, shown once the strain is owned.
			row.unlocked = Child("unlocked", row.gameObject);
			Children(row, row.unlocked, typeof(Text), typeof(ProgressBarBehaviour));
			game.busBars[i] = row;
		}

		game.upgradePrefab = Prefab<UpgradeItem>("UpgradeItem");
		game.upgradePuffPrefab = Prefab<UpgradePuffItem>("UpgradePuffItem");
		game.trimmerPrefab = Prefab<ManagerItem>("ManagerItem");
		game.unlocksPrefab = Prefab<UnlockItemDetail>("UnlockItemDetail");
		// An unlock entry is itself a button: a tap shows it in the details header.
		game.unlocksPrefab.AddComponent<Button>();

		// The dialogs hold their lists, as in the scene: closed at first, a list shows when its
		// dialog opens.
		HighGUI gui = system.GetComponent<HighGUI>();
		// Which dialog a confirm popup returns to: set at run time, None in the scene.
		Engine.leftNone.Add((typeof(HighGUI), nameof(HighGUI.showingModalConfirm)));
		// The small confirm dialog's No button closes it.
		gui.confirmSmall = Dialog("confirmSmall", system);
		Child("NoBtn", gui.confirmSmall).AddComponent<Button>().onClick.AddListener(gui.CloseConfirm);
		gui.managers = Dialog("managers", system);
		game.trimmerPanel = Child("trimmerPanel", gui.managers);
		gui.upgrades = Dialog("upgrades", system);
		game.upgradesPanel = Child("upgradesPanel", gui.upgrades);
		game.upgradesPuffPanel = Child("upgradesPuffPanel", gui.upgrades);
		gui.unlocks = Dialog("unlocks", system);
		game.unlocksMainPanel = Child("unlocksMainPanel", gui.unlocks);
		gui.stats = Dialog("stats", system);
		GameObject tabs = Child("Tabs", gui.stats);
		gui.stashTab = Child("StashTab", tabs);
		gui.statsTab = Child("StatsTab", tabs);
		gui.socialTab = Child("SocialTab", tabs);
		gui.helpTab = Child("HelpTab", tabs);
		// The loading overlay holds its bar and text: both hide with it once the game has loaded.
		game.businessPanel = Child("businessPanel", system);
		game.progressBarLoading = Child("progressBarLoading", game.businessPanel).AddComponent<ProgressBarBehaviour>();
		game.textLoading = Child("textLoading", game.businessPanel).AddComponent<Text>();
		// The events screen holds its tiles' texts: the GOS timer and the special event's tile.
		gui.eventsPanel = Dialog("eventsPanel", system);
		gui.eventCountdownTextGOS = Child("eventCountdownTextGOS", Child("TimerSection", Child("NextModule", gui.eventsPanel))).AddComponent<Text>();
		GameObject eventModule = Child("EventModule", Child("Panel", Child("Panel", gui.eventsPanel)));
		gui.eventCountdownTextSpecialEvent = Child("eventCountdownTextSpecialEvent", eventModule).AddComponent<Text>();
		for (int i = 0; i <= 10; i++)
		{
			UnlockItem item = new GameObject("Unlock" + i).AddComponent<UnlockItem>();
			item.index = i;
			item.transform.SetParent(game.unlocksMainPanel.transform, false);
		}
		game.unlocksPanel = Enumerable.Range(0, 11).Select(i =>
		{
			var panel = new GameObject("UnlocksPanel" + i, typeof(GridLayoutGroup));
			panel.SetActive(false);
			return panel;
		}).ToArray();

		// The welcome-back dialog sits where HighGUI looks its texts up by path.
		gui.welcomeback = Dialog("WelcomeBack", Child("Panels", new GameObject("Canvas")));
		GameObject bigPuff = Child("BigPuff", gui.welcomeback);
		Child("TotalWelcome", Child("AmtPanel", bigPuff)).AddComponent<Text>();
		Child("TotalWelcomeSuffix", bigPuff).AddComponent<Text>();
		Child("TimeAway", gui.welcomeback).AddComponent<Text>();

		foreach (FieldInfo f in typeof(GameController).GetFields().Where(f => f.FieldType == typeof(TextAsset)))
			f.SetValue(game, Resources.Load<TextAsset>(f.Name));

		foreach (FieldInfo f in typeof(GameController).GetFields().Where(f => f.FieldType == typeof(GameObject) && f.Name.Contains("Animation")))
		{
			var anim = new GameObject(f.Name, typeof(Image));
			TestAnimator animator = anim.AddComponent<TestAnimator>();
			// Missing art: blank frames.
			animator.sprites = Enumerable.Range(0, 4).Select(i => new Sprite()).ToArray();
			animator.secondsBetweenFrames = 0.05f;
			animator.loop = false;
			anim.SetActive(false);
			f.SetValue(game, anim);
		}

		// The special event's bong tap bar, with its buttons, bar, images and texts.
		game.USES_BONG_TAP_BAR = true;
		game.bongTapBar = new GameObject("BongTapBar");
		BongTimerUI bong = game.bongTapBar.AddComponent<BongTimerUI>();
		bong.gameController = game;
		Children(bong, game.bongTapBar, typeof(Button), typeof(ProgressBarBehaviour), typeof(GameObject), typeof(Text));
		game.bongTapBar.SetActive(false);
	}

	// Children named after the component's unset fields of the given types, as the scene holds
	// them: a GameObject field gets an image, the others their component.
	private static void Children(Component owner, GameObject parent, params Type[] types)
	{
		foreach (FieldInfo f in owner.GetType().GetFields().Where(f => types.Contains(f.FieldType) && f.GetValue(owner) == null))
		{
			GameObject child = Child(f.Name, parent);
			f.SetValue(owner, f.FieldType == typeof(GameObject) ? child.AddComponent<Image>().gameObject : child.AddComponent(f.FieldType));
		}
	}

	private static GameObject Dialog(string name, GameObject parent)
	{
		GameObject dialog = Child(name, parent);
		dialog.SetActive(false);
		return dialog;
	}

	private static GameObject Child(string name, GameObject parent)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	private static GameObject Prefab<T>(string name) where T : Component
	{
		var go = new GameObject(name);
		go.AddComponent<T>();
		go.AddComponent<Image>();
		return Engine.MakePrefab(go);
	}

	/// <summary>One of the SDK's test scenes: its component on an object of the same name.</summary>
	public static void BuildTestScene(string name)
	{
		Type type = typeof(GameController).Assembly.GetType(name);
		Engine.scenes[0] = () => new GameObject(name).AddComponent(type);
	}
}
