// Stand-in for the Facebook SDK example scene's base classes (Facebook.Unity.Example): nothing is
// drawn, so no button is ever pressed; results are logged.
using UnityEngine;

namespace Facebook.Unity.Example
{
	public class ConsoleBase : MonoBehaviour
	{
		protected bool Button(string label)
		{
			return false;
		}
	}

	public class MenuBase : ConsoleBase
	{
		protected virtual void GetGui() { }

		protected void HandleResult(IResult result)
		{
			Debug.Log("[FB example] " + result);
		}
	}
}
