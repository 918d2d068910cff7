using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Soomla.Store;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets its own saved-data file and an empty store, and plays the host's scene.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected static readonly string[] Colours = { "red_block0", "green_block1", "blue_block2", "yellow_block3", "purple_block4", "orange_block5", "pinq_block6" };
	protected const string Coin = GameAssets.COIN_CURRENCY_ITEM_ID;
	private readonly string folder = Directory.CreateTempSubdirectory().FullName;
	private int prefsFile;
	protected readonly PlayerPreferences player = new PlayerPreferences();
	protected Scene scene;
	protected spawnBlocks game;

	protected GameTest()
	{
		ReloadPrefs();
		StoreInventory.TakeItem(Coin, StoreInventory.GetItemBalance(Coin));
		SoomlaStore.MarketPays = false;
		spawnBlocks.errorMsg = "Status:";
	}

	/// <summary>
	/// Moves to a copy of the saved file, so the next read comes from the file, as in a new run.
	/// </summary>
	protected void ReloadPrefs()
	{
		string old = Path.Combine(folder, prefsFile + ".json");
		string next = Path.Combine(folder, ++prefsFile + ".json");
		if (File.Exists(old))
		{
			File.Copy(old, next);
		}
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", next);
	}

	protected void StartGame()
	{
		foreach (FieldInfo field in typeof(StoreEvents).GetFields())
		{
			field.SetValue(null, null);
		}
		scene = new Scene();
		game = scene.game;
		scene.Run(.1f);
	}

	/// <summary>
	/// A first start: the player types a name and presses load.
	/// </summary>
	protected void FirstStart()
	{
		StartGame();
		game.user.text = "ann";
		game.CloseLoadPanel(false);
		scene.Run(.1f);
	}

	/// <summary>
	/// Saves, and starts the game again from the saved profile.
	/// </summary>
	protected void Restart()
	{
		PlayerPrefs.Flush();
		ReloadPrefs();
		StartGame();
	}

	protected void Load(int slot)
	{
		game.TestAndLoadNewGame(slot);
		scene.Run(.3f);
	}

	protected void Tap(int cube)
	{
		scene.Run(.3f, scene.ScreenPointOf(cube));
	}

	protected bool Shown(PanelType panel)
	{
		return game.panels[(int)panel].activeSelf;
	}

	/// <summary>
	/// Gives each cube of the loaded grid a colour by its grid index.
	/// </summary>
	protected void Paint(Func<int, int> colourOf)
	{
		foreach (GameObject cube in scene.Cubes)
		{
			cube.tag = Colours[colourOf(int.Parse(cube.name))];
		}
	}

	/// <summary>
	/// Level 1's 4x4x3 grid with no two neighbours of one colour.
	/// </summary>
	protected static int Checker(int i)
	{
		return 2 + (i % 4 + i / 4 % 4 + i / 16) % 2;
	}

	protected IEnumerable<int> Names()
	{
		return scene.Cubes.Select(c => int.Parse(c.name));
	}

	protected string TagOf(int cube)
	{
		return scene.Cubes.Single(c => c.name == cube.ToString()).tag;
	}

	/// <summary>
	/// The grid indices, as they were before the action, of the cubes that it removed.
	/// </summary>
	protected int[] Cleared(Action action)
	{
		GameObject[] before = scene.Cubes;
		Dictionary<GameObject, int> names = before.ToDictionary(c => c, c => int.Parse(c.name));
		action();
		return before.Except(scene.Cubes).Select(c => names[c]).OrderBy(n => n).ToArray();
	}

	public void Dispose()
	{
		Directory.Delete(folder, true);
	}
}
