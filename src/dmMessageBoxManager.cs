/*
 * Shows text messages one at a time in a single message box. AddMessage enqueues the text and, if
 * the box is hidden, dequeues it at once, shows it and activates the box. OkButtonPressed shows
 * the next queued message. When the queue is empty, it hides the box instead, runs the static
 * callback once and clears it. Awake keeps the first instance and destroys later duplicates.
 */
using System;
using System.Collections;
using TanksMP;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class dmMessageBoxManager : MonoBehaviour
{
	public static dmMessageBoxManager instance;

	/// <summary>
	/// Callbacks from AddMessage are combined with +=, so every callback added since the last clear
	/// runs together. They run when the final queued message is dismissed, not when their own
	/// message is.
	/// </summary>
	public static dmMessageBoxManager.MyDelegate delegateInstance;

	public GameObject blockTouchPanel;

    public GameObject waitProgressBlockTouchPanel;

	public GameObject minimalMessageBox;

	public GameObject loadingWindow;

	public Button button;

	private Queue queue = new Queue();

	private void Awake()
	{
		if (dmMessageBoxManager.instance == null)
		{
			dmMessageBoxManager.instance = this;
		}
		else if (dmMessageBoxManager.instance != this)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
	}

	public void LoadingWindowEnabled(bool b)
	{
		this.loadingWindow.SetActive(b);
	}

	public void OkButtonPressed()
	{
        AudioManager.instance.PlaySoundEffect(SoundEffect.buttonSound1);
        if (this.queue.Count > 0)
		{
			// The message Text is read from the first child of the box's first child; every
			// AddMessage overload writes to the same path.
			this.minimalMessageBox.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = this.queue.Dequeue().ToString();
		}
		else
		{
			this.minimalMessageBox.SetActive(false);
			if (dmMessageBoxManager.delegateInstance != null)
			{
				dmMessageBoxManager.delegateInstance();
				// Clearing after the invoke makes each callback run at most once.
				dmMessageBoxManager.delegateInstance = null;
			}
		}
	}

	public void AddMessage(string title, bool hasButton)
	{
		this.queue.Enqueue(title);
		// If the box is already showing, the new message waits in the queue until OK is pressed.
		if (!this.minimalMessageBox.activeInHierarchy)
		{
			this.minimalMessageBox.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = this.queue.Dequeue().ToString();
			this.minimalMessageBox.SetActive(true);
		}
		// Button visibility applies to the whole box, so the latest call decides it even while an
		// earlier message is on screen.
		if (!hasButton)
		{
			this.button.gameObject.SetActive(false);
		}
		else
		{
			this.button.gameObject.SetActive(true);
		}
	}

	public void AddMessage(string title)
	{
		this.queue.Enqueue(title);
		if (!this.minimalMessageBox.activeInHierarchy)
		{
			this.minimalMessageBox.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = this.queue.Dequeue().ToString();
			this.minimalMessageBox.SetActive(true);
		}
		this.button.gameObject.SetActive(true);
	}
	
	public void AddMessage(string title, dmMessageBoxManager.MyDelegate func)
	{
		dmMessageBoxManager.delegateInstance += func;
		this.queue.Enqueue(title);
		if (!this.minimalMessageBox.activeInHierarchy)
		{
			this.minimalMessageBox.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = this.queue.Dequeue().ToString();
			this.minimalMessageBox.SetActive(true);
		}
		this.button.gameObject.SetActive(true);
	}

	public void SetBlockTouchPanelEnable(bool b)
	{
		this.blockTouchPanel.SetActive(b);
	}

	/// <summary>
	/// Parameterless callback type used for actions that run after messages are dismissed.
	/// </summary>
	public delegate void MyDelegate();
}
