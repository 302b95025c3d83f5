/*
 * Loads one language table at a time and answers lookups from it. Language files become
 * ExternalTextAsset entries in languages, either copied from PlatformPluginsManager in OnAwake or
 * read from .txt files under the data path, and only after that does _isReady let
 * currentLanguageCode act. Setting the code parses the matching entry with ByteReader into
 * _dictionary and broadcasts OnLocalize, and Get reads that dictionary. The popup shows
 * SystemLanguage names while entries are named by two-letter codes, so the converters translate
 * between the two.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Localization manager has all the functions related to loading and retrieving localized values.
/// Other classes can use it to retrieve values for the active language.
/// </summary>
[AddComponentMenu("NGUI/Internal/Localization")]
public class Localization : SingletonBase<Localization>
{
	public string localPath	= "Localization";
	/// <summary>
	/// Each entry's name is the language code that currentLanguageCode is matched against.
	/// </summary>
	public List<ExternalTextAsset> languages	= new List<ExternalTextAsset>();
	public UIPopupList languageSelection;		// language selection popup
	public System.Action<string> onChangeLanguage;

	private string _code;
	public string currentLanguageCode {
		get {
			return _code;
		}
		// Before _isReady the code is only stored and nothing is loaded. After that, the popup
		// shows the matching language name, or English if that name is not listed. The first entry
		// named value is then loaded and saved as the "Language" setting. An empty or unmatched
		// code clears the dictionary, so Get returns keys unchanged.
		private set
		{
			_code = value;
			Debug.Log("_isReady : " + _isReady);
			if ( !_isReady )
				return;
			
			Debug.Log("currentLanguage : " + value );
			if( languageSelection != null )
			{
				string systemLanguage = ConvertIso639_1ToSystemLanguage(value);
				if( languageSelection.items.Contains(systemLanguage ) )
					languageSelection.selection = systemLanguage;
				else
					languageSelection.selection = SystemLanguage.English.ToString();
			}
			
			if ( !string.IsNullOrEmpty(value) )
			{
				if ( languages != null )
				{
					for ( int i = 0, imax = languages.Count; i < imax; ++i )
					{
						ExternalTextAsset ta = languages[i];
						if ( ta != null && ta.name == value )
						{
							Load(ta);
							Configuration.SetValue("Language", _code);
							return;
						}
					}
				} else {
					Debug.LogWarning("lang is null");
				}
			}
			
			_dictionary.Clear();
		}
	}
		
	Dictionary<string, string> _dictionary = new Dictionary<string, string>();
	
	protected override void OnAwake()
	{
		base.OnAwake();
		// Bundled assets are copied in and a language is applied here only on mobile or OSX.
		if(PlatformPluginsManager.IsMobile || PlatformPluginsManager.IsOSX)
		{
			TextAsset[] textAssets = PlatformPluginsManager.Instance.localizations;
			
			if( languageSelection != null )
			{
				languageSelection.items.Clear();
				foreach( var textAsset in textAssets )
				{
					string code = textAsset.name;
					string systemLanguage = ConvertIso639_1ToSystemLanguage(code);
					languageSelection.items.Add( systemLanguage );
				}
				
				languageSelection.items.Sort();
			}
			
			foreach( var textAsset in textAssets )
			{
				ExternalTextAsset eta = new ExternalTextAsset();
				eta.name = textAsset.name;
				eta.bytes = textAsset.bytes;
				eta.text = textAsset.text;
				languages.Add( eta );
			}

			// This must be set before the code is assigned, or the setter would only store the
			// code. The saved setting wins, and "en" is used when none is stored.
			_isReady = true;
			currentLanguageCode = Configuration.GetValue("Language") ?? "en";
		}
	}

	bool _isReady = false;
	
	/// <summary>
	/// Takes a popup name such as "Korean" and applies "ko", then passes the original name to
	/// onChangeLanguage. An unknown name maps to "en", and repeating the current code does nothing.
	/// </summary>
	public void ChangeLanguage( string language )
	{
		var languageCode = ConvertSystemLanguageToIso639_1( language );
		if( _code == languageCode )
			return;
		
		currentLanguageCode = languageCode;
		
		Debug.Log("Change Langeuage Code : " + currentLanguageCode );
		if( onChangeLanguage != null )
			onChangeLanguage.Invoke(language);
	}
	
	/// <summary>
	/// Load the specified asset.
	/// </summary>

	void Load (ExternalTextAsset asset)
	{
		Debug.LogWarning ("#### Load");
		_code = asset.name;
		ByteReader reader = new ByteReader(asset);
		// The parsed table replaces the old one before widgets are told to refresh through
		// OnLocalize.
		_dictionary = reader.ReadDictionary();
		
		// Notify all widgets
		UIRoot.Broadcast("OnLocalize", this);
	}
	
	void _ReadExternalAsset()
	{
		// Creates the folder when it is missing so GetFiles can scan it. Only .txt files count,
		// each named by its language code.
		string pathText = System.IO.Path.Combine(Application.dataPath, localPath);
		if( !System.IO.Directory.Exists(pathText))
			System.IO.Directory.CreateDirectory(pathText);
		
		List<string> languagePathList = new List<string>();
		
		string[] filelist = System.IO.Directory.GetFiles(pathText);
		foreach( string filePath in filelist )
		{
			string fileExtension =  System.IO.Path.GetExtension( filePath );
			if( fileExtension == ".txt" )
			{
				Debug.LogWarning("path : "  + filePath);
				languagePathList.Add( filePath );
			}
		}
		
		if( languageSelection != null )
		{
			languageSelection.items.Clear();
			foreach( var path in languagePathList )
			{
				string code = System.IO.Path.GetFileNameWithoutExtension(path);
				string systemLanguage = ConvertIso639_1ToSystemLanguage(code);
				languageSelection.items.Add( systemLanguage );
			}
			
			languageSelection.items.Sort();
		}
		
		_ReadAll(languagePathList);
	}

	void _ReadAll(List<string> languagePathList)
	{
		Debug.LogWarning("## _ReadAll");
		foreach( var path in languagePathList )
		{
			ExternalTextAsset eta = new ExternalTextAsset();
			eta.name = Path.GetFileNameWithoutExtension(path);
			eta.bytes = System.IO.File.ReadAllBytes(path);
			eta.text = System.IO.File.ReadAllText(path);
			languages.Add( eta );
		}
		
		// Marks loading as done but applies no language, so the code has to be set afterwards.
		_isReady = true;
	}
	
	/// <summary>
	/// Works like _ReadAll but yields one WWW request per file, so files load across frames;
	/// _isReady turns true only after the last file.
	/// </summary>
	IEnumerator _ReadAllAsync(List<string> languagePathList)
	{
		Debug.LogWarning("## _ReadAllAsync");
		foreach( var path in languagePathList )
		{
			WWW www = new WWW("file://" + path );
			yield return www;
			
			ExternalTextAsset eta = new ExternalTextAsset();			
			eta.name = Path.GetFileNameWithoutExtension(path);
			eta.bytes = www.bytes;
			eta.text = www.text;
			languages.Add(eta);
		}
		
		_isReady = true;
		Debug.LogWarning("## _ReadAllAsync " + _isReady);
	}

	/// <summary>
	/// Localize the specified value.
	/// </summary>
	
	public string Get (string key)
	{
		string val;

		// A " Mobile" variant wins over the plain key: Get("Play") returns the "Play Mobile" value
		// when present. A key found in neither form comes back unchanged.
		if (_dictionary.TryGetValue(key + " Mobile", out val)) return val;
		if (_dictionary.TryGetValue(key, out val)) return val;
		
		return key;
	}
	

	/// <summary>
	/// Localize the specified value.
	/// </summary>
	
	static public string Localize (string key)
	{
		// Returns the key itself when no instance exists.
		return Localization.Instance != null ? Localization.Instance.Get(key) : key;
	}

	/// <summary>
	/// 유니티 SystemLanguage를 iso639-1 코드로 바꾼다.
	/// </summary>
	
	static public string ConvertSystemLanguageToIso639_1( string language )
	{
		// An unsupported name, null included, logs a warning and falls back to "en", so the result
		// is never null.
		switch (language)
		{
		case "Korean":		return "ko";
		case "Japanese":	return "ja";
		case "Chinese":		return "zh";
		case "French":		return "fr";
		case "German":		return "de";
		case "Spanish":		return "es";
		case "Russian":		return "ru";
		case "Portuguese":	return "pt";
		case "English":		return "en";
		case "Italian":		return "it";
		default:
			Debug.LogWarning("지원하지 않는 언어를 감지하였습니다. " + language );
			return "en";
		}
	}
	
	static public string ConvertSystemLanguageToIso639_1( SystemLanguage language )
	{
		// Uses the enum's name: SystemLanguage.Korean gives "Korean" and then "ko".
		return ConvertSystemLanguageToIso639_1( language.ToString() );
	}
	
	static public string ConvertIso639_1ToSystemLanguage( string code )
	{
		// Reverses the name-to-code map, and an unknown code falls back to English.
		switch (code)
		{
		case "ko":	return SystemLanguage.Korean.ToString();
		case "ja":	return SystemLanguage.Japanese.ToString();
		case "zh":	return SystemLanguage.Chinese.ToString();
		case "fr":	return SystemLanguage.French.ToString();
		case "de":	return SystemLanguage.German.ToString();
		case "es":	return SystemLanguage.Spanish.ToString();
		case "ru":	return SystemLanguage.Russian.ToString();
		case "pt":	return SystemLanguage.Portuguese.ToString();
		case "en":	return SystemLanguage.English.ToString();
		case "it":	return SystemLanguage.Italian.ToString();
		default:
			Debug.LogWarning("지원하지 않는 언어를 감지하였습니다. " + code);
			return SystemLanguage.English.ToString();
		}
	}
}
