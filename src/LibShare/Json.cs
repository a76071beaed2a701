/*
 * Converts JSON text to and from plain .NET objects with a recursive parser and writer.
 * Deserialize walks the text with one position passed by ref: _ParseValue picks a branch from the
 * next non-space character and calls itself for nested objects and arrays, while the helper
 * parsers move the position past what they read. Malformed input raises FormatException inside,
 * which Deserialize turns into null. Serialize walks the object graph the same way and picks the
 * JSON form from the value's TypeCode or its collection interfaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LibShare
{
	/// <summary>
	/// JSON text to and from Dictionary&lt;string, object&gt;, List&lt;object&gt;, long (integers), double
	/// (other numbers), bool, string and null. Deserialize returns null for text that is not JSON.
	/// </summary>
	public static class Json
	{
		public static object Deserialize(string pJson)
		{
			if (pJson == null)
				return null;
			try
			{
				int lPos = 0;
				object lValue = _ParseValue(pJson, ref lPos);
				_SkipSpace(pJson, ref lPos);
				// Text left after the first value, as in "1 2", makes the whole result null; a
				// JSON null literal also yields null, so null alone does not tell bad text from a
				// null value.
				return lPos == pJson.Length ? lValue : null;
			}
			catch (FormatException)
			{
				return null;
			}
		}

		public static string Serialize(object pObj)
		{
			StringBuilder lBuilder = new StringBuilder();
			_Write(lBuilder, pObj);
			return lBuilder.ToString();
		}

		static void _SkipSpace(string pText, ref int pPos)
		{
			while (pPos < pText.Length && char.IsWhiteSpace(pText[pPos]))
				++pPos;
		}

		static char _Next(string pText, ref int pPos)
		{
			_SkipSpace(pText, ref pPos);
			if (pPos >= pText.Length)
				throw new FormatException("unexpected end of JSON");
			return pText[pPos];
		}

		static void _Expect(string pText, ref int pPos, char pChar)
		{
			// Whitespace before pChar is skipped first, then the position steps past it.
			if (_Next(pText, ref pPos) != pChar)
				throw new FormatException("'" + pChar + "' expected at " + pPos);
			++pPos;
		}

		static object _ParseValue(string pText, ref int pPos)
		{
			char lChar = _Next(pText, ref pPos);
			if (lChar == '{')
			{
				Dictionary<string, object> lDict = new Dictionary<string, object>();
				++pPos;
				if (_Next(pText, ref pPos) == '}')
				{
					++pPos;
					return lDict;
				}
				while (true)
				{
					// A trailing comma such as {"a":1,} fails here, since a key must follow every
					// comma.
					if (_Next(pText, ref pPos) != '"')
						throw new FormatException("key expected at " + pPos);
					string lKey = _ParseString(pText, ref pPos);
					_Expect(pText, ref pPos, ':');
					lDict[lKey] = _ParseValue(pText, ref pPos);
					if (_Next(pText, ref pPos) == ',')
					{
						++pPos;
						continue;
					}
					_Expect(pText, ref pPos, '}');
					return lDict;
				}
			}
			if (lChar == '[')
			{
				List<object> lList = new List<object>();
				++pPos;
				if (_Next(pText, ref pPos) == ']')
				{
					++pPos;
					return lList;
				}
				while (true)
				{
					lList.Add(_ParseValue(pText, ref pPos));
					if (_Next(pText, ref pPos) == ',')
					{
						++pPos;
						continue;
					}
					_Expect(pText, ref pPos, ']');
					return lList;
				}
			}
			if (lChar == '"')
				return _ParseString(pText, ref pPos);
			// Words match as an exact ordinal prefix; text right after them, as in "truex", is
			// left for the caller to reject.
			if (_Word(pText, ref pPos, "true"))
				return true;
			if (_Word(pText, ref pPos, "false"))
				return false;
			if (_Word(pText, ref pPos, "null"))
				return null;
			return _ParseNumber(pText, ref pPos);
		}

		static bool _Word(string pText, ref int pPos, string pWord)
		{
			if (string.CompareOrdinal(pText, pPos, pWord, 0, pWord.Length) != 0)
				return false;
			pPos += pWord.Length;
			return true;
		}

		static string _ParseString(string pText, ref int pPos)
		{
			StringBuilder lBuilder = new StringBuilder();
			++pPos;
			while (true)
			{
				if (pPos >= pText.Length)
					throw new FormatException("unterminated string");
				char lChar = pText[pPos++];
				if (lChar == '"')
					return lBuilder.ToString();
				if (lChar != '\\')
				{
					lBuilder.Append(lChar);
					continue;
				}
				if (pPos >= pText.Length)
					throw new FormatException("unterminated string");
				lChar = pText[pPos++];
				switch (lChar)
				{
					case '"': case '\\': case '/': lBuilder.Append(lChar); break;
					case 'b': lBuilder.Append('\b'); break;
					case 'f': lBuilder.Append('\f'); break;
					case 'n': lBuilder.Append('\n'); break;
					case 'r': lBuilder.Append('\r'); break;
					case 't': lBuilder.Append('\t'); break;
					case 'u':
						int lCode;
						// Exactly four hex digits are read; a surrogate pair arrives as two
						// escapes and is appended as two chars, which together form the UTF-16
						// pair.
						if (pPos + 4 > pText.Length || !int.TryParse(pText.Substring(pPos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out lCode))
							throw new FormatException("bad \\u escape at " + pPos);
						lBuilder.Append((char)lCode);
						pPos += 4;
						break;
					default:
						throw new FormatException("bad escape at " + pPos);
				}
			}
		}

		static object _ParseNumber(string pText, ref int pPos)
		{
			int lStart = pPos;
			// Only characters that can occur in a number are consumed; their order is checked by
			// the parses below, so "1-2" or "-" fails.
			while (pPos < pText.Length && "+-.0123456789eE".IndexOf(pText[pPos]) >= 0)
				++pPos;
			string lNumber = pText.Substring(lStart, pPos - lStart);
			long lLong;
			// Text without '.', 'e' or 'E' becomes a long, e.g. "42" gives 42L; "1e2" gives 100.0,
			// and "99999999999999999999", too large for long, falls through to a double.
			if (lNumber.IndexOfAny(new char[] { '.', 'e', 'E' }) < 0 && long.TryParse(lNumber, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out lLong))
				return lLong;
			double lDouble;
			if (lNumber.Length > 0 && double.TryParse(lNumber, NumberStyles.Float, CultureInfo.InvariantCulture, out lDouble))
				return lDouble;
			// Nothing consumed, as for the value after the comma in "[1,]", leaves an empty string
			// and lands here.
			throw new FormatException("bad value at " + lStart);
		}

		static void _Write(StringBuilder pBuilder, object pObj)
		{
			// For null GetTypeCode gives Empty, but the null test runs first; enums report their
			// underlying integer code, so they are written as numbers. Floats are widened to
			// double and written in "R" form, so 0.1f appears as 0.10000000149011612. Strings are
			// tested before IEnumerable, since they enumerate chars, and IDictionary before
			// IEnumerable, since dictionaries also enumerate.
			TypeCode lCode = Convert.GetTypeCode(pObj);
			if (pObj == null)
				pBuilder.Append("null");
			else if (lCode == TypeCode.String || lCode == TypeCode.Char)
				_WriteString(pBuilder, pObj.ToString());
			else if (lCode == TypeCode.Boolean)
				pBuilder.Append((bool)pObj ? "true" : "false");
			else if (lCode == TypeCode.Single || lCode == TypeCode.Double || lCode == TypeCode.Decimal)
				pBuilder.Append(Convert.ToDouble(pObj).ToString("R", CultureInfo.InvariantCulture));
			else if (lCode >= TypeCode.SByte && lCode <= TypeCode.UInt64)
				pBuilder.Append(Convert.ToString(pObj, CultureInfo.InvariantCulture));
			else if (pObj is IDictionary)
			{
				pBuilder.Append('{');
				bool lFirst = true;
				foreach (DictionaryEntry lEntry in (IDictionary)pObj)
				{
					if (!lFirst)
						pBuilder.Append(',');
					lFirst = false;
					// Keys are written through ToString, so an int key 5 becomes "5".
					_WriteString(pBuilder, lEntry.Key.ToString());
					pBuilder.Append(':');
					_Write(pBuilder, lEntry.Value);
				}
				pBuilder.Append('}');
			}
			else if (pObj is IEnumerable)
			{
				pBuilder.Append('[');
				bool lFirst = true;
				foreach (object lItem in (IEnumerable)pObj)
				{
					if (!lFirst)
						pBuilder.Append(',');
					lFirst = false;
					_Write(pBuilder, lItem);
				}
				pBuilder.Append(']');
			}
			else
				_WriteString(pBuilder, pObj.ToString());
		}

		static void _WriteString(StringBuilder pBuilder, string pValue)
		{
			pBuilder.Append('"');
			foreach (char lChar in pValue)
			{
				switch (lChar)
				{
					case '"': pBuilder.Append("\\\""); break;
					case '\\': pBuilder.Append("\\\\"); break;
					case '\b': pBuilder.Append("\\b"); break;
					case '\f': pBuilder.Append("\\f"); break;
					case '\n': pBuilder.Append("\\n"); break;
					case '\r': pBuilder.Append("\\r"); break;
					case '\t': pBuilder.Append("\\t"); break;
					default:
						if (lChar < ' ')
							pBuilder.Append("\\u").Append(((int)lChar).ToString("x4"));
						else
							pBuilder.Append(lChar);
						break;
				}
			}
			pBuilder.Append('"');
		}
	}
}
