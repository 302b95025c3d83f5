using UnityEngine;

namespace RPlus
{
	public static class Helper
	{
		/// <summary>
		/// Keeps the characters of a number: digits, a minus only as the first character kept and
		/// the first decimal point. Control characters (backspace 8, '\r', '\n') pass through, since
		/// UINumericInput2.OnInput handles them after filtering.
		/// </summary>
		public static string FilterNumeric(string input)
		{
			if (string.IsNullOrEmpty(input))
				return input;

			System.Text.StringBuilder result = new System.Text.StringBuilder(input.Length);
			bool hasNumberChar = false;
			bool hasPoint = false;
			foreach (char c in input)
			{
				if (c < ' ')
				{
					result.Append(c);
				}
				else if (c >= '0' && c <= '9')
				{
					result.Append(c);
					hasNumberChar = true;
				}
				else if (c == '-' && !hasNumberChar)
				{
					result.Append(c);
					hasNumberChar = true;
				}
				else if (c == '.' && !hasPoint)
				{
					result.Append(c);
					hasPoint = true;
					hasNumberChar = true;
				}
			}
			return result.ToString();
		}
	}
}
