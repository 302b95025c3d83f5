// A stand-in for the Unity engine, written for this project: text assets.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// A text or binary file served by Resources. The public constructors are for the host and tests
	/// (Unity's own is internal).
	/// </summary>
	public class TextAsset : Object
	{
		string m_Text;
		byte[] m_Bytes;

		/// <summary>An asset named <paramref name="name"/> holding <paramref name="text"/> (bytes are its UTF-8 form).</summary>
		public TextAsset(string name, string text)
		{
			this.name = name;
			m_Text = text == null ? "" : text;
			m_Bytes = Encoding.UTF8.GetBytes(m_Text);
		}

		/// <summary>An asset named <paramref name="name"/> holding <paramref name="bytes"/> (text is their UTF-8 reading).</summary>
		public TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_Bytes = bytes == null ? new byte[0] : (byte[])bytes.Clone();
			m_Text = Decode(m_Bytes);
		}

		/// <summary>The file's content as text (UTF-8, a byte order mark dropped).</summary>
		public string text
		{
			get { return m_Text; }
		}

		/// <summary>The file's raw content.</summary>
		public byte[] bytes
		{
			get { return m_Bytes; }
		}

		internal static string Decode(byte[] bytes)
		{
			using (StreamReader reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
				return reader.ReadToEnd();
		}
	}
}
