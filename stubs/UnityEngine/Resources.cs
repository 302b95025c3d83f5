// A stand-in for the Unity engine, written for this project: Resources (assets from Assets/Resources, prefabs the host registers).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Serves assets by path without extension, relative to <c>Path.Combine(Application.dataPath, "Resources")</c>,
	/// with '/' between folders (matched exactly first, else ignoring case):
	/// <list type="bullet">
	/// <item>.png files become a Texture2D, .obj files a Mesh, .mat files a Material (a name only);</item>
	/// <item>any other file a TextAsset (text and bytes); ".meta" and hidden files are skipped;</item>
	/// <item>GameObject prefabs that the host registers with <see cref="RegisterPrefab"/>: Load returns the
	/// prefab itself, callers Instantiate it.</item>
	/// </list>
	/// Every asset is named after its file (name without extension) and loaded once per file.
	/// </summary>
	public static class Resources
	{
		static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		/// <summary>
		/// For the host: serves <paramref name="prefab"/> at <paramref name="path"/> (e.g. "Prefab/Hole/M3"); null
		/// removes it. The prefab is marked as a prefab asset, out of the world (no frame messages, not found by
		/// Find) until cloned; its active flag is kept.
		/// </summary>
		public static void RegisterPrefab(string path, GameObject prefab)
		{
			string key = Normalize(path);
			if (prefab == null)
			{
				s_Prefabs.Remove(key);
				return;
			}
			prefab.MarkAsPrefab();
			s_Prefabs[key] = prefab;
		}

		/// <summary>The first asset at <paramref name="path"/> of the given type, or null.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null)
				return null;
			if (systemTypeInstance == null)
				systemTypeInstance = typeof(Object);
			string key = Normalize(path);

			GameObject prefab;
			if (s_Prefabs.TryGetValue(key, out prefab) && prefab != null && systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
				return prefab;

			int slash = key.LastIndexOf('/');
			string folder = slash < 0 ? "" : key.Substring(0, slash);
			string name = slash < 0 ? key : key.Substring(slash + 1);
			string dir = ResolveFolder(folder);
			if (dir == null || name.Length == 0)
				return null;

			List<string> files = new List<string>();
			List<string> others = new List<string>();
			foreach (string file in Files(dir, false))
			{
				string fileName = Path.GetFileNameWithoutExtension(file);
				if (fileName == name)
					files.Add(file);
				else if (string.Equals(fileName, name, StringComparison.OrdinalIgnoreCase))
					others.Add(file);
			}
			files.AddRange(others);

			foreach (string file in files)
			{
				Type kind = KindOf(file);
				if (kind == null || !systemTypeInstance.IsAssignableFrom(kind))
					continue;
				Object asset = LoadFile(file, kind);
				if (asset != null)
					return asset;
			}
			return null;
		}

		/// <summary>
		/// Every asset of the given type in the folder <paramref name="path"/> and its subfolders (ordered by
		/// path), with the prefabs registered under it; if <paramref name="path"/> names a file, that asset.
		/// </summary>
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			if (path == null)
				return new Object[0];
			if (systemTypeInstance == null)
				systemTypeInstance = typeof(Object);
			string key = Normalize(path);
			string dir = ResolveFolder(key);
			if (dir == null)
			{
				Object single = Load(key, systemTypeInstance);
				return single == null ? new Object[0] : new Object[] { single };
			}

			List<KeyValuePair<string, Object>> found = new List<KeyValuePair<string, Object>>();
			foreach (string file in Files(dir, true))
			{
				Type kind = KindOf(file);
				if (kind == null || !systemTypeInstance.IsAssignableFrom(kind))
					continue;
				Object asset = LoadFile(file, kind);
				if (asset == null)
					continue;
				string relative = Path.GetRelativePath(dir, file).Replace('\\', '/');
				found.Add(new KeyValuePair<string, Object>(relative, asset));
			}

			if (systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
			{
				string prefix = key.Length == 0 ? "" : key + "/";
				foreach (KeyValuePair<string, GameObject> pair in s_Prefabs)
				{
					if (pair.Value != null && pair.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
						found.Add(new KeyValuePair<string, Object>(pair.Key.Substring(prefix.Length), pair.Value));
				}
			}

			found.Sort(delegate(KeyValuePair<string, Object> a, KeyValuePair<string, Object> b)
			{
				int c = string.Compare(a.Key, b.Key, StringComparison.OrdinalIgnoreCase);
				return c != 0 ? c : string.CompareOrdinal(a.Key, b.Key);
			});
			Object[] result = new Object[found.Count];
			for (int i = 0; i < result.Length; i++)
				result[i] = found[i].Value;
			return result;
		}

		/// <summary>Every live GameObject or component of the type, active or not, registered prefabs included.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Object.FindAll(type, true, false).ToArray();
		}

		static string Root
		{
			get { return Path.Combine(Application.dataPath, "Resources"); }
		}

		static string Normalize(string path)
		{
			return (path ?? "").Replace('\\', '/').Trim('/');
		}

		/// <summary>The folder under Root named by '/'-separated segments, matched exactly first, else ignoring case.</summary>
		static string ResolveFolder(string folder)
		{
			string current = Root;
			if (!Directory.Exists(current))
				return null;
			if (folder.Length == 0)
				return current;
			foreach (string segment in folder.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string next = Path.Combine(current, segment);
				if (!Directory.Exists(next))
				{
					next = null;
					foreach (string sub in Directory.GetDirectories(current))
					{
						if (string.Equals(Path.GetFileName(sub), segment, StringComparison.OrdinalIgnoreCase))
						{
							next = sub;
							break;
						}
					}
					if (next == null)
						return null;
				}
				current = next;
			}
			return current;
		}

		static IEnumerable<string> Files(string dir, bool recursive)
		{
			List<string> files = new List<string>();
			foreach (string file in Directory.GetFiles(dir, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
			{
				string fileName = Path.GetFileName(file);
				if (fileName.StartsWith(".", StringComparison.Ordinal) || fileName.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
					continue;
				files.Add(file);
			}
			files.Sort(StringComparer.Ordinal);
			return files;
		}

		/// <summary>The asset type a file becomes.</summary>
		static Type KindOf(string file)
		{
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
			case ".png":
				return typeof(Texture2D);
			case ".obj":
				return typeof(Mesh);
			case ".mat":
				return typeof(Material);
			default:
				return typeof(TextAsset);
			}
		}

		static Object LoadFile(string file, Type kind)
		{
			string full = Path.GetFullPath(file);
			Object asset;
			if (s_Cache.TryGetValue(full, out asset) && asset != null)
				return asset;

			string name = Path.GetFileNameWithoutExtension(full);
			if (kind == typeof(Texture2D))
			{
				Texture2D texture = new Texture2D(2, 2);
				if (!texture.LoadImage(File.ReadAllBytes(full)))
					Debug.LogWarning("Resources: not a PNG image: " + full);
				asset = texture;
			}
			else if (kind == typeof(Mesh))
			{
				asset = Mesh.FromObj(name, File.ReadAllText(full));
			}
			else if (kind == typeof(Material))
			{
				asset = new Material(Shader.Find("Diffuse"));
			}
			else
			{
				asset = new TextAsset(name, File.ReadAllBytes(full));
			}
			asset.name = name;
			s_Cache[full] = asset;
			return asset;
		}
	}
}
