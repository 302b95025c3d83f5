// A stand-in for the Unity engine, written for this project: player preferences kept in a plain file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Key/value preferences in the file "PlayerPrefs.txt" under Application.persistentDataPath: read on first
	/// use (again when that path changes), written on Save and on every change. Only strings are stored, one
	/// entry a line: kind (s), key and value, separated by tabs, with \t, \n, \r and \\ escaped.
	/// </summary>
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.txt";

		static Dictionary<string, string> s_Values;
		static string s_LoadedFrom;

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			string value;
			if (Values.TryGetValue(key, out value))
				return value;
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

		static Dictionary<string, string> Values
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

		static Dictionary<string, string> Read(string path)
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			if (!File.Exists(path))
				return values;

			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3 || parts[0] != "s")
					continue;
				values[Unescape(parts[1])] = Unescape(parts[2]);
			}
			return values;
		}

		static void Write()
		{
			Dictionary<string, string> values = Values;
			string path = FilePath;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in values)
				sb.Append("s\t").Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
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
