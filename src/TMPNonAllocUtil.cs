using TMPro;

namespace LORNEREX
{
	/// <summary>
	/// Puts a number into a TextMeshPro text for counters that change often (scores, timers,
	/// chains). The digits are built in a shared buffer, and the text is only set when they differ
	/// from what it shows, so an unchanged value allocates nothing.
	/// </summary>
	public static class TMPNonAllocUtil
	{
		/// <summary>
		/// Room for an int's sign and ten digits plus a suffix.
		/// </summary>
		private static char[] buffer = new char[32];

		/// <summary>
		/// digits: the number of digits shown, 0 for as many as needed. A value too large for it
		/// shows as all nines (99 for 2 digits), and with zeroPadding shorter values get leading
		/// zeros (5 shows as "05"). suffix: text put after the number, e.g. a unit; none when null.
		/// </summary>
		public static void SetCharNonAlloc(this TMP_Text text, int num, bool zeroPadding = false, int digits = 0, string suffix = null)
		{
			if (text == null)
			{
				return;
			}

			bool minus = num < 0;
			// A long keeps int.MinValue positive.
			long value = minus ? -(long)num : num;
			if (digits > 0 && digits < 19)
			{
				long max = 1;
				for (int i = 0; i < digits; i++)
				{
					max *= 10;
				}
				if (value >= max)
				{
					value = max - 1;
				}
			}

			int suffixLength = (suffix != null) ? suffix.Length : 0;
			int numLength = 1;
			for (long v = value / 10; v > 0; v /= 10)
			{
				numLength++;
			}
			if (zeroPadding && digits > numLength)
			{
				numLength = digits;
			}
			int length = (minus ? 1 : 0) + numLength + suffixLength;
			if (buffer.Length < length)
			{
				buffer = new char[length];
			}

			int pos = 0;
			if (minus)
			{
				buffer[pos++] = '-';
			}
			// Digits are written from the last one back, zeros filling the padding.
			for (int i = pos + numLength - 1; i >= pos; i--)
			{
				buffer[i] = (char)('0' + (int)(value % 10));
				value /= 10;
			}
			pos += numLength;
			for (int i = 0; i < suffixLength; i++)
			{
				buffer[pos++] = suffix[i];
			}

			if (IsSame(text.text, length))
			{
				return;
			}
			text.SetText(new string(buffer, 0, length));
		}

		private static bool IsSame(string current, int length)
		{
			if (current == null || current.Length != length)
			{
				return false;
			}
			for (int i = 0; i < length; i++)
			{
				if (current[i] != buffer[i])
				{
					return false;
				}
			}
			return true;
		}
	}
}
