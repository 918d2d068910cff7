/*
 * Plays each job of the game end to end through the base class's scene. Each test starts from a
 * fresh profile file and an empty coin balance, and most call FirstStart to enter the name "ann".
 * It then drives the game object's button handlers, taps and simulated seconds, and checks panels,
 * labels, the profile and the store. Values written through player become part of the saved file.
 * Restart flushes and copies that file, so a new scene reads those values the way a returning
 * player's game would.
 */
using System;
using System.Linq;
using Soomla.Store;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each job of the game, played through the host's scene.
/// </summary>
public class JobTests : GameTest
{
	[Fact]
	public void FirstStartCreatesTheProfile()
	{
		StartGame();
		Assert.True(Shown(PanelType.Load));
		Assert.False(Shown(PanelType.MainMenu));
		game.user.text = "ann";
		game.CloseLoadPanel(false);
		Assert.Equal("ann", player.UserName);
		// A new profile starts with 50 coins, 5 lives, 6, 3 and 3 charges of power-ups 1, 2 and 9,
		// and level 1. The store balance must equal the profile's coins, and it can only be
		// exactly 50 because the constructor emptied the store.
		Assert.Equal(new[] { 50, 5, 6, 3, 3, 1 }, new[] { player.CoinCount, player.LivesCount, player.PowerUp1, player.PowerUp2, player.PowerUp9, player.CurrentLevel });
		Assert.Equal(50, StoreInventory.GetItemBalance(Coin));
		Assert.True(Shown(PanelType.Intro) && Shown(PanelType.MainMenu) && !Shown(PanelType.Load));
	}

	[Fact]
	public void ReturningStartRestoresTheProfile()
	{
		FirstStart();
		player.BGEnabled = false;
		player.SoundLevel = .3f;
		player.BGClip = 4;
		player.CoinCount = 77;
		player.LivesCount = 2;
		// The player was away 65 minutes with 2 lives. The expected 4 lives and a timer at 25:00
		// (or a few seconds under, as time passes during the test) fit two 30-minute refills plus
		// 5 minutes into the third. The lives timer test shows the same 30-minute period.
		player.LifeTimer = DateTime.Now.AddMinutes(-65);
		player.LastLevel = 2;
		// Slot 0 holds level 1, and its Level value of 3 is read back below as three lit stars.
		player.index = 0;
		player.Level = 3;
		Restart();
		Assert.True(Shown(PanelType.MainMenu) && !Shown(PanelType.Load));
		Assert.False(game.bgAudio.enabled);
		// Sprite 1 is the one shown while background music is off.
		Assert.Same(game.soundButtonSprites[1], game.BGMusicButton.image.sprite);
		Assert.Equal(.3f, game.clipPlayer.volume);
		Assert.Equal("clips4", game.clipInputField.text);
		Assert.Equal(new[] { "4", "77" }, new[] { game.lives.text, game.coins.text });
		Assert.Matches("^(25:00|24:5[0-9])$", game.timer.text);
		// LastLevel 2 unlocks only the first two level buttons.
		Assert.True(game.levelButtons[1].enabled && !game.levelButtons[2].enabled);
		Assert.All(game.stars.Take(3), s => Assert.True(s.enabled));
	}

	[Fact]
	public void LevelButtonBuildsTheGridOrOpensTheLivesShop()
	{
		FirstStart();
		Load(2);
		// Level 2 is 5 wide, 5 high and 3 deep, giving 75 cubes against level 1's 48.
		Assert.Equal(5 * 5 * 3, scene.Cubes.Length);
		Assert.Equal(new[] { "score: 0", "level 2" }, new[] { game.lblScore.text, game.lblLevel.text });
		Assert.Equal(2.7f, Camera.main.transform.position.y, 1);
		Assert.Equal(45, Camera.main.fieldOfView);
		game.QuitClick();
		// With no lives left, a level button builds nothing and opens the shop on the lives offer
		// instead.
		player.LivesCount = 0;
		Restart();
		Load(1);
		Assert.Empty(scene.Cubes);
		Assert.True(Shown(PanelType.Purchase));
		Assert.Equal("a life x 1 = 2 coins", game.optionsText[0].text);
	}

	[Fact]
	public void TouchClearsAGroupButNotALoneCube()
	{
		FirstStart();
		Load(1);
		// Only cubes 0 and 1 share a colour, and Checker keeps every other neighbour pair
		// different, so cube 2 has no match.
		Paint(i => i == 0 || i == 1 ? 0 : Checker(i));
		Assert.Empty(Cleared(() => Tap(2)));
		Assert.Equal(new[] { 0, 1 }, Cleared(() => Tap(0)));
		Assert.Equal("score: 2", game.lblScore.text);
		// Cube 0 was cleared, yet a cube now carries the name 0 because the cube above fell into
		// that slot; it rests at height .15.
		Assert.Equal(.15f, scene.Cubes.Single(c => c.name == "0").transform.position.y);
	}

	[Fact]
	public void WinSavesStarsAndRestartGoesToTheNextLevel()
	{
		FirstStart();
		Load(1);
		// With one colour everywhere, a single tap clears all 48 cubes and wins the level.
		Paint(i => 0);
		Tap(0);
		Assert.Equal("you won!", game.lblGameOver.text);
		Assert.Equal(8, Engine.Objects.Count(o => o.name == "fireWorks(Clone)"));
		// Selecting slot 0 makes Level read the stars saved for level 1. Here that is 2, matching
		// the two lit restart stars checked below.
		player.index = 0;
		Assert.Equal(2, player.Level);
		Assert.True(player.HighScore > 0);
		Assert.Equal(2, player.LastLevel);
		// The options panel is still hidden 2.8 seconds after the tap (.3 + 2.5) and is shown by
		// 5.8 seconds.
		scene.Run(2.5f);
		Assert.False(Shown(PanelType.Options));
		scene.Run(3);
		Assert.True(Shown(PanelType.Options));
		Assert.StartsWith("you won!", game.lblRestartText.text);
		Assert.Equal(new[] { true, true, false }, game.restartStars.Select(s => s.enabled));
		// Restart after a win loads the next level, level 2 with its 75 cubes.
		game.RestartNewGameOrQuit(true);
		Assert.Equal("level 2", game.lblLevel.text);
		Assert.Equal(75, scene.Cubes.Length);
	}

	[Fact]
	public void LossCostsALifeAndQuitReturnsToTheMenu()
	{
		FirstStart();
		Load(1);
		// Cubes 12 and 13 form the only matching pair. Clearing them leaves no matching
		// neighbours, which ends the level as a loss and costs a life (5 to 4).
		Paint(i => i == 12 || i == 13 ? 0 : Checker(i));
		Tap(12);
		Assert.Equal("game over", game.lblGameOver.text);
		Assert.Equal("4", game.lives.text);
		scene.Run(3.5f);
		Assert.StartsWith("Game over!", game.lblRestartText.text);
		game.RestartNewGameOrQuit(false);
		Assert.True(Shown(PanelType.Intro) && Shown(PanelType.MainMenu));
		Assert.Empty(scene.Cubes);
	}

	[Fact]
	public void PowerUpSpendsAChargeAndClearsItsShape()
	{
		FirstStart();
		player.LastLevel = 2;
		Load(2);
		// At level 2 only the first power-up button is shown.
		Assert.True(game.gameButtons[0].gameObject.activeSelf && !game.gameButtons[1].gameObject.activeSelf);
		game.CloseInfoPanel();
		// Choosing power-up 1 spends a charge straight away: its counter drops from 6 to 5 before
		// any tap, and the next tap clears only the touched cube.
		game.SetSpecialIndex(1);
		Assert.Equal("5", game.specialIndexFields[0].text);
		Assert.Equal(new[] { 0 }, Cleared(() => Tap(0)));
		// With no charges left, choosing power-up 2 puts the plus sprite on its button and opens
		// the shop on its offer.
		player.PowerUp2 = 0;
		game.SetSpecialIndex(2);
		Assert.Same(game.plusButton, game.gameButtons[1].image.sprite);
		Assert.True(Shown(PanelType.Purchase));
		Assert.Equal("column buster x 3 = 9 coins", game.optionsText[0].text);
	}

	[Fact]
	public void ShopSellsChargesForCoins()
	{
		FirstStart();
		game.OpenPurchasePanel(1);
		// Option 1 of offer 1 costs 12 coins and takes power-up 1 from 6 to 12 charges. Coins go
		// from 50 to 38 in both the profile and the store.
		game.PurchaseButtonClick(1);
		game.BuySelectedItem();
		Assert.Equal(new[] { 38, 38, 12 }, new[] { player.CoinCount, StoreInventory.GetItemBalance(Coin), player.PowerUp1 });
		Assert.Equal("38", game.coins.text);
		Assert.False(Shown(PanelType.Purchase));
		// Buying with no option chosen leaves coins alone and asks for a plus button.
		game.OpenPurchasePanel(10);
		game.BuySelectedItem();
		Assert.Equal("click a plus button first.", game.purchaseField.text);
		game.ClosePurchasePanel(true);
		Assert.False(Shown(PanelType.Purchase));
	}

	[Fact]
	public void CoinPackGoesToTheStoreWhichCancelsUnpaid()
	{
		FirstStart();
		// The constructor set MarketPays to false, so the store cancels the pack and neither coin
		// count moves.
		game.OpenPurchasePanel(11);
		game.PurchaseButtonClick(0);
		game.BuySelectedItem();
		Assert.Equal("Cancelled purchase.", spawnBlocks.errorMsg);
		Assert.Equal(new[] { 50, 50 }, new[] { player.CoinCount, StoreInventory.GetItemBalance(Coin) });
	}

	[Fact]
	public void LevelMenuPagesThroughUnlockedLevels()
	{
		FirstStart();
		// With 20 levels unlocked, the first page's 16 buttons are all enabled. The next page
		// starts at 17, where only levels 17 to 20 (buttons 0 to 3) are enabled.
		player.LastLevel = 20;
		Restart();
		Assert.All(game.levelButtons, b => Assert.True(b.enabled));
		Assert.False(game.backButton.gameObject.activeSelf);
		game.changePanel(true);
		Assert.Equal("level 17", game.buttonTexts[0].text);
		Assert.True(game.levelButtons[3].enabled && !game.levelButtons[4].enabled);
		Assert.True(game.backButton.gameObject.activeSelf);
		// Five presses after 17 reach 97 (33, 49, 65, 81, 97). The remaining three stay on that
		// last page, levels 97 to 112, which hides the next button; one page back is 81.
		for (int i = 0; i < 8; i++)
		{
			game.changePanel(true);
		}
		Assert.Equal("level 97", game.buttonTexts[0].text);
		Assert.False(game.nextButton.gameObject.activeSelf);
		game.changePanel(false);
		Assert.Equal("level 81", game.buttonTexts[0].text);
	}

	[Fact]
	public void SettingsChangeAndSaveTheAudio()
	{
		FirstStart();
		game.OpenSettingPanel(true);
		Assert.True(Shown(PanelType.Settings) && !Shown(PanelType.MainMenu));
		// The first clip change selects clip 1 for both the input field and the playing clip.
		game.changeClip();
		Assert.Equal(new[] { "clips1", "clips1" }, new[] { game.clipInputField.text, game.bgAudio.clip.name });
		// Each call flips its setting, and both end off in the saved profile.
		game.BGAudioEnabled();
		game.ClipPlayerEnabled();
		// Each slider is set before its handler is called with the same value, as the UI would do.
		game.sliders[(int)Levels.BGAudio].value = .2f;
		game.ChangeBackGroundLevel(.2f);
		game.sliders[(int)Levels.SoundFX].value = .7f;
		game.ChangeSoundLevel(.7f);
		Assert.Same(game.soundButtonSprites[(int)ClipPlayerType.SoundOff], game.SoundButton.image.sprite);
		Assert.Equal(.7f, game.clipPlayer.volume);
		Assert.Equal(new object[] { 1, false, false, .2f, .7f }, new object[] { player.BGClip, player.BGEnabled, player.SoundEnabled, player.BGLevel, player.SoundLevel });
		game.OpenSettingPanel(false);
		Assert.True(Shown(PanelType.MainMenu));
	}

	[Fact]
	public void JoysticksMoveOrbitAndZoomTheCamera()
	{
		FirstStart();
		Load(1);
		Transform camera = Camera.main.transform;
		Vector3 start = camera.position;
		// Up on the left stick raises the camera more than one unit in half a second.
		game.leftJoystick.JoystickAxis = new Vector2(0, 1);
		scene.Run(.5f);
		Assert.True(camera.position.y > start.y + 1);
		Vector3 high = camera.position;
		// Sideways input orbits the camera: x changes while the distance to the target stays the
		// same to two decimals.
		game.leftJoystick.JoystickAxis = new Vector2(1, 0);
		scene.Run(1);
		Vector3 offset = high - game.target.position, moved = camera.position - game.target.position;
		Assert.True(Math.Abs(camera.position.x - high.x) > .1f);
		Assert.Equal(Math.Sqrt(Vector3.Dot(offset, offset)), Math.Sqrt(Vector3.Dot(moved, moved)), 2);
		game.leftJoystick.JoystickAxis = new Vector2(0, 0);
		// Up on the right stick zooms, narrowing the field of view below its starting 45.
		game.rightJoystick.JoystickAxis = new Vector2(0, 1);
		scene.Run(.3f);
		Assert.True(Camera.main.fieldOfView < 45);
	}

	[Fact]
	public void LivesTimerAddsALifeAndIsSavedOnQuit()
	{
		FirstStart();
		// With three lives the timer runs, and one second in it reads 29:5x, so one refill takes
		// 30 minutes.
		player.LivesCount = 3;
		Restart();
		scene.Run(1);
		Assert.Matches("^29:5[0-9]$", game.timer.text);
		// Stepping the engine 1800 seconds completes that refill, giving 4 lives.
		Engine.Step(1800);
		Assert.Equal("4", game.lives.text);
		scene.Run(60);
		// Quitting after another 60 seconds saves the remaining time, 1800 − 60 = 1740 seconds.
		// ReloadPrefs makes the reads below come from the saved file.
		Application.Quit();
		ReloadPrefs();
		Assert.Equal(4, player.LivesCount);
		Assert.Equal(1740, player.TimeTillDone, 0);
	}

	[Fact]
	public void PauseResumesOrLeavesTheLevelForALife()
	{
		FirstStart();
		Load(1);
		Paint(i => i == 0 || i == 1 ? 0 : Checker(i));
		// While the pause panel is up a tap clears nothing. Resuming lets the same tap clear the
		// pair of cubes 0 and 1.
		game.CallPopUp();
		Assert.True(Shown(PanelType.Restart));
		Assert.Empty(Cleared(() => Tap(0)));
		game.CallItQuits(false);
		Assert.False(Shown(PanelType.Restart));
		Assert.Equal(2, Cleared(() => Tap(0)).Length);
		game.CallPopUp();
		// Leaving the level from the pause panel costs a life (5 to 4) and destroys the grid.
		game.CallItQuits(true);
		Assert.True(Shown(PanelType.MainMenu) && !Shown(PanelType.Restart));
		Assert.Equal("4", game.lives.text);
		Assert.Empty(scene.Cubes);
	}

	[Fact]
	public void NewPowerUpLevelOpensItsTutorial()
	{
		FirstStart();
		// Level 9 introduces the color buster, so loading it opens its tutorial. Two seconds later
		// the busted-block picture is enabled.
		player.LastLevel = 9;
		Load(9);
		Assert.True(Shown(PanelType.Info));
		Assert.StartsWith("color buster", game.infoText.text);
		Assert.Same(game.infoAndPurchaseImages[7], game.infoImages[(int)InfoType.Look].sprite);
		scene.Run(2);
		Assert.True(game.infoImages[(int)InfoType.BlockBusted].enabled);
		game.CloseInfoPanel();
		Assert.False(Shown(PanelType.Info));
	}

	[Fact]
	public void QuitSavesAndNewPlayerAsksForANameAgain()
	{
		FirstStart();
		player.CoinCount = 60;
		// QuitApplication saves the profile, so a fresh copy of the file still reads the 60 coins
		// set before quitting.
		game.QuitApplication();
		Assert.True(Application.hasQuit);
		ReloadPrefs();
		Assert.Equal(60, player.CoinCount);
		StartGame();
		// After NewPlayer, a start from the saved file shows the load panel again, as on a first
		// start.
		game.NewPlayer();
		ReloadPrefs();
		StartGame();
		Assert.True(Shown(PanelType.Load));
	}

	[Fact]
	public void EffectsAreRemovedAfterTwoAndAHalfSeconds()
	{
		FirstStart();
		Load(1);
		// A pair of colour 1 spawns the colorFireWorks1 effect. It is still present 2.3 seconds
		// after the tap and gone by 2.6, and the prefab itself is never among the scene's objects.
		Paint(i => i == 0 || i == 1 ? 1 : Checker(i));
		Tap(0);
		GameObject effect = Engine.Objects.Single(o => o.name == "colorFireWorks1(Clone)");
		Assert.NotNull(effect.GetComponent<HitEmitterScript>());
		scene.Run(2);
		Assert.Contains(effect, Engine.Objects);
		scene.Run(.3f);
		Assert.DoesNotContain(effect, Engine.Objects);
		Assert.DoesNotContain(game.colorFireWorks[1], Engine.Objects);
	}
}
