using System;
using System.IO;
using System.Reflection;
using Soomla.Store;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets its own saved-data file, a store with no handlers and no coins, and a new scene.
/// </summary>
public abstract class GameTest : IDisposable
{
	private readonly string folder = Directory.CreateTempSubdirectory().FullName;
	private int prefsFile;

	protected GameTest()
	{
		ReloadPrefs();
		foreach (FieldInfo field in typeof(StoreEvents).GetFields())
		{
			field.SetValue(null, null);
		}
		StoreInventory.TakeItem(GameAssets.COIN_CURRENCY_ITEM_ID, StoreInventory.GetItemBalance(GameAssets.COIN_CURRENCY_ITEM_ID));
		SoomlaStore.MarketPays = false;
		spawnBlocks.errorMsg = "Status:";
	}

	/// <summary>
	/// Copies the saved file to a new path, so that the next read comes from the file, as in a
	/// new run of the game.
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

	public void Dispose()
	{
		Directory.Delete(folder, true);
	}
}
