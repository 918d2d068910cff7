/*
 * Runs a 3D block-matching puzzle: it builds a width × height × depth grid of coloured cubes,
 * removes the connected same-coloured group under a tap (or the cells chosen by an armed
 * power-up), then renumbers and repositions what is left and checks whether any pair of touching
 * same-coloured blocks remains. Each cube's GameObject name holds its grid index x + y·width +
 * z·width·height, so every removal is followed by renaming passes that close the gaps; FindIndex
 * maps a grid index back to a position in the blocks list. Update feeds tapped cells into
 * neighbors and CleanUP scores, deletes, renames and moves the blocks. Lives, coins, unlocked
 * levels, stars, power-up counts and audio settings live in a PlayerPreferences object and are
 * copied into the UI, with one life returned every 30 minutes by a countdown. Coins are also held
 * in the Soomla store inventory, and real-money coin packs are credited through store events. The
 * panelClosed flag gates all board input while any panel is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Soomla.Store;
using System;

/// <summary>
/// Unity calls Start once, Update every frame and OnApplicationQuit on exit; the public fields are
/// assigned in the Inspector, and the fixed sizes of the arrays must match the enum values used to
/// index them.
/// </summary>
public class spawnBlocks : MonoBehaviour
{
	/// <summary>
	/// Grid size of the current board; SetValues chooses it from levelIndex and panelIndex, and
	/// every index calculation in this class depends on it.
	/// </summary>
	private int depth;
	private int height;
	private int width;
	public GameObject fireWorks;

	/// <summary>
	/// Position in clips of the background track; changeClip wraps it within 0 to 9.
	/// </summary>
	private int clipIndex;
	/// <summary>
	/// Position of the chosen level on its menu page, 1 to 16; SetValues turns it into a grid size.
	/// </summary>
	private int levelIndex;
	/// <summary>
	/// Chooses the removal sound: 2 for fireworks, otherwise 0 or 1 by the parity of the removed
	/// cell's index.
	/// </summary>
	private int explosionIndex;
	/// <summary>
	/// Menu page from 0 to 6, each holding 16 levels; it also picks the skybox and sets the colour
	/// count and depth to panelIndex + 3.
	/// </summary>
	private int panelIndex;
	/// <summary>
	/// Orbit speed in degrees per second about the world Y axis, negative to turn the other way.
	/// </summary>
	private float moveSpeed;
	private float zoomSpeed;
	/// <summary>
	/// Running total of vertical camera moves, kept between -36 and 24 by UpdateHorizontal.
	/// </summary>
	private float countY;
	private int score;
	/// <summary>
	/// Grid index of the last tapped block, read from its GameObject name.
	/// </summary>
	private int masterIndex;
	/// <summary>
	/// True from a win until LoadNewGame resets it; SetScore adds the win bonus while it is set.
	/// </summary>
	private bool gameWon;
	/// <summary>
	/// Armed power-up, 1 to 8, applied on the next tap; 0 means a tap removes a matching group.
	/// </summary>
	private int specialIndex;
	/// <summary>
	/// Colour tags; a colour's position here is also its position in mats and colorFireWorks, and
	/// CreateParticles reads that number back from the digits after the 'k'.
	/// </summary>
	private string[] names = new string[] { "red_block0", "green_block1", "blue_block2", "yellow_block3", "purple_block4", "orange_block5", "pinq_block6", "turq_block7", "peach_block8", "olive_block9" };
	/// <summary>
	/// Saved player state; every counter shown in the UI is read from or written back to it.
	/// </summary>
	private PlayerPreferences player;
	private bool dataExists;
	/// <summary>
	/// Time the lives countdown was last saved, used to credit time spent with the game closed.
	/// </summary>
	private DateTime lastTime;
	/// <summary>
	/// True while fewer than 5 lives remain, which lets Update run the countdown.
	/// </summary>
	private bool startTimer;
	/// <summary>
	/// True while a board is in play; QuitClick clears it, and purchase and info logic checks it.
	/// </summary>
	private bool newGameLoaded;
	private bool purchasePanelOpen;
	/// <summary>
	/// When set, BuySelectedItem refreshes all controls after a purchase.
	/// </summary>
	private bool infoPanelCalled;
	/// <summary>
	/// What the purchase panel sells: 1 to 9 are the power-ups, 11 is the coin packs, and
	/// PurchasePanelType.AddLives is lives.
	/// </summary>
	private int purchaseIndex = 0;
	/// <summary>
	/// Chosen purchase option from 1 to 5; 0 means none has been picked yet.
	/// </summary>
	private int purchaseOptionIndex = 0;
	/// <summary>
	/// Set after buying lives during a game so the level starts again once the purchase panel
	/// closes.
	/// </summary>
	private bool restartAfterPurchase;
	/// <summary>
	/// True when no modal panel is showing; taps, joysticks and power-up buttons act only while it
	/// is set.
	/// </summary>
	private bool panelClosed;

	public AudioSource bgAudio;
	public AudioSource clipPlayer;
	public Joystick leftJoystick;
	public Joystick rightJoystick;
	public Button BGMusicButton;
	public Button SoundButton;
	public Button backButton;
	public Button nextButton;
	public Image rightJSBack;
	public Image leftJSBack;
	public Image rightJSKnob;
	public Image leftJSKnob;
	public Text lblScore;
	public Text lblGameOver;
	public Text lblRestartText;
	public Text infoText;
	public Text highScoreText;
	public Text lblLevel;
	public InputField purchaseField;
	public Sprite unlockedButton;
	public Sprite lockedButton;
	public Sprite plusButton;
	public Image star1;
	public Image star2;
	public Image star3;
	public Image imageFrame;
	public CharacterController controller;
	public Transform target;
	public InputField clipInputField;
	public InputField user;
	public Text coins;
	public Text lives;
	public Text timer;
	/// <summary>
	/// Live cubes; list order is not grid order and shifts as blocks are removed, so look blocks up
	/// by name through FindIndex.
	/// </summary>
	private List<GameObject> blocks = new List<GameObject>();
	/// <summary>
	/// Grid indices marked for removal by the current tap; it also serves as the visited set for
	/// the flood fill and must be empty before a new tap.
	/// </summary>
	private List<int> neighbors = new List<int>();
	/// <summary>
	/// Scratch list for FindMatches, holding indices of blocks that have a same-coloured direct
	/// neighbour.
	/// </summary>
	private List<int> matches = new List<int>();
	private int numberOfColors = 3;
	/// <summary>
	/// Edge length of a cube and the spacing between cube centres.
	/// </summary>
	public float size = .5f;
	/// <summary>
	/// Delay in seconds before remaining blocks jump to their new positions, so the removal effects
	/// show first.
	/// </summary>
	public float stopTime = .2f;
	/// <summary>
	/// Sentinel meaning no block: FindIndex returns it for an index no block carries, and
	/// FindNeighbors uses it for a side past the grid edge.
	/// </summary>
	private int missing = 999999;
	public GameObject[] colorFireWorks = new GameObject[10];
	public Material[] mats = new Material[10];
	/// <summary>
	/// Tag of the last tapped block; CreateParticles parses its colour number from it.
	/// </summary>
	private string masterTag = string.Empty;
	private int livesAvailable = 5;
	private int coinsAvailable = 50;
	private int currentLevel = 1;
	private int lastLevel = 1;
	/// <summary>
	/// Seconds left before the next life is returned; 1800 is a full 30-minute period.
	/// </summary>
	private float timeTillDone = 1800;
	public Sprite[] soundButtonSprites = new Sprite[4];
	public Button[] purchaseButtons = new Button[5];
	public Text[] optionsText = new Text[5];
	public Text[] buttonTexts = new Text[16];
	public Text[] gameButtonTexts = new Text[9];
	public Button[] gameButtons = new Button[9];
	public Button[] levelButtons = new Button[16];
	public Slider[] sliders = new Slider[3];
	public GameObject[] panels = new GameObject[10];
	public GameObject[] starPanels = new GameObject[16];
	public Image[] restartStars = new Image[3];
	public Image[] stars = new Image[48];
	public Material[] skyboxes = new Material[7];
	public AudioClip[] clips = new AudioClip[10];
	public AudioClip[] explosions = new AudioClip[3];
	public InputField[] specialIndexFields = new InputField[9];
	public Sprite[] infoAndPurchaseImages = new Sprite[13];
	public Sprite[] shuffleImages = new Sprite[2];
	public Image[] infoImages = new Image[6];
	public Image[] purchaseImages = new Image[6];
	/// <summary>
	/// Status text written by the store event handlers.
	/// </summary>
	public static string errorMsg = "Status:";

	// Use this for initialization
	void Start()
	{
		// Store handlers are registered and the store started before any player data is read.
		StartStore();
		player = new PlayerPreferences();
		depth = 4;
		height = 4;
		width = 4;
		numberOfColors = 3;
		explosionIndex = 0;
		clipIndex = 0;
		masterIndex = 0;
		specialIndex = 0;
		levelIndex = 0;
		// With saved data the profile is applied now; on a first run the Load panel stays up until
		// CloseLoadPanel creates a profile through LoadNewUser.
		dataExists = player.DataReady();
		if (dataExists)
		{
			SetUpPlayerPrefs();
		}
		// Returning players see the intro and main menu; new players see only the Load panel.
		panels[(int)PanelType.Intro].SetActive(dataExists);
		panels[(int)PanelType.Restart].SetActive(false);
		panels[(int)PanelType.Settings].SetActive(false);
		panels[(int)PanelType.Options].SetActive(false);
		panels[(int)PanelType.MainMenu].SetActive(dataExists);
		panels[(int)PanelType.Load].SetActive(!dataExists);
		panels[(int)PanelType.Info].SetActive(false);
		panels[(int)PanelType.Purchase].SetActive(false);

	}

	#region Setup

	/// <summary>
	/// Only onMarketPurchase and onMarketRefund change coin counts; the cancellation, error and
	/// restore handlers write errorMsg, and the other handlers have empty bodies.
	/// </summary>
	private void StartStore()
	{
		// register to StoreEvents to catch events propagated from the store
		StoreEvents.OnMarketPurchase += onMarketPurchase;
		StoreEvents.OnMarketRefund += onMarketRefund;
		StoreEvents.OnItemPurchased += onItemPurchased;

		StoreEvents.OnGoodEquipped += onGoodEquipped;
		StoreEvents.OnGoodUnEquipped += onGoodUnequipped;
		StoreEvents.OnGoodUpgrade += onGoodUpgrade;

		StoreEvents.OnBillingSupported += onBillingSupported;
		StoreEvents.OnBillingNotSupported += onBillingNotSupported;
		StoreEvents.OnMarketPurchaseStarted += onMarketPurchaseStarted;
		StoreEvents.OnItemPurchaseStarted += onItemPurchaseStarted;
		StoreEvents.OnUnexpectedErrorInStore += onUnexpectedErrorInStore;
		StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;
		StoreEvents.OnGoodBalanceChanged += onGoodBalanceChanged;
		StoreEvents.OnMarketPurchaseCancelled += onMarketPurchaseCancelled;
		StoreEvents.OnRestoreTransactionsStarted += onRestoreTransactionsStarted;
		StoreEvents.OnRestoreTransactionsFinished += onRestoreTransactionsFinished;
		StoreEvents.OnIabServiceStarted += onIabServiceStarted;
		StoreEvents.OnIabServiceStopped += onIabServiceStopped;

		// initialize the store once the events are registered
		SoomlaStore.Initialize(new GameAssets());
	}

	private void LoadNewUser()
	{
		// A new player is seeded with the saved count plus any coins already in the store. The
		// store is given the new profile's coins first, so both end at old + the new count.
		player.CreateNewPlayerPrefs(user.text);
		int coinBalance = StoreInventory.GetItemBalance(GameAssets.COIN_CURRENCY.ItemId);
		if (coinBalance > 0)
		{
			StoreInventory.GiveItem(GameAssets.COIN_CURRENCY.ItemId, player.CoinCount);
			player.CoinCount += coinBalance;
		}
		else
		{
			StoreInventory.GiveItem(GameAssets.COIN_CURRENCY.ItemId, player.CoinCount);
		}
		// Applies the newly created profile to audio, lives, levels and the UI, just as Start does
		// for saved data.
		SetUpPlayerPrefs();
	}

	/// <summary>
	/// Copies the saved profile into audio, the lives countdown, level progress and the UI, and
	/// returns the lives earned while the game was closed.
	/// </summary>
	private void SetUpPlayerPrefs()
	{
		// Page of the current level, 16 levels per page, capped at the last page: level 20 gives
		// (19)/16 = 1, and level 113 gives 7, which is capped to 6.
		panelIndex = Math.Min((player.CurrentLevel - 1) / 16, 6);
		if (panelIndex > 0)
		{
			backButton.enabled = true;
		}
		clipIndex = player.BGClip;
		bgAudio.enabled = player.BGEnabled;
		clipPlayer.enabled = player.SoundEnabled;
		if (bgAudio.enabled)
		{
			// The slider is set before ChangeBackGroundLevel because that method reads the slider
			// rather than its argument; ChangeSoundLevel below works the same way.
			bgAudio.clip = clips[player.BGClip];
			bgAudio.Play();
			sliders[(int)Levels.BGAudio].value = player.BGLevel;
			ChangeBackGroundLevel(player.BGLevel);
		}
		else
		{
			BGMusicButton.image.sprite = soundButtonSprites[(int)ClipPlayerType.BGOff];//different off setting for background music. scale is larger
		}
		if (clipPlayer.enabled)
		{
			sliders[(int)Levels.SoundFX].value = player.SoundLevel;
			ChangeSoundLevel(player.SoundLevel);
		}
		else
		{
			SoundButton.image.sprite = soundButtonSprites[(int)ClipPlayerType.SoundOff];//different off setting for Sound music. scale is smaller
		}
		livesAvailable = player.LivesCount;
		lastTime = player.LifeTimer;
		TimeSpan time = DateTime.Now - lastTime;
		// Example: saved with 600 s left in a period, so 1200 s had already run, then reopened 45
		// minutes later: 2700 + 1200 = 3900 seconds. Whole days are dropped from this sum and
		// handled next.
		int seconds = (time.Hours * 3600) + (time.Minutes * 60) + time.Seconds + (1800 - (Convert.ToInt32(player.TimeTillDone)));//retrieves the total seconds and adds the amount till timer turned on. fractions of second are disregarded
		if (time.Days > 0)//if longer than a day then 3 hours worth of lives given no matter how many days have passed
		{
			// Three hours is 10800 s, six 30-minute periods, which is more than the five needed to
			// refill from zero.
			seconds = 3 * 60 * 60;
		}
		if (livesAvailable < 5)//available lives for player
		{
			// Continuing the example, 3900 / 1800 = 2 lives, and 3900 % 1800 = 300 leaves
			// timeTillDone at 1500.
			int addLives = seconds / 1800;//finds how many 30 minute periods to add lives
			if (addLives + livesAvailable > 5)//checking that all lives might be given back
			{
				// When the lives refill completely, timeTillDone keeps its value; UpdateLives then
				// shows "full" and stops the countdown.
				player.LivesCount = 5;
			}
			else
			{
				player.LivesCount += addLives;//add the available lives to the current count
				// The timer keeps what is left of the current 30-minute period.
				timeTillDone = 1800 - (seconds % 1800);
			}
		}
		currentLevel = player.CurrentLevel;
		lastLevel = player.LastLevel;
		// lastLevel is the highest unlocked level, so it is raised to at least the current level
		// and saved.
		if (lastLevel < currentLevel)
		{
			lastLevel = currentLevel;
			player.LastLevel = lastLevel;
		}
		// These must come after the lives adjustment because UpdateLives reads player.LivesCount.
		UpdateLives();
		UpdateCoins();
		DoUpdatesToControls();
	}

	/// <summary>
	/// Resets the state of one board and builds its cubes; SetValues has to run first, as LoadGame
	/// does, because loadBlocks and the camera target use the grid size.
	/// </summary>
	private void LoadNewGame()
	{
		countY = 0;
		newGameLoaded = true;
		panelClosed = true;
		gameWon = false;
		// Fresh lists drop references from the previous board; its cubes were destroyed earlier by
		// ClearAllBlocks.
		blocks = new List<GameObject>();
		neighbors = new List<int>();
		loadBlocks(depth, height, width);
		score = 0;
		lblScore.text = "score: " + score.ToString();
		lblGameOver.enabled = false;
		sliders[(int)Levels.ScoreBar].value = 0f;
		star1.enabled = false;
		star2.enabled = false;
		star3.enabled = false;
		LoadSkybox();
		// Places the orbit target near the middle of the grid so camera turns and LookAt centre on
		// the blocks.
		Vector3 point = new Vector3((width * size) / 2 - .275f, (height * size) / 2, (depth * size) / 2 - .275f);
		target.position = point;
		transform.LookAt(target);
		DoUpdatesToControls();
	}

	/// <summary>
	/// Brings every on-screen control in line with the profile; it runs after setup, after restarts
	/// and after purchases.
	/// </summary>
	private void DoUpdatesToControls()
	{
		// Levels 2 to 10 each introduce one power-up, so the info panel opens only for those
		// levels, only while a board is loaded and never over the purchase panel.
		if (!purchasePanelOpen && newGameLoaded && currentLevel > 1 && currentLevel < 11)
		{
			OpenInfoPanel();
		}
		else
		{
			infoPanelCalled = true;
		}
		UpdateCoins();
		UpdateSpecialInputFields();
		// UpdateGameButtonsAndTexts parses the counts that UpdateSpecialInputFields writes, so the
		// fields are filled first.
		UpdateInputFields();
		ChangeLevelButtons();
		ShowAndHidePowerUps();
		UpdateGameButtonsAndTexts();
	}

	/// <summary>
	/// Shows how the power-up introduced on the current level is used, then plays an image
	/// animation; it blocks board input until CloseInfoPanel.
	/// </summary>
	private void OpenInfoPanel()
	{
		panelClosed = false;
		bool doShuffle = false;
		bool isNewPowers = false;
		infoImages[(int)InfoType.Look].enabled = true;
		infoImages[(int)InfoType.BlockStart].enabled = false;
		infoImages[(int)InfoType.BlockPopping].enabled = false;
		infoImages[(int)InfoType.BlockFinish].enabled = false;
		infoImages[(int)InfoType.BlockBusted].enabled = false;
		infoImages[(int)InfoType.Done].enabled = false;
		panels[(int)PanelType.Info].SetActive(true);
		switch (currentLevel)
		{
			case 2:
				infoText.text = "single block buster\n\nto use the single block buster, click\nthe block buster button to the left\nand then click on the block you wish\ndestroyed.\n\nyou are given 6.";
				break;
			case 3:
				infoText.text = "column buster\n\nto use the column buster, click\nthe column buster button to the left\nand then click on the column of blocks\nyou wish destroyed.\n\nyou are given 3.";
				break;
			case 4:
				infoText.text = "row buster\n\nto use the row buster, click\nthe row buster button to the left\nand then click on the row of blocks\nyou wish destroyed.\n\nyou are given 3.";
				break;
			case 5:
				infoText.text = "group buster\n\nto use the group buster, click\nthe group buster button to the left\nand then click on the block at the\ncenter of blocks you wish\ndestroyed.\n\nyou are given 3.";
				break;
			case 6:
				infoText.text = "big g buster\n\nto use the big g buster, click\nthe big g buster button to the right\nand then click on the block at the\ncenter of blocks you wish\ndestroyed.\n\nyou are given 3.";
				break;
			case 7:
				infoText.text = "layer buster\n\nto use the layer buster, click\nthe layer buster button to the right\nand then click on the any block\nin the layer you wish\ndestroyed.\n\nyou are given 3.";
				isNewPowers = true;
				break;
			case 8:
				infoText.text = "slice buster\n\nto use the slice buster, click\nthe slice buster button to the right\nand then click on the any block\nin the slice you wish\ndestroyed.\n\nyou are given 3.";
				isNewPowers = true;
				break;
			case 9:
				infoText.text = "color buster\n\nto use the color buster, click\nthe color buster button to the right\nand then click on the any color\nblock you wish destroyed.\n\nyou are given 3.";
				isNewPowers = true;
				break;
			case 10:
				infoText.text = "shuffle\n\nto use the shuffle, click\nthe shuffle button to the right\nautomatically shuffles all the\nblock's colors.\n\nyou are given 3";
				doShuffle = true;
				break;
		}
		// Power-up n first appears on level n + 1, so currentLevel - 2 is its image (level 2 uses
		// image 0); levels 7 to 9 also show an after image at currentLevel + 1, that is images 8
		// to 10.
		if (!doShuffle)
		{
			infoImages[(int)InfoType.Look].sprite = infoAndPurchaseImages[currentLevel - 2];
			if (isNewPowers)
			{
				infoImages[(int)InfoType.BlockStart].sprite = infoAndPurchaseImages[currentLevel + 1];
			}
			else
			{
				infoImages[(int)InfoType.BlockStart].sprite = infoAndPurchaseImages[currentLevel - 2];
			}
			StartCoroutine(DoInfoAnimation(isNewPowers));
		}
		else
		{
			infoImages[(int)InfoType.Look].sprite = shuffleImages[(int)InfoType.Look];
			infoImages[(int)InfoType.BlockStart].sprite = shuffleImages[(int)InfoType.BlockStart];
			StartCoroutine(DoInfoShuffle());
		}
	}

	private void LoadSkybox()
	{
		// One skybox per menu page, so skyboxes needs seven entries for pages 0 to 6.
		RenderSettings.skybox = skyboxes[panelIndex];
	}

	/// <summary>
	/// Chooses the grid size and camera start for the level position levelIndex. Width and height
	/// grow with the position on the page, while depth and the colour count both equal panelIndex +
	/// 3: page 2, position 5 gives an 8 × 8 × 5 grid with 5 colours. Any levelIndex outside 1 to 16
	/// leaves the previous size in place.
	/// </summary>
	private void SetValues()
	{
		switch (levelIndex)
		{
			case 1:
				numberOfColors = depth = panelIndex + 3;
				height = 4;
				width = 4;
				ResetCameraPosition(1, 1.9f, -6);
				break;
			case 2:
				numberOfColors = depth = panelIndex + 3;
				height = 5;
				width = 5;
				ResetCameraPosition(1.7f, 2.7f, -6);
				break;
			case 3:
				numberOfColors = depth = panelIndex + 3;
				height = 6;
				width = 6;
				ResetCameraPosition(1.8f, 3.95f, -7);
				break;
			case 4:
				numberOfColors = depth = panelIndex + 3;
				height = 7;
				width = 7;
				ResetCameraPosition(2.3f, 4.5f, -8);
				break;
			case 5:
				numberOfColors = depth = panelIndex + 3;
				height = 8;
				width = 8;
				ResetCameraPosition(2.6f, 4.7f, -9);
				break;
			case 6:
				numberOfColors = depth = panelIndex + 3;
				height = 9;
				width = 9;
				ResetCameraPosition(3, 6.1f, -10);
				break;
			case 7:
				numberOfColors = depth = panelIndex + 3;
				height = 10;
				width = 10;
				ResetCameraPosition(3.4f, 6.8f, -11);
				break;
			case 8:
				numberOfColors = depth = panelIndex + 3;
				height = 11;
				width = 11;
				ResetCameraPosition(3.6f, 7.3f, -12);
				break;
			case 9:
				numberOfColors = depth = panelIndex + 3;//9
				height = 12;
				width = 12;
				ResetCameraPosition(4.3f, 7.3f, -13);
				break;
			#region large
			case 10:
				numberOfColors = depth = panelIndex + 3;//10
				height = 12;
				width = 13;
				ResetCameraPosition(4.5f, 7.5f, -13);
				break;
			case 11:
				numberOfColors = depth = panelIndex + 3;//11
				height = 12;
				width = 14;
				ResetCameraPosition(4.7f, 7.3f, -14);
				break;
			case 12:
				numberOfColors = depth = panelIndex + 3;//12
				height = 12;
				width = 15;
				ResetCameraPosition(5.3f, 7.3f, -14);
				break;
			case 13:
				numberOfColors = depth = panelIndex + 3;//13
				height = 12;
				width = 16;
				ResetCameraPosition(5.6f, 7.0f, -15);
				break;
			case 14:
				numberOfColors = depth = panelIndex + 3;//14
				height = 12;
				width = 18;
				ResetCameraPosition(6.4f, 7.0f, -16);
				break;
			case 15:
				numberOfColors = depth = panelIndex + 3;//15
				height = 12;
				width = 20;
				ResetCameraPosition(7.2f, 7.0f, -17);
				break;
			case 16:
				numberOfColors = depth = panelIndex + 3;//16
				height = 12;
				width = 24;
				ResetCameraPosition(7.2f, 7.0f, -18);
				break;
			#endregion
		}
		// Zoom is reset to 45 degrees on every load because UpdateFieldOfView changes it during
		// play.
		camera.fieldOfView = 45;
		ResetCameraRotation();
	}

	private void ResetCameraPosition(float x, float y, float z)
	{
		camera.transform.position = new Vector3(x, y, z);
	}

	/// <summary>
	/// Turns the camera's offset from the target by -20 × deltaTime degrees about world Y and moves
	/// the controller by the change, giving a one-frame orbit step, then faces the target.
	/// </summary>
	private void ResetCameraRotation()
	{
		Vector3 point = transform.position - target.position;
		moveSpeed = -20;
		Vector3 newPoint = Quaternion.Euler(0, moveSpeed * Time.deltaTime, 0) * point;
		Vector3 fromTarget = newPoint - point;
		controller.Move(fromTarget);
		transform.LookAt(target);
	}

	private void ClearAllBlocks()
	{
		// Runs from the end so removing an entry does not shift those still to be visited.
		for (int i = blocks.Count - 1; i >= 0; i--)
		{
			Destroy(blocks[i]);
			blocks.Remove(blocks[i]);
		}
	}

	private void UpdateSpecialInputFields()
	{
		// Field i shows the count of PowerUp i + 1; UpdateGameButtonsAndTexts relies on this
		// order.
		specialIndexFields[0].text = player.PowerUp1.ToString();
		specialIndexFields[1].text = player.PowerUp2.ToString();
		specialIndexFields[2].text = player.PowerUp3.ToString();
		specialIndexFields[3].text = player.PowerUp4.ToString();
		specialIndexFields[4].text = player.PowerUp5.ToString();
		specialIndexFields[5].text = player.PowerUp6.ToString();
		specialIndexFields[6].text = player.PowerUp7.ToString();
		specialIndexFields[7].text = player.PowerUp8.ToString();
		specialIndexFields[8].text = player.PowerUp9.ToString();
	}

	/// <summary>
	/// A count above zero shows the unlocked sprite with a visible number; zero shows the plus
	/// sprite and hides the number, and tapping it then opens the purchase panel through
	/// SetSpecialIndex.
	/// </summary>
	private void UpdateGameButtonsAndTexts()
	{
		for (int i = 0; i < specialIndexFields.Length; i++)
		{
			// Convert.ToInt32 throws if a field holds anything but a number, so the fields must
			// only be written by UpdateSpecialInputFields.
			int value = Convert.ToInt32(specialIndexFields[i].text);
			if (value > 0)
			{
				gameButtons[i].image.sprite = unlockedButton;
				gameButtonTexts[i].color = new Color(1f, 1f, 1f, 1f);
			}
			else
			{
				gameButtons[i].image.sprite = plusButton;
				gameButtonTexts[i].color = new Color(1f, 1f, 1f, 0f);
			}
		}
	}

	private void UpdateInputFields()
	{
		clipInputField.text = clips[clipIndex].name;
	}

	/// <summary>
	/// Labels the 16 buttons of the current page and unlocks those up to lastLevel. Button i shows
	/// level i + 1 + levelStart and is open when i + levelStart &lt; lastLevel: with lastLevel 18
	/// on page 1, buttons 0 and 1 (levels 17 and 18) open and the rest lock.
	/// </summary>
	private void ChangeLevelButtons()
	{
		int levelStart = panelIndex * 16;
		// Stars are cleared first so locked buttons show none; EnableStars then turns on the
		// earned stars of each unlocked button.
		DisableStars();
		for (int i = 0; i < levelButtons.Length; i++)
		{
			buttonTexts[i].text = "level " + ((i + 1) + levelStart).ToString();
			if ((i + levelStart) < lastLevel)
			{
				buttonTexts[i].color = new Color(1f, 1f, 1f, 1f);
				levelButtons[i].image.sprite = unlockedButton;
				levelButtons[i].enabled = true;
				starPanels[i].SetActive(true);
				EnableStars(i, levelStart);
			}
			else
			{
				buttonTexts[i].color = new Color(1f, 1f, 1f, 0.5f);
				levelButtons[i].image.sprite = lockedButton;
				levelButtons[i].enabled = false;
				starPanels[i].SetActive(false);
			}
		}
		UpdateBackAndForward();
	}

	/// <summary>
	/// Hides the back arrow on page 0 and the next arrow on page 6, matching the clamps in
	/// changePanel.
	/// </summary>
	private void UpdateBackAndForward()
	{
		if (panelIndex == 0)
		{
			backButton.enabled = false;
			backButton.gameObject.SetActive(false);
		}
		else
		{
			backButton.enabled = true;
			backButton.gameObject.SetActive(true);
		}
		if (panelIndex == 6)
		{
			nextButton.enabled = false;
			nextButton.gameObject.SetActive(false);
		}
		else
		{
			nextButton.enabled = true;
			nextButton.gameObject.SetActive(true);
		}
	}

	private void DisableStars()
	{
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].enabled = false;
		}
	}

	/// <summary>
	/// Button i owns stars i*3 to i*3 + 2. player.index must be set before player.Level is read,
	/// because it chooses which level's star count comes back; a level with 2 stars lights the
	/// first two.
	/// </summary>
	private void EnableStars(int i, int index)
	{
		player.index = i + index;
		int level = player.Level;
		if (level > 0)
		{
			stars[(i * 3)].enabled = true;
		}
		if (level > 1)
		{
			stars[(i * 3) + 1].enabled = true;
		}
		if (level > 2)
		{
			stars[(i * 3) + 2].enabled = true;
		}
	}

	/// <summary>
	/// Each power-up button appears from the level that introduces it: button n shows once
	/// currentLevel exceeds n.
	/// </summary>
	private void ShowAndHidePowerUps()
	{
		gameButtons[(int)GameButtonType.BlockBuster].gameObject.SetActive(currentLevel > 1);
		gameButtons[(int)GameButtonType.ColumnBuster].gameObject.SetActive(currentLevel > 2);
		gameButtons[(int)GameButtonType.RowBuster].gameObject.SetActive(currentLevel > 3);
		gameButtons[(int)GameButtonType.GroupBuster].gameObject.SetActive(currentLevel > 4);
		gameButtons[(int)GameButtonType.BigGBuster].gameObject.SetActive(currentLevel > 5);
		gameButtons[(int)GameButtonType.LayerBuster].gameObject.SetActive(currentLevel > 6);
		gameButtons[(int)GameButtonType.SliceBuster].gameObject.SetActive(currentLevel > 7);
		gameButtons[(int)GameButtonType.ColorBuster].gameObject.SetActive(currentLevel > 8);
		gameButtons[(int)GameButtonType.Shuffle].gameObject.SetActive(currentLevel > 9);
	}

	/// <summary>
	/// Turns options 2 to 5 of the purchase panel back on; option 1 is not touched here.
	/// </summary>
	private void ResetPurchasePanel()
	{
		optionsText[(int)PurchaseOptions.Two].enabled = true;
		optionsText[(int)PurchaseOptions.Three].enabled = true;
		optionsText[(int)PurchaseOptions.Four].enabled = true;
		optionsText[(int)PurchaseOptions.Five].enabled = true;

		purchaseButtons[(int)PurchaseOptions.Two].gameObject.SetActive(true);
		purchaseButtons[(int)PurchaseOptions.Three].gameObject.SetActive(true);
		purchaseButtons[(int)PurchaseOptions.Four].gameObject.SetActive(true);
		purchaseButtons[(int)PurchaseOptions.Five].gameObject.SetActive(true);
	}

	/// <summary>
	/// Storing the remaining countdown and the current time lets SetUpPlayerPrefs credit lives for
	/// the time the game was closed.
	/// </summary>
	void OnApplicationQuit() //response to quiting applicactions. save data happens when quitting
	{
		player.TimeTillDone = timeTillDone;
		player.LifeTimer = DateTime.Now;
		player.PlayerPrefsSave();
	}

	#endregion

	#region Other Methods

	/// <summary>
	/// index is the level's position on its page; SetValues must run before LoadNewGame so the grid
	/// is built at the right size.
	/// </summary>
	private void LoadGame(int index)
	{
		lblLevel.text = "level " + currentLevel.ToString();
		levelIndex = index;
		SetValues();
		LoadNewGame();
		panels[(int)PanelType.Intro].SetActive(false);
		panels[(int)PanelType.MainMenu].SetActive(false);
	}

	#endregion

	#region ClickEvents

	public void QuitApplication()
	{
		Application.Quit();
	}

	public void NewPlayer()
	{
		player.DeletePlayerPrefs();
		Application.Quit();
	}

	/// <summary>
	/// Turns a page position into a level number: position 3 on page 2 gives 35. currentLevel is
	/// set even with no lives, so a restart after buying lives targets the same level.
	/// </summary>
	public void TestAndLoadNewGame(int index)
	{
		currentLevel = index + (panelIndex * 16);
		if (livesAvailable > 0)
		{
			LoadGame(index);
		}
		else
		{
			OpenPurchasePanel((int)PurchasePanelType.AddLives);
		}
	}

	/// <summary>
	/// Goes back to the menu and destroys the board; newGameLoaded is cleared so purchase and info
	/// logic treat the game as ended.
	/// </summary>
	public void QuitClick()
	{
		panels[(int)PanelType.Intro].SetActive(true);
		panels[(int)PanelType.MainMenu].SetActive(true);
		newGameLoaded = false;
		ClearAllBlocks();
	}

	public void CallPopUp()
	{
		panels[(int)PanelType.Restart].SetActive(true);
		panelClosed = false;
	}

	/// <summary>
	/// Leaving a level from the in-game prompt costs one life; either answer closes the prompt and
	/// re-enables input.
	/// </summary>
	public void CallItQuits(bool quit)
	{
		if (quit)
		{
			QuitClick();
			UpdateLivesAvailable(false);
		}
		panels[(int)PanelType.Restart].SetActive(false);
		panelClosed = true;
	}

	/// <summary>
	/// A restart starts a board only when currentLevel equals lastLevel and is at most 112, the
	/// last level of page 6; after a win currentLevel already points to the next level, so this
	/// continues play. Replaying an older level returns to the menu instead.
	/// </summary>
	public void RestartNewGameOrQuit(bool restart)
	{
		if (restart)
		{
			ClearAllBlocks();
			if (currentLevel != lastLevel || currentLevel > 112)
			{
				QuitClick();
			}
			else
			{
				// Example: level 32 gives page 1 and position 16 because 32 % 16 is 0; level 33
				// gives page 2 and position 1.
				panelIndex = (currentLevel - 1) / 16;
				int level = currentLevel % 16 == 0 ? 16 : currentLevel % 16;
				TestAndLoadNewGame(level);
			}
		}
		else
		{
			QuitClick();
		}
		panels[(int)PanelType.Options].SetActive(false);
		panelClosed = true;
		// Refreshes controls, which for levels 2 to 10 also opens the info panel for the newly
		// loaded board.
		DoUpdatesToControls();
	}

	public void OpenSettingPanel(bool open)
	{
		panels[(int)PanelType.Settings].SetActive(open);
		panels[(int)PanelType.MainMenu].SetActive(!open);
		panels[(int)PanelType.Intro].SetActive(!open);
	}

	/// <summary>
	/// Leaving the first-run Load panel creates the profile from the name typed in the user field.
	/// </summary>
	public void CloseLoadPanel(bool open)
	{
		panels[(int)PanelType.Load].SetActive(open);
		panels[(int)PanelType.Intro].SetActive(!open);
		panels[(int)PanelType.MainMenu].SetActive(!open);
		LoadNewUser();
	}

	public void CloseInfoPanel()
	{
		infoPanelCalled = false;
		panels[(int)PanelType.Info].SetActive(false);
		panelClosed = true;
	}

	/// <summary>
	/// fromButton is false when BuySelectedItem closes the panel itself, so a successful lives
	/// purchase does not drop back to the menu.
	/// </summary>
	public void ClosePurchasePanel(bool fromButton)
	{
		// Closing the lives panel through its button returns to the menu, because
		// a game cannot start without lives.
		if (purchaseIndex == (int)PurchasePanelType.AddLives)
		{
			if(fromButton)
			{
				QuitClick();
			}
		}
		else if(newGameLoaded)
		{
			panels[(int)PanelType.Intro].SetActive(false);
			panels[(int)PanelType.MainMenu].SetActive(false);
		}
		infoPanelCalled = false;
		purchasePanelOpen = false;
		panels[(int)PanelType.Purchase].SetActive(false);
		panelClosed = true;
	}

	/// <summary>
	/// Fills the five option texts and the preview images for the item being sold and opens the
	/// panel with the main menu behind it. Index 1 to 9 is a power-up, index 11 is coin packs, and
	/// the lives and coin panels show one fixed image without animation.
	/// </summary>
	public void OpenPurchasePanel(int index)
	{
		panelClosed = false;
		bool doShuffle = false;
		bool isNewPowers = false;
		purchaseIndex = index;
		purchaseOptionIndex = 0;
		// Each opening clears the previous choice, so BuySelectedItem asks for a plus button until
		// one is pressed.
		purchaseField.text = string.Empty;
		infoPanelCalled = true;
		purchasePanelOpen = true;
		purchaseImages[(int)InfoType.Look].enabled = true;
		purchaseImages[(int)InfoType.BlockStart].enabled = false;
		purchaseImages[(int)InfoType.BlockPopping].enabled = false;
		purchaseImages[(int)InfoType.BlockFinish].enabled = false;
		purchaseImages[(int)InfoType.BlockBusted].enabled = false;
		purchaseImages[(int)InfoType.Done].enabled = false;
		panels[(int)PanelType.MainMenu].SetActive(true);
		panels[(int)PanelType.Purchase].SetActive(true);
		bool hasImages = true;
		switch (index)
		{
			case 1:
				optionsText[(int)PurchaseOptions.One].text = "single block buster x 3 = 6 coins";
				optionsText[(int)PurchaseOptions.Two].text = "single block buster x 6 = 12 coins";
				optionsText[(int)PurchaseOptions.Three].text = "single block buster x 9 = 18 coins";
				optionsText[(int)PurchaseOptions.Four].text = "single block buster x 12 = 24 coins";
				optionsText[(int)PurchaseOptions.Five].text = "single block buster x 15 = 30 coins";
				break;
			case 2:
				optionsText[(int)PurchaseOptions.One].text = "column buster x 3 = 9 coins";
				optionsText[(int)PurchaseOptions.Two].text = "column buster x 6 = 18 coins";
				optionsText[(int)PurchaseOptions.Three].text = "column buster x 9 = 27 coins";
				optionsText[(int)PurchaseOptions.Four].text = "column buster x 12 = 36 coins";
				optionsText[(int)PurchaseOptions.Five].text = "column buster x 15 = 45 coins";
				break;
			case 3:
				optionsText[(int)PurchaseOptions.One].text = "row buster x 3 = 9 coins";
				optionsText[(int)PurchaseOptions.Two].text = "row buster x 6 = 18 coins";
				optionsText[(int)PurchaseOptions.Three].text = "row buster x 9 = 27 coins";
				optionsText[(int)PurchaseOptions.Four].text = "row buster x 12 = 36 coins";
				optionsText[(int)PurchaseOptions.Five].text = "row buster x 15 = 45 coins";
				break;
			case 4:
				optionsText[(int)PurchaseOptions.One].text = "group buster x 3 = 9 coins";
				optionsText[(int)PurchaseOptions.Two].text = "group buster x 6 = 18 coins";
				optionsText[(int)PurchaseOptions.Three].text = "group buster x 9 = 27 coins";
				optionsText[(int)PurchaseOptions.Four].text = "group buster x 12 = 36 coins";
				optionsText[(int)PurchaseOptions.Five].text = "group buster x 15 = 45 coins";
				break;
			case 5:
				optionsText[(int)PurchaseOptions.One].text = "big group buster x 3 = 15 coins";
				optionsText[(int)PurchaseOptions.Two].text = "big group buster x 6 = 30 coins";
				optionsText[(int)PurchaseOptions.Three].text = "big group buster x 9 = 45 coins";
				optionsText[(int)PurchaseOptions.Four].text = "big group buster x 12 = 60 coins";
				optionsText[(int)PurchaseOptions.Five].text = "big group buster x 15 = 75 coins";
				break;
			case 6:
				optionsText[(int)PurchaseOptions.One].text = "layer buster x 3 = 18 coins";
				optionsText[(int)PurchaseOptions.Two].text = "layer buster x 6 = 36 coins";
				optionsText[(int)PurchaseOptions.Three].text = "layer buster x 9 = 54 coins";
				optionsText[(int)PurchaseOptions.Four].text = "layer buster x 12 = 72 coins";
				optionsText[(int)PurchaseOptions.Five].text = "layer buster x 15 = 90 coins";
				isNewPowers = true;
				break;
			case 7:
				optionsText[(int)PurchaseOptions.One].text = "slice buster x 3 = 18 coins";
				optionsText[(int)PurchaseOptions.Two].text = "slice buster x 6 = 36 coins";
				optionsText[(int)PurchaseOptions.Three].text = "slice buster x 9 = 54 coins";
				optionsText[(int)PurchaseOptions.Four].text = "slice buster x 12 = 72 coins";
				optionsText[(int)PurchaseOptions.Five].text = "slice buster x 15 = 90 coins";
				isNewPowers = true;
				break;
			case 8:
				optionsText[(int)PurchaseOptions.One].text = "color buster x 3 = 30 coins";
				optionsText[(int)PurchaseOptions.Two].text = "color buster x 6 = 60 coins";
				optionsText[(int)PurchaseOptions.Three].text = "color buster x 9 = 90 coins";
				optionsText[(int)PurchaseOptions.Four].text = "color buster x 12 = 120 coins";
				optionsText[(int)PurchaseOptions.Five].text = "color buster x 15 = 150 coins";
				isNewPowers = true;
				break;
			case 9:
				optionsText[(int)PurchaseOptions.One].text = "shuffle x 3 = 15 coins";
				optionsText[(int)PurchaseOptions.Two].text = "shuffle x 6 = 30 coins";
				optionsText[(int)PurchaseOptions.Three].text = "shuffle x 9 = 45 coins";
				optionsText[(int)PurchaseOptions.Four].text = "shuffle x 12 = 60 coins";
				optionsText[(int)PurchaseOptions.Five].text = "shuffle x 15 = 75 coins";
				doShuffle = true;
				break;
			case (int)PurchasePanelType.AddLives:
				optionsText[(int)PurchaseOptions.One].text = "a life x 1 = 2 coins";
				optionsText[(int)PurchaseOptions.Two].text = "a life x 2 = 4 coins";
				optionsText[(int)PurchaseOptions.Three].text = "a life x 3 = 6 coins";
				optionsText[(int)PurchaseOptions.Four].text = "a life x 4 = 8 coins";
				optionsText[(int)PurchaseOptions.Five].text = "a life x 5 = 10 coins";
				purchaseImages[(int)InfoType.Look].sprite = infoAndPurchaseImages[(int)PurchaseImageType.Lives];
				hasImages = false;
				break;
			case 11:
				optionsText[(int)PurchaseOptions.One].text = "coins x 50 = $0.99";
				optionsText[(int)PurchaseOptions.Two].text = "coins x 100 = $1.98";
				optionsText[(int)PurchaseOptions.Three].text = "coins x 150 = $2.97";
				optionsText[(int)PurchaseOptions.Four].text = "coins x 200 = $3.96";
				optionsText[(int)PurchaseOptions.Five].text = "coins x 400 = $7.92";
				purchaseImages[(int)InfoType.Look].sprite = infoAndPurchaseImages[(int)PurchaseImageType.Coins];
				hasImages = false;
				break;
		}
		if (hasImages)
		{
			// Power-up n uses image n - 1, the same image its info panel uses on level n + 1;
			// layer, slice and colour busters (6 to 8) add an after image at n + 2, and the
			// shuffle uses its own pair.
			if (!doShuffle)
			{
				purchaseImages[(int)InfoType.Look].sprite = infoAndPurchaseImages[index - 1];
				if (isNewPowers)
				{
					purchaseImages[(int)InfoType.BlockStart].sprite = infoAndPurchaseImages[index + 2];
				}
				else
				{
					purchaseImages[(int)InfoType.BlockStart].sprite = infoAndPurchaseImages[index - 1];
				}
				StartCoroutine(DoPurchaseAnimation(isNewPowers));
			}
			else
			{
				purchaseImages[(int)InfoType.Look].sprite = shuffleImages[(int)InfoType.Look];
				purchaseImages[(int)InfoType.BlockStart].sprite = shuffleImages[(int)InfoType.BlockStart];
				StartCoroutine(DoPurchaseShuffle());
			}
		}
	}

	/// <summary>
	/// Buys the chosen option of the open panel. Coin packs only start a market purchase, and the
	/// coins arrive later in onMarketPurchase; everything else is paid from coins, deducted from
	/// both the saved count and the store inventory.
	/// </summary>
	public void BuySelectedItem()
	{
		if (purchaseOptionIndex > 0)
		{
			restartAfterPurchase = false;
			if (purchaseIndex == 11)//what is being bought - index starts at 1
			{
				switch (purchaseOptionIndex)//indexChoice starts at 1
				{
					case 1:
						SoomlaStore.BuyMarketItem(GameAssets.FIFTY_COIN_PACK.ItemId, "You have successfully purchased 50 coins.");
						break;
					case 2:
						SoomlaStore.BuyMarketItem(GameAssets.HUND_COIN_PACK.ItemId, "You have successfully purchased 100 coins.");
						break;
					case 3:
						SoomlaStore.BuyMarketItem(GameAssets.ONEFIFTY_COIN_PACK.ItemId, "You have successfully purchased 150 coins.");
						break;
					case 4:
						SoomlaStore.BuyMarketItem(GameAssets.TWOHUND_COIN_PACK.ItemId, "You have successfully purchased 200 coins.");
						break;
					case 5:
						SoomlaStore.BuyMarketItem(GameAssets.FOURHUND_COIN_PACK.ItemId, "You have successfully purchased 400 coins.");
						break;
				}
			}
			else
			{
				// Price of one option for each purchaseIndex from 1 upward; cost = price × option.
				// Example: column buster, option 3 costs 9 × 3 = 27 coins and adds 9 uses,
				// matching the text shown.
				int[] specialValues = { 6, 9, 9, 9, 15, 18, 18, 30, 15, 2 };
				int cost = (specialValues[purchaseIndex - 1]) * purchaseOptionIndex;
				if (cost > coinsAvailable)
				{
					// Without enough coins the panel switches to the coin packs and stays open;
					// return skips the close below.
					OpenPurchasePanel(11);
					return;
				}
				else
				{
					player.CoinCount -= (cost);
					StoreInventory.TakeItem(GameAssets.COIN_CURRENCY.ItemId, cost);
					switch (purchaseIndex)
					{
						case 1:
							player.PowerUp1 += (purchaseOptionIndex * 3);
							break;
						case 2:
							player.PowerUp2 += (purchaseOptionIndex * 3);
							break;
						case 3:
							player.PowerUp3 += (purchaseOptionIndex * 3);
							break;
						case 4:
							player.PowerUp4 += (purchaseOptionIndex * 3);
							break;
						case 5:
							player.PowerUp5 += (purchaseOptionIndex * 3);
							break;
						case 6:
							player.PowerUp6 += (purchaseOptionIndex * 3);
							break;
						case 7:
							player.PowerUp7 += (purchaseOptionIndex * 3);
							break;
						case 8:
							player.PowerUp8 += (purchaseOptionIndex * 3);
							break;
						case 9:
							player.PowerUp9 += (purchaseOptionIndex * 3);
							break;
						case (int)PurchasePanelType.AddLives:
							// Each option step buys one life, and UpdateLivesAvailable keeps the
							// total at 5 or below.
							for (int i = 0; i < purchaseOptionIndex; i++)
							{
								if (livesAvailable < 6)
								{
									UpdateLivesAvailable(true);
								}
							}
							// A restart follows only if a board was loaded, so buying lives from
							// the menu just closes the panel and the level must be chosen again.
							restartAfterPurchase = newGameLoaded;
							break;
					}
				}
			}
			UpdateCoins();
			if (infoPanelCalled)
			{
				DoUpdatesToControls();
			}
			if (restartAfterPurchase)
			{
				// The level restarts before ClosePurchasePanel runs, so the newly built board is
				// showing when input comes back.
				RestartNewGameOrQuit(true);
			}
			ClosePurchasePanel(false);
		}
		else
		{
			purchaseField.text = "click a plus button first.";
		}
	}

	public void PurchaseButtonClick(int value)//which button chosen for purchase. value is from 0 to 4
	{
		purchaseOptionIndex = value + 1;//which add option - 1 through 5. 
		purchaseField.text = optionsText[value].text;
	}

	public void SetSpecialIndex(int value)//info from game buttons clicks. value is 1 through 9. special index is set to 0 through 9 after
	{
		// Ignored while any panel is open. A use is spent when the power-up is armed, not when it
		// is applied on the next tap.
		if (panelClosed)
		{
			specialIndex = value;//set to match button
			bool isNotCorrectIndex = false;
			switch (value)//value is 1 thorugh 9
			{
				case 1:
					if (player.PowerUp1 > 0)
					{
						player.PowerUp1 -= 1;
					}
					else
					{
						specialIndex = 0;//cancelling power up and setting to empty
						isNotCorrectIndex = true;
					}
					break;
				case 2:
					if (player.PowerUp2 > 0)
					{
						player.PowerUp2 -= 1;
					}
					else
					{
						specialIndex = 0;
						isNotCorrectIndex = true;
					}
					break;
				case 3:
					if (player.PowerUp3 > 0)
					{
						player.PowerUp3 -= 1;
					}
					else
					{
						specialIndex = 0;
						isNotCorrectIndex = true;
					}
					break;
				case 4:
					if (player.PowerUp4 > 0)
					{
						player.PowerUp4 -= 1;
					}
					else
					{
						specialIndex = 0;
						isNotCorrectIndex = true;
					}
					break;
				case 5:
					if (player.PowerUp5 > 0)
					{
						player.PowerUp5 -= 1;
					}
					else
					{
						specialIndex = 0;
						isNotCorrectIndex = true;
					}
					break;
				case 6:
					if (player.PowerUp6 > 0)
					{
						player.PowerUp6 -= 1;
					}
					else
					{
						specialIndex = 0;
						isNotCorrectIndex = true;
					}
					break;
				case 7:
					if (player.PowerUp7 > 0)
					{
						player.PowerUp7 -= 1;
					}
					else
					{
						specialIndex = 0;
						isNotCorrectIndex = true;
					}
					break;
				case 8:
					if (player.PowerUp8 > 0)
					{
						player.PowerUp8 -= 1;
					}
					else
					{
						specialIndex = 0;
						isNotCorrectIndex = true;
					}
					break;
				// The shuffle acts at once and never arms, so specialIndex goes back to 0 whether
				// or not a use was left.
				case 9:
					if (player.PowerUp9 > 0)
					{
						player.PowerUp9 -= 1;
						ShuffleBlocks();
					}
					else
					{
						isNotCorrectIndex = true;
					}
					specialIndex = 0;
					break;
			}
			// With no uses left, the purchase panel for the same power-up opens, so value doubles
			// as its purchaseIndex.
			if (isNotCorrectIndex)
			{
				OpenPurchasePanel(value);
			}
			UpdateSpecialInputFields();
			UpdateGameButtonsAndTexts();
		}
	}

	/// <summary>
	/// Pages the level menu by one and redraws its buttons; the page also decides the skybox and
	/// colour count of the next level started from it.
	/// </summary>
	public void changePanel(bool increasing)
	{
		if (increasing)//if true add 1 to value
		{
			panelIndex++;
			// The page is clamped to 6, the last page, where the forward button is hidden.
			if (panelIndex > 6)//check against max of 6
			{
				panelIndex = 6;
			}
		}
		else
		{
			panelIndex--;//substracting 1 from value
			if (panelIndex < 0)
			{
				panelIndex = 0;
			}
		}
		ChangeLevelButtons();
	}

	/// <summary>
	/// Cycles through the ten tracks, turns background music on and saves the choice.
	/// </summary>
	public void changeClip()// when clicking the clip button
	{
		clipIndex++;
		if (clipIndex > 9)
		{
			clipIndex = 0;
		}
		clipInputField.text = clips[clipIndex].name;
		player.BGClip = clipIndex;
		bgAudio.enabled = true;
		bgAudio.clip = clips[clipIndex];
		bgAudio.Play();
	}

	/// <summary>
	/// Toggles background music, swaps the button sprite and saves the setting; the music only
	/// stops, its clip and volume stay as they are.
	/// </summary>
	public void BGAudioEnabled()
	{
		if (bgAudio.enabled)
		{
			bgAudio.enabled = false;
			BGMusicButton.image.sprite = soundButtonSprites[(int)ClipPlayerType.BGOff];
		}
		else
		{
			bgAudio.enabled = true;
			BGMusicButton.image.sprite = soundButtonSprites[(int)ClipPlayerType.BGOn];
		}
		player.BGEnabled = bgAudio.enabled;
	}

	public void ClipPlayerEnabled()
	{
		if (clipPlayer.enabled)
		{
			clipPlayer.enabled = false;
			SoundButton.image.sprite = soundButtonSprites[(int)ClipPlayerType.SoundOff];
		}
		else
		{
			clipPlayer.enabled = true;
			SoundButton.image.sprite = soundButtonSprites[(int)ClipPlayerType.SoundOn];
		}
		player.SoundEnabled = clipPlayer.enabled;
	}

	/// <summary>
	/// Score is shown as a fraction of cells × colours × 15. For a 4 × 4 × 3 grid with 3 colours
	/// that is 2160, so the stars come at about 583, 972 and 1944 points. Every call while above a
	/// threshold turns on its star and plays its sound again.
	/// </summary>
	public void UpdateSlider()
	{
		sliders[(int)Levels.ScoreBar].value = (float)score / (height * width * depth * numberOfColors * 15);
		if (sliders[(int)Levels.ScoreBar].value > .27f)
		{
			star1.enabled = true;
			SetExplosions((int)StarTypes.Star1);
		}
		if (sliders[(int)Levels.ScoreBar].value > .45f)
		{
			star2.enabled = true;
			SetExplosions((int)StarTypes.Star2);
		}
		if (sliders[(int)Levels.ScoreBar].value > .9f)
		{
			star3.enabled = true;
			SetExplosions((int)StarTypes.Star3);
		}
	}

	/// <summary>
	/// The volume comes from the slider, not from the argument, so the slider must be set before
	/// the call, as SetUpPlayerPrefs does.
	/// </summary>
	public void ChangeSoundLevel(float value)
	{
		clipPlayer.volume = sliders[(int)Levels.SoundFX].value;
		player.SoundLevel = clipPlayer.volume;
	}

	public void ChangeBackGroundLevel(float value)
	{
		bgAudio.volume = sliders[(int)Levels.BGAudio].value;
		player.BGLevel = bgAudio.volume;
	}
	#endregion

	#region Update Methods

	/// <summary>
	/// Each frame with no panel open, handles new touches on blocks and the joysticks; the lives
	/// countdown runs whether or not a panel is open.
	/// </summary>
	void Update()
	{
		if (panelClosed)
		{
			RaycastHit hit = new RaycastHit();
			for (int i = 0; i < Input.touchCount; i++)
			{
				if (Input.GetTouch(i).phase.Equals(TouchPhase.Began))
				{
					// Camera.main does the ray cast; every collider that is hit must belong to a
					// block, because its name is parsed as a grid index.
					Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(i).position);
					if (Physics.Raycast(ray, out hit))
					{
						masterIndex = Convert.ToInt32(hit.transform.gameObject.name);
						masterTag = hit.transform.gameObject.tag;
						// An armed power-up sends its chosen cells to CleanUP even if fewer than
						// two exist and then disarms.
						if (specialIndex != 0)
						{
							switch (specialIndex)
							{
								case (int)Specials.Block:
									BlockBuster(masterIndex);
									break;
								case (int)Specials.Column:
									ColumnBuster(masterIndex);
									break;
								case (int)Specials.Row:
									RowBuster(masterIndex);
									break;
								case (int)Specials.Group:
									GroupBuster(masterIndex);
									break;
								case (int)Specials.BigG:
									BigGroupBuster(masterIndex);
									break;
								case (int)Specials.Layer:
									LayerBuster(masterIndex);
									break;
								case (int)Specials.Slice:
									SliceBuster(masterIndex);
									break;
								case (int)Specials.Color:
									ColorBuster(masterIndex);
									break;
							}
							CleanUP();
							specialIndex = 0;
						}
						else
						{
							// A plain tap flood-fills the same-coloured group; a lone block (a
							// group of 1) is left alone.
							FindNeighbors(masterIndex, false);
							if (neighbors.Count > 1)
							{
								CleanUP();
							}
						}
						// When no two touching blocks share a colour, the game ends: a win if the
						// board is empty, a loss otherwise.
						if (!FindMatches())
						{
							if (blocks.Count > 0)
							{
								GameOver(false);
							}
							else
							{
								GameOver(true);
							}
						}
						// FindNeighbors seeds the group only while neighbors is empty, so it has
						// to be cleared before the next touch.
						neighbors.Clear();
					}
				}
			}
			// Rounding to one decimal gives a dead zone: an axis value below 0.05 in size does
			// nothing.
			if (Math.Round(leftJoystick.JoystickAxis.y, 1) != 0)
			{
				UpdateHorizontal();
			}
			if (Math.Round(leftJoystick.JoystickAxis.x, 1) != 0)
			{
				UpdateMovement();
			}
			if (Math.Round(rightJoystick.JoystickAxis.y, 1) != 0)//zoom
			{
				UpdateFieldOfView();
			}
		}
		if (startTimer)
		{
			timeTillDone -= Time.deltaTime;//takes delta between frames and subtracts from 1800. will take 30 minutes to reach 0
			UpdateTimerText();
			// Once it passes zero a life is returned and a new period starts; UpdateLives stops
			// the countdown when lives reach 5.
			if (timeTillDone < 0f)
			{
				timeTillDone = 1800;//30 minutes
				UpdateLivesAvailable(true);
			}
		}
	}

	/// <summary>
	/// Convert.ToInt32 rounds to the nearest second: 1499.6 s becomes 1500, shown as "25:00".
	/// </summary>
	private void UpdateTimerText()
	{
		int minutes = Convert.ToInt32(timeTillDone) / 60;
		int seconds = Convert.ToInt32(timeTillDone) - (minutes * 60);
		timer.text = string.Format("{0:0}:{1:00}", minutes, seconds);
	}

	/// <summary>
	/// The step runs before the clamp, so lives stay within 0 to 5.
	/// </summary>
	private void UpdateLivesAvailable(bool increase)
	{
		if (increase)
		{
			player.LivesCount++;
			if (player.LivesCount > 5)
			{
				player.LivesCount = 5;
			}
		}
		else
		{
			player.LivesCount--;
			if (player.LivesCount < 0)
			{
				player.LivesCount = 0;
			}
		}
		UpdateLives();
	}

	/// <summary>
	/// The countdown runs only below 5 lives; at 5 the label shows "full" and the timer stops.
	/// </summary>
	private void UpdateLives()
	{
		livesAvailable = player.LivesCount;
		lives.text = livesAvailable.ToString();
		if (livesAvailable > 4)
		{
			startTimer = false;
			timer.text = "full";
		}
		else
		{
			startTimer = true;
		}
	}

	private void UpdateCoins()
	{
		coinsAvailable = player.CoinCount;
		coins.text = coinsAvailable.ToString();
	}

	/// <summary>
	/// Order matters. The sort puts the lowest cell of each column first for RenameBlocks;
	/// particles and score read neighbors and masterTag before DeleteNeighbors removes the blocks;
	/// the three renaming passes then close gaps in columns, across columns and across layers, and
	/// MoveBlocks places the blocks by their new names.
	/// </summary>
	private void CleanUP()
	{
		neighbors.Sort();
		CreateParticles();
		lblScore.text = "score: " + SetScore();
		UpdateSlider();
		DeleteNeighbors();
		RenameBlocks();
		RenameColumns();
		RenameDepths();
		MoveBlocks();
	}

	/// <summary>
	/// A win saves the star count, the high score and the next level; a loss costs one life. Either
	/// way the menu moves to the current level's page and the result panel opens after a delay.
	/// </summary>
	private void GameOver(bool won)
	{
		if (won)
		{
			gameWon = true;
			lblGameOver.text = "you won!";
			// The last group was scored in CleanUP, so only the win bonus is added here.
			neighbors.Clear();
			lblScore.text = "score: " + SetScore();
			UpdateSlider();
			CreateFireworks();
			player.index = currentLevel - 1;
			// Stars come from the star icons UpdateSlider turned on, so a win always earns at
			// least one.
			player.Level = star3.enabled ? 3 : star2.enabled ? 2 : 1;
			if (score > player.HighScore)
			{
				highScoreText.enabled = true;
				player.HighScore = score;
				highScoreText.text = "new high score\n" + score.ToString();
			}
			else
			{
				highScoreText.enabled = false;
			}
			// Both the field and the saved level move on to the next level here, which is why a
			// later restart continues forward.
			player.CurrentLevel = currentLevel += 1;
			if (currentLevel > lastLevel)
			{
				lastLevel = currentLevel;
				player.LastLevel = lastLevel;
			}
		}
		else
		{
			highScoreText.enabled = false;
			gameWon = false;
			lblGameOver.text = "game over";
			UpdateLivesAvailable(false);
		}
		restartStars[(int)StarType.One].enabled = false;
		restartStars[(int)StarType.Two].enabled = false;
		restartStars[(int)StarType.Three].enabled = false;
		lblGameOver.enabled = true;
		// Moves the menu to the page of the new current level; page 6 is the last.
		panelIndex = Math.Min((currentLevel - 1) / 16, 6);
		ChangeLevelButtons();
		StartCoroutine(OpenRestartPanel(won));
	}

	/// <summary>
	/// Adds count² / 100 × grid cells for the group in neighbors and returns the running total.
	/// Example: 5 blocks on a 4 × 4 × 3 grid: 25 / 100 × 48 = 12. Convert.ToInt32 rounds fractions
	/// to the nearest whole number.
	/// </summary>
	private int SetScore()
	{
		score += Convert.ToInt32((float)neighbors.Count * neighbors.Count / 100 * (height * width * depth));
		// gameWon is set by a win and cleared when a new game loads, so only the win gets the bonus.
		if (gameWon)
		{
			score += height * width * depth;
		}
		return score;
	}

	private void UpdateHorizontal()
	{
		// countY is updated before the range check, so a move that leaves the range is clamped
		// back and the camera does not move that frame.
		countY += (leftJoystick.JoystickAxis.y) / 10;
		if (countY >= -36 && countY <= 24)
		{
			Vector3 pos = camera.transform.position;
			pos.y += (leftJoystick.JoystickAxis.y) / 10;
			camera.transform.position = pos;
			transform.LookAt(target);
		}
		else
		{
			if (countY < -36)
			{
				countY = -36;
			}
			if (countY > 24)
			{
				countY = 24;
			}
		}
	}

	/// <summary>
	/// Orbits the camera about world Y through the target at -x × 20 degrees per second; moving
	/// through the CharacterController lets it collide, and LookAt keeps the target centred.
	/// </summary>
	private void UpdateMovement()
	{
		Vector3 point = transform.position - target.position;
		moveSpeed = -(leftJoystick.JoystickAxis.x) * 20;
		Vector3 newPoint = Quaternion.Euler(0, moveSpeed * Time.deltaTime, 0) * point;
		Vector3 fromTarget = newPoint - point;
		controller.Move(fromTarget);
		transform.LookAt(target);
	}

	/// <summary>
	/// Each frame the right stick changes the field of view by -y degrees, kept between 25 and 150.
	/// </summary>
	private void UpdateFieldOfView()
	{
		zoomSpeed = -(rightJoystick.JoystickAxis.y);
		camera.fieldOfView += zoomSpeed;
		//check for bounds
		if (camera.fieldOfView > 150)
		{
			camera.fieldOfView = 150;
		}
		if (camera.fieldOfView < 25)
		{
			camera.fieldOfView = 25;
		}
	}

	/// <summary>
	/// Tests each block against its direct neighbours only, with no flood fill, and stops at the
	/// first block for which matches has grown past one entry; matches is emptied once the scan
	/// ends.
	/// </summary>
	private bool FindMatches()
	{
		bool matching = false;
		for (int i = 0; i < blocks.Count; i++)
		{
			int index = Convert.ToInt32(blocks[i].gameObject.name);
			FindNeighbors(index, true);
			if (matches.Count > 1)
			{
				// Setting i past the end ends the loop, just as a break would.
				i = blocks.Count;
				matching = true;
			}
		}
		matches.Clear();
		return matching;
	}

	/// <summary>
	/// Finds the list positions of up to six grid neighbours: x ± 1 and y ± 1 inside the layer,
	/// which are checked against the layer edges, and the next and previous layer, which rely on
	/// FindIndex finding no block past the ends. With test false it flood-fills the same-coloured
	/// group into neighbors by recursion, using neighbors as the visited set; with test true it
	/// only adds direct matches to matches.
	/// </summary>
	private void FindNeighbors(int index, bool test)
	{
		int spot = FindIndex(index);
		int left = !MissingLeftNeighbor(index) ? FindIndex(index - 1) : missing;
		int right = !MissingRightNeighbor(index) ? FindIndex(index + 1) : missing;
		int front = !MissingBottomNeighbor(index) ? FindIndex(index - width) : missing;
		int behind = !MissingTopNeighbor(index) ? FindIndex(index + width) : missing;
		int up = depth > 1 ? FindIndex(index + (width * height)) : missing;
		int down = depth > 1 ? FindIndex(index - (width * height)) : missing;
		// The tapped cell is added only on the first call of a fill, when neighbors is still
		// empty; the recursive calls add their cells before they recurse.
		if (neighbors.Count == 0)
		{
			if (!test)
			{
				if (!neighbors.Contains(index))
				{
					neighbors.Add(index);
				}
			}
			else
			{
				if (!matches.Contains(index))
				{
					matches.Add(index);
				}
			}
		}
		if (left != missing)
		{
			if (!test)
			{
				if (blocks[left].gameObject.tag == blocks[spot].gameObject.tag && !neighbors.Contains(index - 1))
				{
					neighbors.Add(index - 1);
					FindNeighbors(index - 1, false);
				}
			}
			else
			{
				if (blocks[left].gameObject.tag == blocks[spot].gameObject.tag && !matches.Contains(index - 1))
				{
					matches.Add(index - 1);
				}
			}
		}
		if (right != missing)
		{
			if (!test)
			{
				if (blocks[right].gameObject.tag == blocks[spot].gameObject.tag && !neighbors.Contains(index + 1))
				{
					neighbors.Add(index + 1);
					FindNeighbors(index + 1, false);
				}
			}
			else
			{
				if (blocks[right].gameObject.tag == blocks[spot].gameObject.tag && !matches.Contains(index + 1))
				{
					matches.Add(index + 1);
				}
			}
		}
		if (front != missing)
		{
			if (!test)
			{
				if (blocks[front].gameObject.tag == blocks[spot].gameObject.tag && !neighbors.Contains(index - width))
				{
					neighbors.Add(index - width);
					FindNeighbors(index - width, false);
				}
			}
			else
			{
				if (blocks[front].gameObject.tag == blocks[spot].gameObject.tag && !matches.Contains(index - width))
				{
					matches.Add(index - width);
				}
			}
		}
		if (behind != missing)
		{
			if (!test)
			{
				if (blocks[behind].gameObject.tag == blocks[spot].gameObject.tag && !neighbors.Contains(index + width))
				{
					neighbors.Add(index + width);
					FindNeighbors(index + width, false);
				}
			}
			else
			{
				if (blocks[behind].gameObject.tag == blocks[spot].gameObject.tag && !matches.Contains(index + width))
				{
					matches.Add(index + width);
				}
			}
		}
		if (up != missing)
		{
			if (!test)
			{
				if (blocks[up].gameObject.tag == blocks[spot].gameObject.tag && !neighbors.Contains(index + (width * height)))
				{
					neighbors.Add(index + (width * height));
					FindNeighbors(index + (width * height), false);
				}
			}
			else
			{
				if (blocks[up].gameObject.tag == blocks[spot].gameObject.tag && !matches.Contains(index + (width * height)))
				{
					matches.Add(index + (width * height));
				}
			}
		}
		if (down != missing)
		{
			if (!test)
			{
				if (blocks[down].gameObject.tag == blocks[spot].gameObject.tag && !neighbors.Contains(index - (width * height)))
				{
					neighbors.Add(index - (width * height));
					FindNeighbors(index - (width * height), false);
				}
			}
			else
			{
				if (blocks[down].gameObject.tag == blocks[spot].gameObject.tag && !matches.Contains(index - (width * height)))
				{
					matches.Add(index - (width * height));
				}
			}
		}
	}

	/// <summary>
	/// The four edge tests work on the grid index: x = index % width and y = (index / width) %
	/// height. With width and height 4, index 19 has x 3 (right edge) and y 0 (bottom row of layer
	/// 1).
	/// </summary>
	private bool MissingLeftNeighbor(int index)
	{
		int remindex = index % width;
		if (remindex == 0)
		{
			return true;
		}
		return false;
	}

	private bool MissingRightNeighbor(int index)
	{
		int remindex = index % width;
		if (remindex == (width - 1))
		{
			return true;
		}
		return false;
	}

	private bool MissingTopNeighbor(int index)
	{
		int value = index / width;
		if ((value % height) == (height - 1))
		{
			return true;
		}
		return false;
	}

	private bool MissingBottomNeighbor(int index)
	{
		int value = index / width;
		if ((value % height) == 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Linear scan by name, so each lookup costs one pass over all blocks; the flood fill and
	/// renaming passes call it many times.
	/// </summary>
	private int FindIndex(int index)
	{
		for (int i = 0; i < blocks.Count; i++)
		{
			if (blocks[i].gameObject.name == index.ToString())
			{
				return i;
			}
		}
		return missing;
	}

	/// <summary>
	/// The tapped block gets a firework in its own colour, and every removed cell plays one of two
	/// removal sounds chosen by the parity of its index.
	/// </summary>
	private void CreateParticles()
	{
		string[] colorIndex = masterTag.Split('k');
		int indexColor = Convert.ToInt32(colorIndex[1]);
		foreach (int i in neighbors)
		{
			if (i == masterIndex)
			{
				Vector3 location = SetCorridinates(i, true);
				Instantiate(colorFireWorks[indexColor], location, Quaternion.identity);
			}
			SetExplosions(false, i);
		}
	}

	/// <summary>
	/// Spawns fireworks at the eight corner cells of the full grid; for 4 × 4 × 3 these are 0, 3,
	/// 12, 15, 32, 35, 44 and 47.
	/// </summary>
	private void CreateFireworks()
	{
		int[] fireWorksIndex = { 0, width - 1, (height - 1) * width, height * width - 1, depth * width * height - (height * width), (depth - 1) * (height * width) + (width - 1), (depth * width * height) - width, depth * width * height - 1 };
		for (int i = 0; i < fireWorksIndex.Length; i++)
		{
			Vector3 location = SetCorridinates(fireWorksIndex[i], true);
			Instantiate(fireWorks, location, Quaternion.identity);
			SetExplosions(true, i);
		}
	}

	private void SetExplosions(bool firework, int index)
	{
		if (firework)
		{
			explosionIndex = 2;
		}
		else
		{
			explosionIndex = index % 2 == 0 ? 1 : 0;
		}
		if (clipPlayer.enabled)
		{
			clipPlayer.PlayOneShot(explosions[explosionIndex]);
		}
	}

	/// <summary>
	/// Plays explosions[index] directly; the star sounds pass StarTypes or StarType values as that
	/// index.
	/// </summary>
	private void SetExplosions(int index)
	{
		if (clipPlayer.enabled)
		{
			clipPlayer.PlayOneShot(explosions[index]);
		}
	}

	/// <summary>
	/// Cells with no block, such as power-up cells past the grid or in emptied spots, are skipped.
	/// </summary>
	private void DeleteNeighbors()
	{
		foreach (int i in neighbors)
		{
			int index = FindIndex(i);
			if (index != missing)
			{
				Destroy(blocks[index]);
				blocks.Remove(blocks[index]);
			}
		}
	}

	/// <summary>
	/// Drops the blocks above each removed cell down their column. realIndex names a column by its
	/// x and layer, so each column is compacted only once, starting from its lowest removed cell
	/// because neighbors was sorted. Example, width and height 4: with cells 1 and 9 removed, the
	/// blocks named 5 and 13 are renamed 1 and 5.
	/// </summary>
	private void RenameBlocks()
	{
		List<int> ignoreNumber = new List<int>();
		foreach (int i in neighbors)
		{
			int index = i;
			int add = i + width;
			int depthLevel = i / (width * height);
			int yvalue = i / width;
			int realIndex = (i % width) + (depthLevel * width);
			if (yvalue >= height)
			{
				yvalue = yvalue % height;
			}
			if (!ignoreNumber.Contains(realIndex))
			{
				// Scans every cell above the removed one and hands out consecutive names upward,
				// so the gaps close whatever their count.
				for (int j = yvalue; j < height - 1; j++)
				{
					int tempi = FindIndex(add);
					if (tempi != missing)
					{
						blocks[tempi].gameObject.name = index.ToString();
						index += width;
					}
					add += width;
				}
				ignoreNumber.Add(realIndex);
			}
		}
	}

	/// <summary>
	/// In each layer, when a column's bottom cell is empty, the first column to its right that has
	/// a bottom block is renamed into it, so columns slide left. Since the empty column is filled
	/// before j moves on, every gap closes in one pass: with column 0 empty, column 1 becomes 0,
	/// then column 2 becomes 1, and so on. It relies on RenameBlocks having dropped every non-empty
	/// column down to its bottom cell.
	/// </summary>
	private void RenameColumns()
	{
		for (int i = 0; i < depth; i++)
		{
			for (int j = 0; j < width; j++)
			{
				int index = j + (i * width * height);
				int spot = FindIndex(index);
				bool found = false;
				if (spot == missing)
				{
					int tempci = 0;
					int tempi = 0;
					for (int k = j + 1; k < width; k++)
					{
						tempci = k + (i * width * height);
						tempi = FindIndex(tempci);
						if (tempi != missing)
						{
							found = true;
							k = width;
						}
					}
					if (found && tempci % width < width)
					{
						blocks[tempi].gameObject.name = index.ToString();
						tempci += width;
						index += width;
						for (int k = 0; k < height - 1; k++)
						{
							tempi = FindIndex(tempci);
							if (tempi != missing)
							{
								blocks[tempi].gameObject.name = index.ToString();
								index += width;
							}
							tempci += width;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// When a whole depth layer has no blocks in its bottom row, every block at or beyond that
	/// layer is renumbered one layer lower. It runs from back to front, down to layer 0.
	/// </summary>
	private void RenameDepths()
	{
		for (int i = depth - 1; i >= 0; i--)
		{
			int count = 0;
			for (int j = 0; j < (width); j++)
			{
				int index = j + (i * width * height);
				int spot = FindIndex(index);
				if (spot == missing)
				{
					count++;
				}
			}
			// Example, 4 × 4 × 3 with layer 1 empty: the blocks named 32 to 47 become 16 to 31.
			if (count == width)
			{
				for (int k = 0; k < blocks.Count; k++)
				{
					int value = Convert.ToInt32(blocks[k].gameObject.name);
					if (value >= (i * height * width))
					{
						blocks[k].gameObject.name = ((value) - (width * height)).ToString();
					}
				}
			}
		}
	}

	/// <summary>
	/// Each block moves after stopTime to the position its new name gives, leaving time for the
	/// particles and sounds first.
	/// </summary>
	private void MoveBlocks()
	{
		for (int i = 0; i < blocks.Count; i++)
		{
			int index = Convert.ToInt32(blocks[i].gameObject.name);
			Vector3 vector = SetCorridinates(index, false);
			StartCoroutine(WaitToPositionBlocks(stopTime, blocks[i], vector));
		}
	}

	/// <summary>
	/// Turns a grid index into a world position: x = index % width, y = (index / width) % height, z
	/// = index / (width × height), each times size, with y raised by 0.15. With size 0.5 and a 4 ×
	/// 4 grid, index 21 gives (0.5, 0.65, 0.5). Particles are shifted half a block on every axis.
	/// </summary>
	private Vector3 SetCorridinates(int index, bool particals)
	{
		float add = particals ? size / 2 : 0;
		int depthLevel = index / (width * height);
		int yvalue = index / width;
		int xvalue = index % width;
		if (yvalue >= height)
		{
			yvalue %= height;
		}
		return new Vector3((xvalue * size) + add, (yvalue * size) + .15f + add, (depthLevel * size) + add);
	}

	IEnumerator WaitToPositionBlocks(float seconds, GameObject block, Vector3 vector)
	{
		yield return new WaitForSeconds(seconds);
		// The block is captured now, so a later tap that shrinks the list moves no other block. A
		// block that tap destroyed is skipped.
		if (block != null)
		{
			block.transform.position = vector;
		}
	}

	/// <summary>
	/// panelClosed is cleared at once so taps are ignored during the three-second pause. On a win,
	/// each earned star then appears in turn with its sound, half a second apart.
	/// </summary>
	IEnumerator OpenRestartPanel(bool winner)
	{
		panelClosed = false;
		yield return new WaitForSeconds(3);
		if (winner)
		{
			lblRestartText.text = "you won!\n\nwould you like\nto continue?";
		}
		else
		{
			lblRestartText.text = "Game over!\n\nyou still have blocks\nleft over. To win, you\nhave to match all the\nblocks.\n\nWould you like to try\nagain?";
		}
		panels[(int)PanelType.MainMenu].SetActive(true);
		panels[(int)PanelType.Options].SetActive(true);
		yield return new WaitForSeconds(.5f);
		if (winner)
		{
			if (star1.enabled)
			{
				yield return new WaitForSeconds(.5f);
				restartStars[(int)StarType.One].enabled = true;
				SetExplosions((int)StarType.One);
			}
			if (star2.enabled)
			{
				yield return new WaitForSeconds(.5f);
				restartStars[(int)StarType.Two].enabled = true;
				SetExplosions((int)StarType.Two);
			}
			if (star3.enabled)
			{
				yield return new WaitForSeconds(.5f);
				restartStars[(int)StarType.Three].enabled = true;
				SetExplosions((int)StarType.Three);
			}
		}
	}

	/// <summary>
	/// Plays the how-to frames in sequence: look, popping, finish, busted, done. With afterImage
	/// the after image stays at the end, otherwise the first image comes back.
	/// </summary>
	IEnumerator DoInfoAnimation(bool afterImage)
	{
		infoImages[(int)InfoType.Look].enabled = true;
		yield return new WaitForSeconds(1);
		infoImages[(int)InfoType.BlockPopping].enabled = true;
		SetExplosions((int)StarTypes.Star1);
		yield return new WaitForSeconds(.5f);
		infoImages[(int)InfoType.Look].enabled = false;
		if (afterImage)
		{
			infoImages[(int)InfoType.BlockStart].enabled = true;
		}
		infoImages[(int)InfoType.BlockPopping].enabled = false;
		infoImages[(int)InfoType.BlockFinish].enabled = true;
		SetExplosions((int)StarTypes.Star2);
		yield return new WaitForSeconds(.5f);
		infoImages[(int)InfoType.BlockFinish].enabled = false;
		infoImages[(int)InfoType.BlockBusted].enabled = true;
		SetExplosions((int)StarTypes.Star3);
		yield return new WaitForSeconds(.5f);
		infoImages[(int)InfoType.BlockBusted].enabled = false;
		infoImages[(int)InfoType.Done].enabled = true;
		yield return new WaitForSeconds(.5f);
		infoImages[(int)InfoType.Done].enabled = false;
		if (!afterImage)
		{
			yield return new WaitForSeconds(.5f);
			infoImages[(int)InfoType.Look].enabled = true;
		}
	}

	/// <summary>
	/// Switches between the two shuffle images three times and ends on the second.
	/// </summary>
	IEnumerator DoInfoShuffle()
	{
		infoImages[(int)InfoType.Look].enabled = true;
		yield return new WaitForSeconds(.5f);
		infoImages[(int)InfoType.Look].enabled = false;
		infoImages[(int)InfoType.BlockStart].enabled = true;
		yield return new WaitForSeconds(.5f);
		infoImages[(int)InfoType.Look].enabled = true;
		infoImages[(int)InfoType.BlockStart].enabled = false;
		yield return new WaitForSeconds(.5f);
		infoImages[(int)InfoType.Look].enabled = false;
		infoImages[(int)InfoType.BlockStart].enabled = true;
	}

	/// <summary>
	/// Runs the same frame sequence as DoInfoAnimation, on the purchase panel's images.
	/// </summary>
	IEnumerator DoPurchaseAnimation(bool afterImage)
	{
		purchaseImages[(int)InfoType.Look].enabled = true;
		yield return new WaitForSeconds(1);
		purchaseImages[(int)InfoType.BlockPopping].enabled = true;
		SetExplosions((int)StarTypes.Star1);
		yield return new WaitForSeconds(.5f);
		purchaseImages[(int)InfoType.Look].enabled = false;
		if (afterImage)
		{
			purchaseImages[(int)InfoType.BlockStart].enabled = true;
		}
		purchaseImages[(int)InfoType.BlockPopping].enabled = false;
		purchaseImages[(int)InfoType.BlockFinish].enabled = true;
		SetExplosions((int)StarTypes.Star2);
		yield return new WaitForSeconds(.5f);
		purchaseImages[(int)InfoType.BlockFinish].enabled = false;
		purchaseImages[(int)InfoType.BlockBusted].enabled = true;
		SetExplosions((int)StarTypes.Star3);
		yield return new WaitForSeconds(.5f);
		purchaseImages[(int)InfoType.BlockBusted].enabled = false;
		purchaseImages[(int)InfoType.Done].enabled = true;
		yield return new WaitForSeconds(.5f);
		purchaseImages[(int)InfoType.Done].enabled = false;
		if (!afterImage)
		{
			yield return new WaitForSeconds(.5f);
			purchaseImages[(int)InfoType.Look].enabled = true;
		}
	}

	/// <summary>
	/// Runs the same shuffle sequence as DoInfoShuffle, on the purchase panel's images.
	/// </summary>
	IEnumerator DoPurchaseShuffle()
	{
		purchaseImages[(int)InfoType.Look].enabled = true;
		yield return new WaitForSeconds(.5f);
		purchaseImages[(int)InfoType.Look].enabled = false;
		purchaseImages[(int)InfoType.BlockStart].enabled = true;
		yield return new WaitForSeconds(.5f);
		purchaseImages[(int)InfoType.Look].enabled = true;
		purchaseImages[(int)InfoType.BlockStart].enabled = false;
		yield return new WaitForSeconds(.5f);
		purchaseImages[(int)InfoType.Look].enabled = false;
		purchaseImages[(int)InfoType.BlockStart].enabled = true;
	}

	#region Creating Blocks
	/// <summary>
	/// Names run from 0 in x, then y, then layer order, so each name equals its grid index and each
	/// position matches SetCorridinates(name, false). The parameters hide the fields of the same
	/// names.
	/// </summary>
	private void loadBlocks(int depth, int height, int width)
	{
		float mx = 0, my = .15f, mz = 0;
		int name = 0;
		for (int i = 0; i < depth; i++)
		{
			my = .15f;
			for (int j = 0; j < height; j++)
			{
				mx = 0;
				for (int k = 0; k < width; k++)
				{
					blocks.Add(CreateBlock(mx, my, mz, name));
					mx += size;
					name++;
				}
				my += size;
			}
			mz += size;
		}
	}

	private GameObject CreateBlock(float pointx, float pointy, float pointz, int name)
	{
		// The colour is this value mod numberOfColors; numberOfColors is 3 to 9, so it stays
		// inside names and mats. Every entry of names has to be a tag defined in the project,
		// since Unity rejects unknown tags.
		int value = UnityEngine.Random.Range(0, 1367);
		int color = value % numberOfColors;
		GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
		cube.tag = names[color];
		cube.name = name.ToString();//unity can't find transform correctly so I will identify each block
		cube.transform.position = new Vector3(pointx, pointy, pointz);
		cube.transform.localScale = new Vector3(size, size, size);
		cube.renderer.material = mats[color];
		return cube;
	}
	#endregion

	#region Power Up Methods
	private void BlockBuster(int index)
	{
		neighbors.Add(index);
	}

	/// <summary>
	/// Adds every y cell of the tapped block's column in its own layer. Example, width and height
	/// 4: index 22 is in layer 1, so cells 18, 22, 26 and 30 are added.
	/// </summary>
	private void ColumnBuster(int index)
	{
		int depthLevel = index / (width * height);
		int findIndex = (index % width) + (depthLevel * width * height);
		for (int i = 0; i < height; i++)
		{
			if (!neighbors.Contains(findIndex))
			{
				neighbors.Add(findIndex);
			}
			findIndex += width;
		}
	}

	/// <summary>
	/// index / width counts rows across layers, so this clears the row within the tapped layer:
	/// index 22 with width 4 is row 5, cells 20 to 23.
	/// </summary>
	private void RowBuster(int index)
	{
		int yvalue = index / width;
		int findIndex = yvalue * width;
		for (int i = 0; i < width; i++)
		{
			if (!neighbors.Contains(findIndex))
			{
				neighbors.Add(findIndex);
			}
			findIndex++;
		}
	}

	/// <summary>
	/// Adds the tapped cell, its in-layer side neighbours that exist, and the cell one layer
	/// further back; it adds no cell one layer forward, and a cell past the last layer matches no
	/// block and is skipped later.
	/// </summary>
	private void GroupBuster(int index)
	{
		if (!neighbors.Contains(index))
		{
			neighbors.Add(index);
		}
		if (!MissingLeftNeighbor(index) && !neighbors.Contains(index - 1))
		{
			neighbors.Add(index - 1);
		}
		if (!MissingRightNeighbor(index) && !neighbors.Contains(index + 1))
		{
			neighbors.Add(index + 1);
		}
		if (!MissingBottomNeighbor(index) && !neighbors.Contains(index - width))
		{
			neighbors.Add(index - width);
		}
		if (!MissingTopNeighbor(index) && !neighbors.Contains(index + width))
		{
			neighbors.Add(index + width);
		}
		if (!neighbors.Contains(index + width * height))
		{
			neighbors.Add(index + width * height);
		}
	}

	/// <summary>
	/// A group of groups around the tapped cell. Side neighbours that the grid doesn't have are
	/// skipped, as GroupBuster skips them.
	/// </summary>
	private void BigGroupBuster(int index)
	{
		GroupBuster(index);
		if (!MissingLeftNeighbor(index))
		{
			GroupBuster(index - 1);
		}
		if (!MissingRightNeighbor(index))
		{
			GroupBuster(index + 1);
		}
		if (!MissingBottomNeighbor(index))
		{
			GroupBuster(index - width);
		}
		if (!MissingTopNeighbor(index))
		{
			GroupBuster(index + width);
		}
		// The group one layer back is added without a check; the Contains checks in GroupBuster
		// keep the overlapping cells from being listed twice.
		GroupBuster(index + width * height);
	}

	/// <summary>
	/// Clears the same row in every layer, a flat slab width × depth: with width and height 4 and
	/// depth 3, index 22 is y 1, so rows start at 4, 20 and 36.
	/// </summary>
	private void LayerBuster(int index)
	{
		int yvalue = (index / width) % height;
		int findIndex = yvalue * width;
		for (int i = 0; i < depth; i++)
		{
			RowBuster(findIndex);
			findIndex += width * height;
		}
	}

	/// <summary>
	/// Clears every cell with the tapped x across all heights and layers, a plane of height ×
	/// depth: x 2 gives 2, 6, 10, 14, 18 and so on.
	/// </summary>
	private void SliceBuster(int index)
	{
		int findIndex = index % width;
		for (int i = 0; i < depth; i++)
		{
			int temp = findIndex;
			for (int j = 0; j < height; j++)
			{
				if (!neighbors.Contains(temp))
				{
					neighbors.Add(temp);
				}
				temp += width;
			}
			findIndex += width * height;
		}
	}

	/// <summary>
	/// Takes the colour of the block that carries the tapped grid index.
	/// </summary>
	private void ColorBuster(int index)
	{
		string tag = blocks[FindIndex(index)].gameObject.tag;
		// Every block of that colour is listed, the tapped one included.
		for (int i = 0; i < blocks.Count; i++)
		{
			if (tag == blocks[i].gameObject.tag)
			{
				neighbors.Add(Convert.ToInt32(blocks[i].gameObject.name));
			}
		}
	}

	/// <summary>
	/// Re-rolls every block's colour among the colours that still remain.
	/// </summary>
	private void ShuffleBlocks()
	{
		// Only colours still on the board are used, so the shuffle never brings back a colour that
		// has been cleared.
		List<string> newTags = new List<string>();
		for (int i = 0; i < blocks.Count; i++)
		{
			if (!newTags.Contains(blocks[i].gameObject.tag))
			{
				newTags.Add(blocks[i].gameObject.tag);
			}
		}
		for (int i = 0; i < blocks.Count; i++)
		{
			int value = UnityEngine.Random.Range(0, 1367);
			int color = value % newTags.Count;
			blocks[i].gameObject.tag = newTags[color];
			// The material is found by the tag's position in names, keeping colour and tag in
			// step.
			blocks[i].gameObject.renderer.material = mats[Array.IndexOf(names, newTags[color])];
		}
	}
	#endregion

	#endregion

	#region Store Methods

	/// <summary>
	/// Credits coins both in the store inventory and in the saved count when a market purchase
	/// finishes.
	/// </summary>
	public void onMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
	{
		switch (pvi.ItemId)
		{
			case GameAssets.FIFTY_COIN_PACK_PRODUCT_ID:
				StoreInventory.GiveItem(GameAssets.COIN_CURRENCY.ItemId, 50);
				player.CoinCount += 50;
				break;
			case GameAssets.HUND_COIN_PACK_PRODUCT_ID:
				StoreInventory.GiveItem(GameAssets.COIN_CURRENCY.ItemId, 100);
				player.CoinCount += 100;
				break;
			case GameAssets.ONEFIFTY_COIN_PACK_PRODUCT_ID:
				StoreInventory.GiveItem(GameAssets.COIN_CURRENCY.ItemId, 150);
				player.CoinCount += 150;
				break;
			case GameAssets.TWOHUND_COIN_PACK_PRODUCT_ID:
				StoreInventory.GiveItem(GameAssets.COIN_CURRENCY.ItemId, 200);
				player.CoinCount += 200;
				break;
			case GameAssets.FOURHUND_COIN_PACK_PRODUCT_ID:
				StoreInventory.GiveItem(GameAssets.COIN_CURRENCY.ItemId, 400);
				player.CoinCount += 400;
				break;
		}
		// Refreshes coinsAvailable and the label, so later BuySelectedItem checks see the new
		// balance.
		UpdateCoins();
	}
	/// <summary>
	/// Reverses a coin pack in both places: the same amount is taken from the store inventory and
	/// from the saved count.
	/// </summary>
	public void onMarketRefund(PurchasableVirtualItem pvi)
	{
		switch (pvi.ItemId)
		{
			case GameAssets.FIFTY_COIN_PACK_PRODUCT_ID:
				StoreInventory.TakeItem(GameAssets.COIN_CURRENCY.ItemId, 50);
				player.CoinCount -= 50;
				break;
			case GameAssets.HUND_COIN_PACK_PRODUCT_ID:
				StoreInventory.TakeItem(GameAssets.COIN_CURRENCY.ItemId, 100);
				player.CoinCount -= 100;
				break;
			case GameAssets.ONEFIFTY_COIN_PACK_PRODUCT_ID:
				StoreInventory.TakeItem(GameAssets.COIN_CURRENCY.ItemId, 150);
				player.CoinCount -= 150;
				break;
			case GameAssets.TWOHUND_COIN_PACK_PRODUCT_ID:
				StoreInventory.TakeItem(GameAssets.COIN_CURRENCY.ItemId, 200);
				player.CoinCount -= 200;
				break;
			case GameAssets.FOURHUND_COIN_PACK_PRODUCT_ID:
				StoreInventory.TakeItem(GameAssets.COIN_CURRENCY.ItemId, 400);
				player.CoinCount -= 400;
				break;
		}
		UpdateCoins();
	}

	public void onItemPurchased(PurchasableVirtualItem pvi, string payload)
	{
	}

	public void onGoodEquipped(EquippableVG good)
	{
	}

	public void onGoodUnequipped(EquippableVG good)
	{
	}

	public void onGoodUpgrade(VirtualGood good, UpgradeVG currentUpgrade)
	{
	}

	public void onBillingSupported()
	{
	}

	public void onBillingNotSupported()
	{
	}

	public void onMarketPurchaseStarted(PurchasableVirtualItem pvi)
	{
	}

	public void onItemPurchaseStarted(PurchasableVirtualItem pvi)
	{
	}

	public void onMarketPurchaseCancelled(PurchasableVirtualItem pvi)
	{
		errorMsg = "Cancelled purchase.";
	}

	/// <summary>
	/// An empty message is replaced by a generic retry text in errorMsg.
	/// </summary>
	public void onUnexpectedErrorInStore(string message)
	{
		if (message == string.Empty)
		{
			errorMsg = "Something went wrong.\n Try Again Later.";
		}
		else
		{
			errorMsg = message;
		}
	}

	public void onCurrencyBalanceChanged(VirtualCurrency virtualCurrency, int balance, int amountAdded)
	{
	}

	public void onGoodBalanceChanged(VirtualGood good, int balance, int amountAdded)
	{
	}

	public void onRestoreTransactionsStarted()
	{
	}

	/// <summary>
	/// A successful restore clears errorMsg; a failed one leaves the last message in place.
	/// </summary>
	public void onRestoreTransactionsFinished(bool success)
	{
		if (success)
		{
			errorMsg = string.Empty;
		}
	}

	public void onIabServiceStarted()
	{
	}

	public void onIabServiceStopped()
	{
	}

	#endregion
}
