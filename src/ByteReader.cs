/*
 * Reads a byte buffer as UTF-8 lines through a cursor that only moves forward; ReadDictionary
 * calls ReadLine until the buffer is used up and keeps each key=value pair.
 */
using System.Collections.Generic;

public class ByteReader
{
	byte[] mBuffer;
	int mOffset = 0;

	public ByteReader (byte[] bytes) { mBuffer = bytes; }

	public ByteReader (UnityEngine.TextAsset asset) { mBuffer = asset.bytes; }

	public ByteReader (ExternalTextAsset asset) { mBuffer = asset.bytes; }

	public bool canRead { get { return (mBuffer != null && mOffset < mBuffer.Length); } }

	static string ReadLine (byte[] buffer, int start, int count)
	{
		return System.Text.Encoding.UTF8.GetString(buffer, start, count);
	}

	/// <summary>
	/// Skips bytes below 32 (blank lines, CR/LF pairs), then returns the text up to the next CR or
	/// LF. At the buffer end the extra ++end keeps an unterminated last line whole: "ab" gives
	/// count 3-0-1=2. Returns null when nothing is left.
	/// </summary>
	public string ReadLine ()
	{
		int max = mBuffer.Length;

		while (mOffset < max && mBuffer[mOffset] < 32) ++mOffset;

		int end = mOffset;

		if (end < max)
		{
			for (; ; )
			{
				if (end < max)
				{
					int ch = mBuffer[end++];
					if (ch != '\n' && ch != '\r') continue;
				}
				else ++end;

				string line = ReadLine(mBuffer, mOffset, end - mOffset - 1);
				mOffset = end;
				return line;
			}
		}

		mOffset = max;
		return null;
	}

	public System.Collections.Generic.Dictionary<string, string> ReadDictionary ()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		char[] separator = new char[] { '=' };

		while (canRead)
		{
			string line = ReadLine();
			if (line == null) break;

			// Splits at the first '=' only. A line with an empty key or value is dropped, a
			// repeated key keeps its last value, and "$n" becomes a newline.
			string[] split = line.Split(separator, 2,
				System.StringSplitOptions.RemoveEmptyEntries);
			if (split.Length == 2)
			{
				string key = split[0].Trim();
				string val = split[1].Trim();
				val = val.Replace("$n", "\n");
				dict[key] = val;
			}

		}
		return dict;
	}
}
