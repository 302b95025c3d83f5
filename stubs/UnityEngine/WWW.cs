// A stand-in for the Unity engine, written for this project: WWW (local files only, there is no network).
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// A download. "file://" addresses and plain paths are read from the disk at once (isDone is true at once);
	/// any other address fails with the error "no network". A coroutine that yields it goes on when it is done.
	/// </summary>
	public class WWW : YieldInstruction
	{
		readonly byte[] m_Bytes;
		readonly string m_Error;

		public WWW(string url)
		{
			m_Bytes = new byte[0];

			string path = LocalPath(url);
			if (path == null)
			{
				m_Error = "no network";
				return;
			}

			try
			{
				m_Bytes = File.ReadAllBytes(path);
			}
			catch (Exception e)
			{
				m_Error = "Couldn't open file " + path + ": " + e.Message;
			}
		}

		/// <summary>Null when the download succeeded.</summary>
		public string error
		{
			get { return m_Error; }
		}

		public bool isDone
		{
			get { return true; }
		}

		public byte[] bytes
		{
			get { return m_Bytes; }
		}

		/// <summary>The bytes read as UTF-8 text (a byte order mark dropped).</summary>
		public string text
		{
			get { return TextAsset.Decode(m_Bytes); }
		}

		/// <summary>A new texture made from the bytes (a PNG image); each call makes a new one.</summary>
		public Texture2D texture
		{
			get
			{
				Texture2D texture = new Texture2D(2, 2);
				texture.LoadImage(m_Bytes);
				return texture;
			}
		}

		/// <summary>Nothing is held open: the bytes were read at once.</summary>
		public void Dispose()
		{
		}

		internal override bool KeepWaiting
		{
			get { return !isDone; }
		}

		/// <summary>The file path of a "file://" address or a plain path; null for any other address.</summary>
		static string LocalPath(string url)
		{
			if (string.IsNullOrEmpty(url))
				return null;
			const string scheme = "file://";
			if (url.StartsWith(scheme, StringComparison.OrdinalIgnoreCase))
				return url.Substring(scheme.Length);
			int colon = url.IndexOf("://", StringComparison.Ordinal);
			if (colon > 0)
				return null;
			return url;
		}
	}
}
