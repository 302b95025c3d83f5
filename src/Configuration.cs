using UnityEngine;

/// <summary>
/// Persistent string settings, kept across runs in PlayerPrefs and saved at once on each change.
/// A missing key reads as null.
/// </summary>
public static class Configuration
{
	public static string GetValue(string key)
	{
		if (!PlayerPrefs.HasKey(key))
			return null;
		return PlayerPrefs.GetString(key);
	}

	public static void SetValue(string key, string value)
	{
		PlayerPrefs.SetString(key, value ?? string.Empty);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// True only for a value stored as a bool's text ("True"/"true"); missing or other values are false.
	/// </summary>
	public static bool GetBool(string key)
	{
		bool result;
		return bool.TryParse(GetValue(key), out result) && result;
	}
}
