/*
 * Runs a kill feed. AddKillText appends a line with a five-second lifetime. A coroutine started on
 * enable, and cancelled with this GameObject, counts each entry down on every tick and drops
 * expired entries. It then writes the remaining lines into the Text, oldest first, one per line.
 * Awake sets the static instance to the latest component.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class dmKillTextScript : MonoBehaviour
{
	public static dmKillTextScript instance;

	private List<KillText> list;

	public Text killText;

	private void Awake()
	{
		this.list = new List<KillText>();
		dmKillTextScript.instance = this;
	}

	private void OnEnable()
	{
		MovementEffects.Timing.RunCoroutine(this.KillTextControl().CancelWith(base.gameObject));
	}

	public void AddKillText(string str)
	{
		KillText entry = new KillText();
		entry.timeRemained = 5f;
		entry.str = str;
		this.list.Add(entry);
	}

	private IEnumerator<float> KillTextControl()
	{
		string temp = string.Empty;
		while (true)
		{
			if (this.list.Count > 0)
			{
				temp = string.Empty;
			}
			for (int i = 0; i < this.list.Count; i++)
			{
				this.list[i].timeRemained -= Time.deltaTime;
				if (this.list[i].timeRemained <= 0f)
				{
					// Removing entry i and stepping i back keeps the loop from skipping the entry
					// that shifts into slot i.
					this.list.RemoveAt(i);
					i--;
				}
				else
				{
					temp = temp + this.list[i].str + "\n";
				}
			}
			this.killText.text = temp;
			yield return MovementEffects.Timing.WaitForSeconds(0.01f);
		}
	}
}
