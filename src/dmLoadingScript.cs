/*
 * Keeps one loading-window object that callers show or hide through SetEnable. Awake keeps the
 * first instance and destroys the GameObject of any later duplicate.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class dmLoadingScript : MonoBehaviour
{
    public static dmLoadingScript instance;

    public GameObject loadingWindow;

	private void Awake()
	{
		if (dmLoadingScript.instance == null)
		{
			dmLoadingScript.instance = this;
		}
		else if (dmLoadingScript.instance != this)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
	}

	public void SetEnable(bool b)
	{
        this.loadingWindow.SetActive(b);
    }
}
