// Stand-in for the Slate cinematic sequencer (Slate.Cutscene): playing only logs, nothing is shown.
using UnityEngine;

namespace Slate
{
	public class Cutscene : MonoBehaviour
	{
		public void Play()
		{
			Debug.Log("[Slate] playing " + name);
		}
	}
}
