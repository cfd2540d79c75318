/*
 * Wraps a dmJoystick so callers can switch its input on or off, hide it and set its type.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class MoveJoystickController{

	public dmJoystick btn;

	public CanvasGroup canvasGroup;

	public bool isOn;

	public void SetEnabled(bool b)
	{
		isOn = b;
		btn.enabled = b;
	}
	public void SetVisible(bool b)
	{
		btn.transform.parent.gameObject.SetActive(b);
	}

	public void SetType(bool isDynamic)
	{
		btn.SetType(isDynamic);
	}
}
