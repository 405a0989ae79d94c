using UnityEngine;

public class Game : MonoBehaviour
{
	public enum GameControlTypes { MOUSE, TOUCH };

	// Read by Arena to pick the gesture input.
	public static GameControlTypes gameControl = GameControlTypes.MOUSE;

	public bool adShowed;

	void Awake()
	{
		// Touch devices swipe with the finger, the rest with the mouse.
		gameControl = Input.touchSupported ? GameControlTypes.TOUCH : GameControlTypes.MOUSE;
	}
}
