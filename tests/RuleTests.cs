/*
 * Checks the rules beneath the jobs with the same scene helpers: how a level 1 grid closes up
 * after cubes are cleared, and what each buster clears. It also covers shop prices and caps, lives
 * refills, profile storage and camera limits. Level 1 cubes are named i = column + 4 × row + 16 ×
 * layer, with row 0 at the bottom and layer 0 at the front.
 */
using System;
using System.Linq;
using Soomla.Store;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on: clearing, busters, shop, lives, profile and camera.
/// </summary>
public class RuleTests : GameTest
{
	[Fact]
	public void ClearedCubesLetTheCubesAboveFall()
	{
		FirstStart();
		Load(1);
		// Column 0 of the front layer, from the bottom: 0 and 4 match, while 8 and 12 have colours
		// 6 and 5. Clearing the pair drops 8 into name 0 and 12 into name 4, leaving name 8
		// unused.
		Paint(i => i == 0 || i == 4 ? 0 : i == 8 ? 6 : i == 12 ? 5 : Checker(i));
		Tap(0);
		Assert.Equal(new[] { Colours[6], Colours[5] }, new[] { TagOf(0), TagOf(4) });
		Assert.DoesNotContain(8, Names());
		Assert.Equal("score: 2", game.lblScore.text);
	}

	[Fact]
	public void AnEmptiedColumnIsClosedFromTheRight()
	{
		FirstStart();
		Load(1);
		// The whole front-left column (0, 4, 8, 12) is one colour. Once it is gone, bottom-row
		// cubes 1 and 3 shift one column left into names 0 and 2.
		Paint(i => i % 16 % 4 == 0 && i < 16 ? 0 : i == 1 ? 6 : i == 3 ? 5 : Checker(i));
		Tap(0);
		Assert.Equal(new[] { Colours[6], Colours[5] }, new[] { TagOf(0), TagOf(2) });
		Assert.DoesNotContain(3, Names());
	}

	[Fact]
	public void AnEmptiedLayerBringsTheLayersBehindItForward()
	{
		FirstStart();
		Load(1);
		// Cube 0 touches all of layer 1 through cube 16 behind it, so one tap clears 17 cubes.
		// Layer 2 then moves forward to names 16 to 31, so cube 32 becomes 16.
		Paint(i => i == 0 || (i >= 16 && i < 32) ? 0 : i == 32 ? 6 : Checker(i));
		Assert.Equal(17, Cleared(() => Tap(0)).Length);
		Assert.Equal(Colours[6], TagOf(16));
		Assert.True(Names().Max() < 32);
		Assert.Equal("score: 139", game.lblScore.text);
	}

	[Fact]
	public void AnEmptiedFrontLayerBringsTheLayersBehindItForward()
	{
		FirstStart();
		Load(1);
		// Clearing the whole front layer renames the 32 remaining cubes 0 to 31 and moves them to
		// z 0.
		Paint(i => i < 16 ? 0 : Checker(i));
		Tap(0);
		Assert.Equal(Enumerable.Range(0, 32), Names().OrderBy(n => n));
		Assert.Equal(0, scene.Cubes.Min(c => c.transform.position.z));
	}

	[Fact]
	public void StarsLightAtTheScoreBarThresholds()
	{
		FirstStart();
		Load(1);
		// Cubes 0 to 33 share one colour and clear together for 555 points, still short of the
		// first star. One more tap on the remaining colour reaches it.
		Paint(i => i < 34 ? 0 : 1);
		Tap(0);
		Assert.Equal("score: 555", game.lblScore.text);
		Assert.False(game.star1.enabled);
		Tap(2);
		Assert.True(game.star1.enabled && !game.star2.enabled);
	}

	[Theory]
	[InlineData(Specials.Block, new[] { 29 })]
	[InlineData(Specials.Column, new[] { 17, 21, 25, 29 })]
	[InlineData(Specials.Row, new[] { 28, 29, 30, 31 })]
	[InlineData(Specials.Group, new[] { 25, 28, 29, 30, 45 })]
	[InlineData(Specials.Layer, new[] { 12, 14, 15, 28, 29, 30, 31, 44, 45, 46, 47 })]
	[InlineData(Specials.Slice, new[] { 1, 17, 21, 25, 29, 33, 37, 41, 45 })]
	[InlineData(Specials.Color, null)]
	public void BusterClearsItsShapeAroundABackLayerCube(Specials special, int[] shape)
	{
		FirstStart();
		Load(1);
		// Tapping 9 clears column 5, 9, 13, so cube 29 (column 1, row 3, layer 1) loses its front
		// neighbour and every expected shape lacks 13. Column is column 1 of layer 1, Row is row 3
		// of layer 1, and Group is 29 with neighbours 25, 28, 30 and 45. Layer is row 3 in every
		// layer, and Slice is column 1 in every layer.
		Paint(i => i == 5 || i == 9 || i == 13 ? 0 : i == 46 || i == 47 ? 5 : Checker(i));
		Tap(9);
		Assert.DoesNotContain(13, Names());
		// Color has no fixed shape, so it expects every cube that shares cube 29's colour.
		shape = shape ?? scene.Cubes.Where(c => c.tag == TagOf(29)).Select(c => int.Parse(c.name)).OrderBy(n => n).ToArray();
		game.SetSpecialIndex((int)special);
		Assert.Equal(shape, Cleared(() => Tap(29)));
	}

	[Fact]
	public void BigGroupOnTheBottomRowSkipsTheRowBelowIt()
	{
		FirstStart();
		Load(1);
		Paint(Checker);
		game.SetSpecialIndex((int)Specials.BigG);
		// Cube 1 is on the bottom row, so the 13 expected cubes lie only at and above it.
		// Afterwards the names must stay non-negative and unique.
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 9, 16, 17, 18, 21, 33 }, Cleared(() => Tap(1)));
		Assert.True(Names().All(n => n >= 0));
		Assert.Equal(Names().Count(), Names().Distinct().Count());
	}

	[Fact]
	public void ShuffleKeepsTheColoursThatWereLeft()
	{
		FirstStart();
		Load(1);
		Paint(i => 4 + i % 2);
		// Index 9 shuffles at once and spends one of its 3 charges. The colours 4 and 5 that were
		// painted are the only ones left.
		game.SetSpecialIndex(9);
		Assert.Equal(2, player.PowerUp9);
		Assert.All(scene.Cubes, c => Assert.Contains(c.tag, new[] { Colours[4], Colours[5] }));
	}

	[Fact]
	public void EachChargeCostsItsPriceTimesTheOption()
	{
		FirstStart();
		for (int index = 1; index <= 10; index++)
		{
			player.CoinCount = 1000;
			game.OpenPurchasePanel(index);
			// Every offer is bought at option 3, and the price text read before buying must equal
			// the coins spent. This adds 12 charges each to power-ups 1 (6 to 18) and 9 (3 to 15).
			game.PurchaseButtonClick(3);
			string text = game.purchaseField.text;
			game.BuySelectedItem();
			Assert.EndsWith("= " + (1000 - player.CoinCount) + " coins", text);
		}
		Assert.Equal(new[] { 18, 15 }, new[] { player.PowerUp1, player.PowerUp9 });
	}

	[Fact]
	public void TooFewCoinsOpenTheCoinPacks()
	{
		FirstStart();
		game.OpenPurchasePanel(8);
		// Option 4 of offer 8 is not bought with 50 coins: the panel switches to the coin packs
		// and coins stay at 50.
		game.PurchaseButtonClick(4);
		game.BuySelectedItem();
		Assert.True(Shown(PanelType.Purchase));
		Assert.Equal("coins x 50 = $0.99", game.optionsText[0].text);
		Assert.Equal(50, player.CoinCount);
	}

	[Fact]
	public void BoughtLivesAreCappedAndRestartTheLoadedLevel()
	{
		FirstStart();
		player.LivesCount = 3;
		Restart();
		Load(1);
		GameObject[] before = scene.Cubes;
		game.OpenPurchasePanel(10);
		// Lives stop at 5 for 10 coins (50 to 40). The loaded level is rebuilt as 48 new cubes,
		// none of them the old objects.
		game.PurchaseButtonClick(4);
		game.BuySelectedItem();
		Assert.Equal(new[] { "5", "40" }, new[] { game.lives.text, game.coins.text });
		Assert.Equal(48, scene.Cubes.Length);
		Assert.Empty(before.Intersect(scene.Cubes));
		Assert.False(Shown(PanelType.Purchase));
	}

	[Fact]
	public void PaidCoinPackIsCreditedAndARefundTakesItBack()
	{
		FirstStart();
		// With the market paying, pack option 1 adds 100 coins to both counts. The refund event
		// for that pack then takes them back.
		SoomlaStore.MarketPays = true;
		game.OpenPurchasePanel(11);
		game.PurchaseButtonClick(1);
		game.BuySelectedItem();
		Assert.Equal(new[] { "150", "150" }, new[] { game.coins.text, StoreInventory.GetItemBalance(Coin).ToString() });
		StoreEvents.OnMarketRefund(GameAssets.HUND_COIN_PACK);
		Assert.Equal(new[] { 50, 50 }, new[] { player.CoinCount, StoreInventory.GetItemBalance(Coin) });
		StoreEvents.OnUnexpectedErrorInStore(string.Empty);
		Assert.Equal("Something went wrong.\n Try Again Later.", spawnBlocks.errorMsg);
	}

	[Theory]
	[InlineData(10, 600, 2, 3)]
	[InlineData(2 * 24 * 60, 1800, 1, 5)]
	public void ReturningStartRefillsLivesForTheTimeAway(int minutesAway, int secondsLeft, int lives, int refilled)
	{
		FirstStart();
		player.LivesCount = lives;
		player.TimeTillDone = secondsLeft;
		player.LifeTimer = DateTime.Now.AddMinutes(-minutesAway);
		Restart();
		scene.Run(1);
		Assert.Equal(refilled.ToString(), game.lives.text);
	}

	[Fact]
	public void NewPlayerKeepsTheStoreAndProfileCoinsEqual()
	{
		// Coins already in the store are kept: 46 plus the new profile's 50 gives 96 in both.
		StoreInventory.GiveItem(Coin, 46);
		FirstStart();
		Assert.Equal(new[] { 96, 96 }, new[] { player.CoinCount, StoreInventory.GetItemBalance(Coin) });
	}

	[Fact]
	public void ProfileIsSavedAndLevelSlotsAreKeptByIndex()
	{
		player.CreateNewPlayerPrefs("ann");
		// Level and high score are kept per slot index, so slot 7 writes level7 and highScore7.
		// Slot 112 is out of range: setting it throws and writes no key.
		player.index = 7;
		player.Level = 2;
		player.HighScore = 900;
		PlayerPrefs.Flush();
		ReloadPrefs();
		Assert.Equal(new[] { 2, 900, 50, 3 }, new[] { PlayerPrefs.GetInt("level7"), PlayerPrefs.GetInt("highScore7"), player.CoinCount, player.PowerUp8 });
		player.index = 112;
		Assert.Throws<IndexOutOfRangeException>(() => player.Level = 1);
		Assert.False(PlayerPrefs.HasKey("level112"));
	}

	/// <summary>
	/// Closes any tutorial and paints one colour so a single tap clears everything and wins. It
	/// then waits long enough for the options panel to appear.
	/// </summary>
	private void WinLevel(int slot)
	{
		Load(slot);
		game.CloseInfoPanel();
		Paint(i => 0);
		Tap(0);
		scene.Run(5);
	}

	[Fact]
	public void WinBonusIsForTheWinningClearOnly()
	{
		FirstStart();
		WinLevel(1);
		game.RestartNewGameOrQuit(true);
		game.CloseInfoPanel();
		// The single-block buster scores 1 on level 2, so the previous win's bonus is not carried
		// over.
		game.SetSpecialIndex(1);
		Tap(0);
		Assert.Equal("score: 1", game.lblScore.text);
	}

	[Fact]
	public void RestartAfterReplayingAnOlderLevelGoesToTheMenu()
	{
		FirstStart();
		// Winning level 1 while level 3 is already unlocked makes restart go to the menu instead
		// of the next level.
		player.LastLevel = 3;
		Restart();
		WinLevel(1);
		game.RestartNewGameOrQuit(true);
		Assert.True(Shown(PanelType.Intro) && Shown(PanelType.MainMenu));
		Assert.Empty(scene.Cubes);
	}

	[Fact]
	public void WinningTheLastLevelStaysOnTheLastPage()
	{
		FirstStart();
		// Winning slot 16 with level 112 as both current and last must raise no engine exception.
		// After a restart, the level menu must still show the page starting at 97.
		player.CurrentLevel = 112;
		player.LastLevel = 112;
		Restart();
		WinLevel(16);
		Assert.Empty(Engine.exceptions);
		Assert.True(Shown(PanelType.Options));
		Restart();
		Assert.Empty(Engine.exceptions);
		Assert.Equal("level 97", game.buttonTexts[0].text);
	}

	[Fact]
	public void CameraHeightAndZoomStayWithinBounds()
	{
		FirstStart();
		Load(1);
		// After ten seconds moving up and zooming out, the height stops between 25 and 26.1 and
		// the field of view at 150. The reverse stops between −34.2 and −33 and at 25.
		game.leftJoystick.JoystickAxis = new Vector2(0, 1);
		game.rightJoystick.JoystickAxis = new Vector2(0, -1);
		scene.Run(10);
		Assert.InRange(Camera.main.transform.position.y, 25, 26.1f);
		Assert.Equal(150, Camera.main.fieldOfView);
		game.leftJoystick.JoystickAxis = new Vector2(0, -1);
		game.rightJoystick.JoystickAxis = new Vector2(0, 1);
		scene.Run(20);
		Assert.InRange(Camera.main.transform.position.y, -34.2f, -33);
		Assert.Equal(25, Camera.main.fieldOfView);
	}
}
