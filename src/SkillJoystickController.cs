/*
 * Wraps a skill dmJoystick: toggles its input, hides it and shows a cooldown number.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SkillJoystickController{

	public dmJoystick btn;
	public Text cooltimeText;
	public CanvasGroup canvasGroup;
	public Image infoImage;


	public bool isOn;

	public void SetEnabled(bool b)
	{
		isOn = b;
		btn.enabled = b;
		// Disabling drops the info image's alpha to 0.5 and keeps its RGB; enabling restores full
		// alpha.
		infoImage.color = new Color(infoImage.color.r,infoImage.color.g,infoImage.color.b,!b?0.5f:1f);
	}
	public void SetVisible(bool b)
	{
		btn.transform.parent.gameObject.SetActive(b);
	}
	public void SetCooltimeText(int i)
	{
		cooltimeText.text = i.ToString();
	}
}
