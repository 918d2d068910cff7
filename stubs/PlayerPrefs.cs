using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

/// <summary>
/// Stand-in for the game's file-backed saved-data class. Values live in memory, are read from a
/// JSON file on first use and written by Flush. The file is playerprefs.json in the working
/// directory, or the path in the PLAYERPREFS_FILE environment variable.
/// </summary>
public static class PlayerPrefs
{
	private static Dictionary<string, string> values;
	private static string loadedPath;

	private static Dictionary<string, string> Values
	{
		get
		{
			string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json";
			if (path != loadedPath)
			{
				values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
				loadedPath = path;
			}
			return values;
		}
	}

	private static string Get(string key)
	{
		string value;
		return Values.TryGetValue(key, out value) ? value : null;
	}

	public static string GetString(string key) { return Get(key) ?? string.Empty; }
	public static int GetInt(string key) { return Get(key) == null ? 0 : int.Parse(Get(key), CultureInfo.InvariantCulture); }
	public static float GetFloat(string key) { return Get(key) == null ? 0f : float.Parse(Get(key), CultureInfo.InvariantCulture); }
	public static bool GetBool(string key) { return Get(key) == bool.TrueString; }
	public static void SetString(string key, string value) { Values[key] = value; }
	public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
	public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); }
	public static void SetBool(string key, bool value) { Values[key] = value.ToString(); }
	public static bool HasKey(string key) { return Values.ContainsKey(key); }

	public static void DeleteAll()
	{
		Values.Clear();
		File.Delete(loadedPath);
	}

	public static void Flush()
	{
		string json = JsonSerializer.Serialize(Values);
		File.WriteAllText(loadedPath, json);
	}
}
