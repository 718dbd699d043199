using UnityEngine;

// The touches the game acts on; the menus switch touch off while they load.
public static class InputManager
{
	public static bool isTouchEnabled = true;

	public static int touchCount()
	{
		return isTouchEnabled ? Input.touchCount : 0;
	}

	public static Touch getTouch(int index)
	{
		return Input.GetTouch(index);
	}
}
