// A stand-in for the Unity engine, written for this project: player preferences kept in a plain file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Key/value preferences in the file "PlayerPrefs.txt" under Application.persistentDataPath: read on first
	/// use (again when that path changes), written on Save and on every change. One entry a line:
	/// kind (s, i or f), key and value, separated by tabs, with \t, \n, \r and \\ escaped.
	/// </summary>
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.txt";

		static Dictionary<string, object> s_Values;
		static string s_LoadedFrom;

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			object value;
			if (Values.TryGetValue(key, out value) && value is string)
				return (string)value;
			return defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value == null ? "" : value;
			Write();
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void Save()
		{
			Write();
		}

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, FileName); }
		}

		static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (s_Values == null || s_LoadedFrom != path)
				{
					s_Values = Read(path);
					s_LoadedFrom = path;
				}
				return s_Values;
			}
		}

		static Dictionary<string, object> Read(string path)
		{
			Dictionary<string, object> values = new Dictionary<string, object>();
			if (!File.Exists(path))
				return values;

			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
					continue;
				string key = Unescape(parts[1]);
				string text = Unescape(parts[2]);
				switch (parts[0])
				{
				case "s":
					values[key] = text;
					break;
				case "i":
					int i;
					if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
						values[key] = i;
					break;
				case "f":
					float f;
					if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
						values[key] = f;
					break;
				}
			}
			return values;
		}

		static void Write()
		{
			Dictionary<string, object> values = Values;
			string path = FilePath;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in values)
			{
				string kind;
				string text;
				if (pair.Value is int)
				{
					kind = "i";
					text = ((int)pair.Value).ToString(CultureInfo.InvariantCulture);
				}
				else if (pair.Value is float)
				{
					kind = "f";
					text = ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture);
				}
				else
				{
					kind = "s";
					text = (string)pair.Value;
				}
				sb.Append(kind).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(text)).Append('\n');
			}
			string folder = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(folder))
				Directory.CreateDirectory(folder);
			File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
		}

		static string Escape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			foreach (char c in s)
			{
				switch (c)
				{
				case '\\': sb.Append("\\\\"); break;
				case '\t': sb.Append("\\t"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					switch (n)
					{
					case 't': sb.Append('\t'); break;
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					default: sb.Append(n); break;
					}
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}
	}
}
