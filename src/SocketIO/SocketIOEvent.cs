// Stand-in for the "SocketIO for Unity" asset's event as the game customised it: its data is the
// game's CombatJson.JSONObject, so it lives in the game assembly.
using CombatJson;

namespace SocketIO
{
	public class SocketIOEvent
	{
		public string name;
		public JSONObject data;

		public SocketIOEvent(string pName, JSONObject pData)
		{
			name = pName;
			data = pData;
		}
	}
}
