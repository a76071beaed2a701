/*
 * Tests two JSON parsers, LibShare.Json and CombatJson.JSONObject, against one text shaped like a
 * server reply. The checks cover escaped strings, booleans, numbers, nested lists and an empty
 * array. Each parser must serialise that text back to the same string, except that é comes out as
 * the character itself. Cut-off or malformed input must give null.
 */
using System.Collections.Generic;
using Xunit;

public class JsonTests
{
	const string cServerText = "{\"errcode\":0,\"id\":\"a\\\"b\\\\c\\nd\\u00e9\",\"past_day\":false,\"delay\":1.5,\"character\":{\"list\":[{\"char_number\":1001,\"jump_factor\":-3}]},\"empty\":[]}";

	[Fact]
	public void LibShareJsonRoundTripsWhatTheServerSends()
	{
		Dictionary<string, object> lDict = (Dictionary<string, object>)LibShare.Json.Deserialize(cServerText);
		Assert.Equal(0, int.Parse(lDict["errcode"].ToString()));
		Assert.Equal("a\"b\\c\nd\u00e9", (string)lDict["id"]);
		Assert.False(bool.Parse(lDict["past_day"].ToString()));
		Assert.Equal(1.5, (double)lDict["delay"]);
		List<object> lList = (List<object>)((Dictionary<string, object>)lDict["character"])["list"];
		// Whole numbers come back boxed as long, so only 1001L, not an int, compares equal here.
		Assert.Equal(1001L, ((Dictionary<string, object>)lList[0])["char_number"]);
		Assert.Empty((List<object>)lDict["empty"]);
		Assert.Equal(cServerText.Replace("\\u00e9", "\u00e9"), LibShare.Json.Serialize(lDict));
		Assert.Equal("[\"1\",2,true]", LibShare.Json.Serialize(new List<object> { "1", 2, true }));

		Assert.Null(LibShare.Json.Deserialize("{\"errcode\":0"));
		Assert.Null(LibShare.Json.Deserialize("{\"a\":tru}"));
		Assert.Null(LibShare.Json.Deserialize("{} x"));
		Assert.Null(LibShare.Json.Deserialize(""));
	}

	[Fact]
	public void CombatJsonRoundTripsWhatTheServerSends()
	{
		CombatJson.JSONObject lObj = new CombatJson.JSONObject(cServerText);
		Assert.Equal("a\"b\\c\nd\u00e9", lObj["id"].s);
		Assert.False(lObj["past_day"].b);
		Assert.Equal(1.5f, lObj["delay"].f);
		CombatJson.JSONObject lChar = lObj["character"]["list"].list[0];
		Assert.Equal(1001, (int)lChar.GetField("char_number").n);
		// Through .s a number reads back as its text, so -3 gives "-3".
		Assert.Equal("-3", lChar["jump_factor"].s);
		Assert.True(lObj.HasField("empty"));
		// A missing field converts to false, so GetField's result can be tested directly as a
		// condition.
		Assert.False(lObj.GetField("missing"));
		Assert.Equal(cServerText.Replace("\\u00e9", "\u00e9"), new CombatJson.JSONObject(lObj.ToString()).ToString());

		CombatJson.JSONObject lBuilt = new CombatJson.JSONObject();
		lBuilt.AddField("pmangid", "g\"1");
		lBuilt.AddField("char_selection", 1001);
		lBuilt.AddField("friendmatch", false);
		// SetField on an existing key replaces the value in place and keeps the field order, which
		// is why 1002 stays second in the expected text.
		lBuilt.SetField("char_selection", 1002);
		lBuilt.SetField("nickname", CombatJson.JSONObject.CreateStringObject("n"));
		Assert.Equal("{\"pmangid\":\"g\\\"1\",\"char_selection\":1002,\"friendmatch\":false,\"nickname\":\"n\"}", lBuilt.ToString());
		Assert.Equal("{}", new CombatJson.JSONObject().ToString());

		// Text cut off after a comma yields an object with no fields, which prints as null.
		CombatJson.JSONObject lBad = new CombatJson.JSONObject("{\"endtype\":0,");
		Assert.Null(lBad.GetField("endtype"));
		Assert.Equal("null", lBad.ToString());
	}
}
