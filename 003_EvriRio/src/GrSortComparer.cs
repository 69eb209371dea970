/*
 * Builds a sort order in which Greek letters, accented or not, sort together with the Latin
 * letters that look like them. Each character is mapped to a key character, and strings are
 * compared key by key. The char and string forms of Convert produce those keys, and the two
 * Compare methods use them. Characters not listed in the table keep their own code as key.
 */
using System;
using System.Text;

namespace EvriRio
{
	public class GrSortComparer
	{
		/// <summary>
		/// Entries come in pairs: an even index holds a source character and the next index holds
		/// its key. For example, 'Α' and 'A' both map to 'A', so they compare as equal. Latin
		/// letters with no Greek lookalike get keys after the last Greek key, so 'c' (key 'Y')
		/// sorts after 'ω' (key 'X').
		/// </summary>
		private static char[] greekCharsSortedTable = { 'Ά', 'A', 'Α', 'A', 'ά', 'A', 'α', 'A', 'A', 'A', 'a', 'A'
				, 'Β', 'B', 'β', 'B', 'B', 'B', 'b', 'B'
				, 'Γ', 'C', 'γ', 'C'
				, 'Δ', 'D', 'δ', 'D'
				, 'Έ', 'E', 'Ε', 'E', 'έ', 'E', 'ε', 'E', 'E', 'E', 'e', 'E'
				, 'Ζ', 'F', 'ζ', 'F', 'Z', 'F', 'z', 'F'
				, 'Ή', 'G', 'Η', 'G', 'ή', 'G', 'η', 'G', 'H', 'G', 'h', 'G'
				, 'Θ', 'H', 'θ', 'H'
				, 'Ϊ', 'I', 'Ί', 'I', 'Ι', 'I', 'ϊ', 'I', 'ί', 'I', 'ι', 'I', 'ΐ', 'I', 'I', 'I', 'i', 'I'
				, 'Κ', 'J', 'κ', 'J', 'K', 'J', 'k', 'J'
				, 'Λ', 'K', 'λ', 'K'
				, 'Μ', 'L', 'μ', 'L', 'M', 'L', 'm', 'L'
				, 'Ν', 'M', 'ν', 'M', 'N', 'M', 'n', 'M'
				, 'Ξ', 'N', 'ξ', 'N'
				, 'Ό', 'O', 'Ο', 'O', 'ό', 'O', 'ο', 'O', 'O', 'O', 'o', 'O'
				, 'Π', 'P', 'π', 'P'
				, 'Ρ', 'Q', 'ρ', 'Q'
				, 'Σ', 'R', 'σ', 'R', 'ς', 'R'
				, 'Τ', 'S', 'τ', 'S', 'T', 'S', 't', 'S'
				, 'Ύ', 'T', 'Ϋ', 'T', 'Υ', 'T', 'ϋ', 'T', 'ύ', 'T', 'ΰ', 'T', 'υ', 'T', 'Y', 'T', 'y', 'T'
				, 'Φ', 'U', 'φ', 'U'
				, 'Χ', 'V', 'χ', 'V', 'X', 'V', 'x', 'V'
				, 'Ψ', 'W', 'ψ', 'W'
				, 'Ώ', 'X', 'Ω', 'X', 'ώ', 'X', 'ω', 'X'
				, 'C', 'Y', 'c', 'Y'
				, 'D', 'Z', 'd', 'Z'
				, 'F', '[', 'f', '['
				, 'G', '\\', 'g', '\\'
				, 'J', ']', 'j', ']'
				, 'L', '^', 'l', '^'
				, 'P', '_', 'p', '_'
				, 'Q', '`', 'q', '`'
				, 'R', 'a', 'r', 'a'
				, 'S', 'b', 's', 'b'
				, 'U', 'c', 'u', 'c'
				, 'V', 'd', 'v', 'd'
				, 'W', 'e', 'w', 'e' };

		public static char Convert(char normal)
		{
			// This is a linear scan over the pairs, and the first match wins.
			for (int i = 0; i < greekCharsSortedTable.Length; i += 2)
			{
				if (normal == greekCharsSortedTable[i])
					return greekCharsSortedTable[i + 1];
			}
			return normal;
		}

		/// <summary>
		/// Builds the whole key string, which can then be ordered with a plain ordinal comparison.
		/// </summary>
		public static string Convert(string normal)
		{
			StringBuilder sb = new StringBuilder();
			foreach(char c in normal)
			{
				sb.Append(Convert(c));	
			}
			return sb.ToString();
		}

		public static int Compare(char a, char b)
		{
			char convertedA = Convert(a);
			char convertedB = Convert(b);

			// Only the sign matters: it is negative, zero or positive as the first key is below,
			// equal to or above the second.
			return convertedA - convertedB;
		}

		/// <summary>
		/// The first position where the keys differ decides the result. If the strings share a
		/// prefix, the longer one sorts last: for "ab" against "abc", at i=2 only b has characters
		/// left, so the result is -1. Equal keys give 0.
		/// </summary>
		public static int Compare(string a, string b)
		{
			int i = 0;
			while(true)
			{
				if (i < a.Length && i < b.Length)
				{
					int ret = Compare(a[i], b[i]);
					if (ret != 0)
						return ret;
				}
				else
				{
					if (i < a.Length && i >= b.Length)
					{
						return 1;
					}
					if (i <= a.Length && i < b.Length)
					{
						return -1;
					}
					return 0;
				}
				i++;
			}
		}
	}
}
