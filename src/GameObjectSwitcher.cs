using UnityEngine;

public class GameObjectSwitcher : ObjectSwitcher
{
	public GameObject gameObj;
	
	/// <summary>
	/// Shows or hides the whole object on each switch.
	/// </summary>
	protected override void switchObject (bool flag)
	{
		gameObj.SetActive(flag);
	}
}
