using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ProgressBar;
using UnityEngine;
using UnityEngine.UI;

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

	public static void BuildGame()
	{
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
			game.busBars[i] = row;
		}

		game.upgradePrefab = Prefab<UpgradeItem>("UpgradeItem");
		game.upgradePuffPrefab = Prefab<UpgradePuffItem>("UpgradePuffItem");
		game.trimmerPrefab = Prefab<ManagerItem>("ManagerItem");
		game.unlocksPrefab = Prefab<UnlockItemDetail>("UnlockItemDetail");

		game.unlocksMainPanel = new GameObject("UnlocksMainPanel");
		game.unlocksMainPanel.SetActive(false);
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

		game.bongTapBar = new GameObject("BongTapBar", typeof(BongTimerUI));
		game.bongTapBar.SetActive(false);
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
