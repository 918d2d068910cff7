using UnityEngine;

/// <summary>
/// Stand-in for the scene's on-screen joystick control: the host sets its axis, each -1..1.
/// </summary>
public class Joystick : MonoBehaviour
{
	public Vector2 JoystickAxis;
}
