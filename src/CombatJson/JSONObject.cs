/*
 * Builds a tree of JSONObject nodes from the plain dictionaries, lists and values that
 * LibShare.Json.Deserialize returns, and turns it back through _ToValue and
 * LibShare.Json.Serialize. In an object node, mKeys[i] names list[i], and every add or replace
 * keeps the two lists in step by index.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace CombatJson
{
	/// <summary>
	/// A JSON value as a tree, for the socket and purchase payloads. s holds a string, or the text of a
	/// number, so numbers read through s or n alike; an object keeps its fields in order in keys/list.
	/// Text that is not JSON gives a null value, whose GetField finds nothing.
	/// </summary>
	public class JSONObject
	{
		enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

		/// <summary>
		/// The default is OBJECT, so a new empty JSONObject is an empty object that AddField can
		/// fill.
		/// </summary>
		Type mType = Type.OBJECT;
		List<string> mKeys = new List<string>();

		public List<JSONObject> list = new List<JSONObject>();
		public string s;
		public double n;
		public bool b;

		public float f { get { return (float)n; } }
		public int Count { get { return list.Count; } }

		public JSONObject()
		{
		}

		public JSONObject(string pJson)
		{
			_Set(LibShare.Json.Deserialize(pJson));
		}

		public static JSONObject CreateStringObject(string pValue)
		{
			JSONObject lObject = new JSONObject();
			lObject._Set(pValue);
			return lObject;
		}

		public static implicit operator bool(JSONObject pObject)
		{
			// The cast to object makes this a reference test, so `if (obj["key"])` tests whether
			// the field exists.
			return (object)pObject != null;
		}

		public JSONObject this[string pKey]
		{
			get { return GetField(pKey); }
		}

		public JSONObject GetField(string pKey)
		{
			// Only object nodes have fields. With a repeated key, IndexOf returns the first one.
			int lIndex = mType == Type.OBJECT ? mKeys.IndexOf(pKey) : -1;
			return lIndex < 0 ? null : list[lIndex];
		}

		public bool HasField(string pKey)
		{
			return GetField(pKey) != null;
		}

		public void AddField(string pKey, bool pValue)
		{
			_Add(pKey, _New(pValue));
		}

		public void AddField(string pKey, int pValue)
		{
			// Widening to long sends the value through the number branch of _Set, so 5 gives n 5
			// and s "5".
			_Add(pKey, _New((long)pValue));
		}

		public void AddField(string pKey, string pValue)
		{
			_Add(pKey, CreateStringObject(pValue));
		}

		void _Add(string pKey, JSONObject pValue)
		{
			mKeys.Add(pKey);
			list.Add(pValue);
		}

		public void SetField(string pKey, int pValue)
		{
			SetField(pKey, _New((long)pValue));
		}

		public void SetField(string pKey, JSONObject pValue)
		{
			// Replaces the first field with this key. AddField always appends, even when the key
			// is already there.
			int lIndex = mKeys.IndexOf(pKey);
			if (lIndex < 0)
				_Add(pKey, pValue);
			else
				list[lIndex] = pValue;
		}

		public override string ToString()
		{
			return LibShare.Json.Serialize(_ToValue());
		}

		static JSONObject _New(object pValue)
		{
			JSONObject lObject = new JSONObject();
			lObject._Set(pValue);
			return lObject;
		}

		void _Set(object pValue)
		{
			if (pValue is IDictionary<string, object>)
			{
				// The type stays OBJECT, and the fields are appended to any this node already
				// holds.
				foreach (KeyValuePair<string, object> lPair in (IDictionary<string, object>)pValue)
					_Add(lPair.Key, _New(lPair.Value));
				return;
			}
			if (pValue is IList)
			{
				mType = Type.ARRAY;
				foreach (object lItem in (IList)pValue)
					list.Add(_New(lItem));
				return;
			}
			if (pValue is string)
			{
				mType = Type.STRING;
				s = (string)pValue;
			}
			else if (pValue is bool)
			{
				mType = Type.BOOL;
				b = (bool)pValue;
			}
			else if (pValue is long || pValue is double)
			{
				mType = Type.NUMBER;
				n = System.Convert.ToDouble(pValue);
				// Long values keep their integer text. Doubles use round-trip format, so 2.5 gives
				// "2.5".
				s = pValue is long ? ((long)pValue).ToString(CultureInfo.InvariantCulture) : n.ToString("R", CultureInfo.InvariantCulture);
			}
			else
				mType = Type.NULL;
			// Only object and array nodes keep a list.
			list = null;
		}

		object _ToValue()
		{
			switch (mType)
			{
				case Type.OBJECT:
					Dictionary<string, object> lDict = new Dictionary<string, object>();
					for (int i = 0; i < mKeys.Count; ++i)
						lDict[mKeys[i]] = list[i] == null ? null : list[i]._ToValue();
					return lDict;
				case Type.ARRAY:
					return list.ConvertAll(lItem => lItem == null ? null : lItem._ToValue());
				case Type.STRING:
					return s;
				case Type.BOOL:
					return b;
				case Type.NUMBER:
					// Whole numbers below 1e15 go out as long, so 3.0 is written as 3, while 1.5
					// stays a double.
					return n == System.Math.Floor(n) && System.Math.Abs(n) < 1e15 ? (object)(long)n : n;
			}
			return null;
		}
	}
}
