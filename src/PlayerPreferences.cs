/*
 * Keeps the player's profile, coins, lives, audio settings, power-up counts and per-level scores
 * in the PlayerPrefs key-value store, one key per value. Every property getter reloads its private
 * field from the store and returns it, and every setter writes both the field and the key. The
 * fields therefore act only as a cache, and their initializers never reach callers. The per-level
 * Level and HighScore properties address an element through the public index field, which callers
 * must set first. CreateNewPlayerPrefs seeds every key, DataReady reports whether that has
 * happened, and two methods call Flush on the store.
 */
using System;
using UnityEngine;

public class PlayerPreferences
{
	private string userName = string.Empty;
	private int coinCount = 50;
	private int livesCount = 5;
	private DateTime lifeTimer;
	private float timeTillDone;
	private int currentLevel = 1;
	private int lastLevel;
	private bool bgEnabled = true;
	private float bgLevel = .5f;
	private int bgClip;
	private bool soundEnabled = true;
	private float soundLevel = .5f;
	private int powerUp1 = 6;
	private int powerUp2 = 3;
	private int powerUp3 = 3;
	private int powerUp4 = 3;
	private int powerUp5 = 3;
	private int powerUp6 = 3;
	private int powerUp7 = 3;
	private int powerUp8 = 3;
	private int powerUp9 = 3;
	/// <summary>
	/// Both arrays hold 112 entries, so index must stay within 0 to 111 whenever Level or HighScore
	/// is used.
	/// </summary>
	private int[] highScore = new int[112];
	private int[] level = new int[112];
	/// <summary>
	/// Selects which level Level and HighScore read and write; because it is shared state, set it
	/// right before each access.
	/// </summary>
	public int index;

	public string UserName {

		get {
			userName = PlayerPrefs.GetString("userName");
			return userName;		
		}

		set {
			userName = value;
			PlayerPrefs.SetString("userName", userName);
		}

	}

	public int LivesCount {
		
		get {
			livesCount = PlayerPrefs.GetInt("livesCount");
			return livesCount;		
		}
		
		set {
			livesCount = value;
			PlayerPrefs.SetInt("livesCount", livesCount);
		}
		
	}

	public int CoinCount {
		
		get {
			coinCount = PlayerPrefs.GetInt("coinCount");
			return coinCount;		
		}
		
		set {
			coinCount = value;
			PlayerPrefs.SetInt("coinCount", coinCount);
		}
		
	}

	public DateTime LifeTimer {
		
		get {
			// Parses the text the setter wrote with DateTime.ToString; both conversions use the
			// current culture's date format.
			lifeTimer = Convert.ToDateTime(PlayerPrefs.GetString("lifeTimer"));
			return lifeTimer;		
		}
		
		set {
			lifeTimer = value;
			PlayerPrefs.SetString("lifeTimer", lifeTimer.ToString());
		}
		
	}

	public float TimeTillDone {
		
		get {
			timeTillDone = PlayerPrefs.GetFloat("timeTillDone");
			return timeTillDone;		
		}
		
		set {
			timeTillDone = value;
			PlayerPrefs.SetFloat("timeTillDone", timeTillDone);
		}
		
	}

	public int CurrentLevel {
		
		get {
			currentLevel = PlayerPrefs.GetInt("currentLevel");
			return currentLevel;		
		}
		
		set {
			currentLevel = value;
			PlayerPrefs.SetInt("currentLevel", currentLevel);
		}
		
	}

	public int LastLevel {
		
		get {
			lastLevel = PlayerPrefs.GetInt("lastLevel");
			return lastLevel;		
		}
		
		set {
			lastLevel = value;
			PlayerPrefs.SetInt("lastLevel", lastLevel);
		}
		
	}

	public bool BGEnabled {
		
		get {
			bgEnabled = PlayerPrefs.GetBool("bgEnabled");
			return bgEnabled;		
		}

		set {
			bgEnabled = value;
			PlayerPrefs.SetBool("bgEnabled", bgEnabled);
		}

	}

	public float BGLevel {
		
		get {
			bgLevel = PlayerPrefs.GetFloat("bgLevel");
			return bgLevel;		
		}

		set {
			bgLevel = value;
			PlayerPrefs.SetFloat("bgLevel", bgLevel);
		}

	}

	public int BGClip {

		get {
			bgClip = PlayerPrefs.GetInt("bgClip");
			return bgClip;		
		}

		set {
			bgClip = value;
			PlayerPrefs.SetInt("bgClip", bgClip);
		}

	}

	public bool SoundEnabled {
		
		get {
			soundEnabled = PlayerPrefs.GetBool("soundEnabled");
			return soundEnabled;		
		}

		set {
			soundEnabled = value;
			PlayerPrefs.SetBool("soundEnabled", soundEnabled);
		}

	}

	public float SoundLevel {
		
		get {
			soundLevel = PlayerPrefs.GetFloat("soundLevel");
			return soundLevel;		
		}

		set {
			soundLevel = value;
			PlayerPrefs.SetFloat("soundLevel", soundLevel);
		}

	}

	public int PowerUp1 {

		get {
			powerUp1 = PlayerPrefs.GetInt("powerUp1");
			return powerUp1;
		}

		set {
			powerUp1 = value;
			PlayerPrefs.SetInt("powerUp1", powerUp1);
		}

	}

	public int PowerUp2 {

		get {
			powerUp2 = PlayerPrefs.GetInt("powerUp2");
			return powerUp2;
		}

		set {
			powerUp2 = value;
			PlayerPrefs.SetInt("powerUp2", powerUp2);
		}
		
	}

	public int PowerUp3 {

		get {
			powerUp3 = PlayerPrefs.GetInt("powerUp3");
			return powerUp3;
		}

		set {
			powerUp3 = value;
			PlayerPrefs.SetInt("powerUp3", powerUp3);
		}
		
	}

	public int PowerUp4 {

		get {
			powerUp4 = PlayerPrefs.GetInt("powerUp4");
			return powerUp4;
		}

		set {
			powerUp4 = value;
			PlayerPrefs.SetInt("powerUp4", powerUp4);
		}
		
	}

	public int PowerUp5 {

		get {
			powerUp5 = PlayerPrefs.GetInt("powerUp5");
			return powerUp5;
		}

		set {
			powerUp5 = value;
			PlayerPrefs.SetInt("powerUp5", powerUp5);
		}
		
	}

	public int PowerUp6 {

		get {
			powerUp6 = PlayerPrefs.GetInt("powerUp6");
			return powerUp6;
		}

		set {
			powerUp6 = value;
			PlayerPrefs.SetInt("powerUp6", powerUp6);
		}
		
	}

	public int PowerUp7 {

		get {
			powerUp7 = PlayerPrefs.GetInt("powerUp7");
			return powerUp7;
		}

		set {
			powerUp7 = value;
			PlayerPrefs.SetInt("powerUp7", powerUp7);
		}
		
	}

	public int PowerUp8 {

		get {
			powerUp8 = PlayerPrefs.GetInt("powerUp8");
			return powerUp8;
		}

		set {
			powerUp8 = value;
			PlayerPrefs.SetInt("powerUp8", powerUp8);
		}
		
	}

	public int PowerUp9 {

		get {
			powerUp9 = PlayerPrefs.GetInt("powerUp9");
			return powerUp9;
		}

		set {
			powerUp9 = value;
			PlayerPrefs.SetInt("powerUp9", powerUp9);
		}
		
	}

	public int Level {
		
		get {
			// The key joins the prefix with the index: index 7 gives "level7", so each level keeps
			// its own stored value.
			level[index] = PlayerPrefs.GetInt("level" + index.ToString());
			return level[index];		
		}

		set {
			level[index] = value;
			PlayerPrefs.SetInt("level" + index.ToString(), level[index]);
		}
	}

	public int HighScore {
		
		get {
			highScore[index] = PlayerPrefs.GetInt("highScore" + index.ToString());
			return highScore[index];		
		}

		set {
			highScore[index] = value;	
			PlayerPrefs.SetInt("highScore" + index.ToString(), highScore[index]);							
		}
	}
	
	/// <summary>
	/// Treats the userName key as the marker that CreateNewPlayerPrefs, or the UserName setter, has
	/// run.
	/// </summary>
	public bool DataReady() {
		return PlayerPrefs.HasKey("userName");
	}

	public void DeletePlayerPrefs() {
		// Removes every key in the store, not only the ones this class writes; DataReady then
		// returns false.
		PlayerPrefs.DeleteAll();
	}

	
	/// <summary>
	/// Writes the starting values through the property setters, so each value lands in the store
	/// under its own key.
	/// </summary>
	public void CreateNewPlayerPrefs(string value) {
	
		UserName = value;
		CoinCount = 50;
		LivesCount = 5;
		LifeTimer = DateTime.Now;
		// 30 * 60 evaluates to 1800 and is stored as a float.
		TimeTillDone = 30 * 60;
		CurrentLevel = 1;
		LastLevel = 1;
		BGEnabled = true;
		BGLevel = .5f;
		BGClip = 0;
		SoundEnabled = true;
		SoundLevel = .5f;
		PowerUp1 = 6;
        PowerUp2 = 3;
		PowerUp3 = 3;
		PowerUp4 = 3;
		PowerUp5 = 3;
		PowerUp6 = 3;
		PowerUp7 = 3;
		PowerUp8 = 3;
		PowerUp9 = 3;

		// Zeroes the level and highScore keys for indexes 0 to 111. When the loop ends, index is
		// 112, so it must be reset before Level or HighScore is used again.
		for (index = 0; index < 112; index++) {
			Level = 0;
			HighScore = 0;
		}
		PlayerPrefs.Flush();
	}

	/// <summary>
	/// Lets callers flush the store on demand, since the property setters write keys but never call
	/// Flush.
	/// </summary>
	public void PlayerPrefsSave() {
		PlayerPrefs.Flush();
	}

}
