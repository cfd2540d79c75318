/*
 * Base for one server request component: Perform starts the Send coroutine, which sends the WWW
 * built by the subclass's HttpWWW, parses the JSON reply and hands it to the subclass's
 * ReceiveData. Progress moves from idle to inProgress to Successed or failed, and callers such as
 * _ConnectionCheckRoutine poll GetProgress; IdleProgress sets it back to idle.
 * _ConnectionCheckRoutine wraps one request in a blocked-touch wait.
 */
using ANMiniJSON;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using MovementEffects;

public abstract class HttpBase : MonoBehaviour
{
	protected HttpProgress httpProgress;
	protected HttpWWW m_httpWWW;

#region CALL_BACK_FUNC

	public delegate void ConCheckDelegate();
	public static ConCheckDelegate connectionSuccessEvent;

	protected abstract void ReceiveData( Dictionary<string, object> _data );

#endregion

#region interface

	public HttpProgress GetProgress()
	{
		return httpProgress;
	}

	public void IdleProgress()
	{
		httpProgress = HttpProgress.idle;
	}

	protected virtual WWW GetWWW()
	{
		return m_httpWWW.GetWWW();
	}

	public void Perform()
	{
		StartCoroutine( Send() );
	}

	/// <summary>
	/// Runs under MovementEffects Timing, polling every 0.01 s until the request leaves inProgress;
	/// on a non-success result it tests HttpMgr.instance.conCheck rather than this instance before
	/// exiting the game.
	/// </summary>
	public IEnumerator< float > _ConnectionCheckRoutine( ConCheckDelegate func)
	{
		Debug.Log("_ConnectionCheckRoutine");

		dmMessageBoxManager.instance.SetBlockTouchPanelEnable(true);

		Perform();

		while( GetProgress() == HttpProgress.inProgress)
			yield return Timing.WaitForSeconds(0.01f);

		if (GetProgress() == HttpProgress.Successed)
		{
			func();
			func = null;
		}
		else if(HttpMgr.instance.conCheck.GetProgress() == HttpProgress.failed)
		{
			TanksMP.NetworkManagerCustom.GetInstance()._ExitGame ();
		}

		dmMessageBoxManager.instance.SetBlockTouchPanelEnable(false);
	}

#endregion

	public IEnumerator Send()
	{
		httpProgress = HttpProgress.inProgress;
		WWW www = GetWWW();
		if( www != null )
		{
			yield return www;

			if (www.error == null)
			{
				string responseText = www.text;
				System.Object jsonObj = Json.Deserialize(responseText);
				Dictionary<string, object> tempData = jsonObj as Dictionary<string, object>;

				if (tempData == null) 
				{
					Debug.LogWarning (GetType () + "No Data.");
					httpProgress = HttpProgress.failed;
					yield break;
				}

				// GetType().ToString() gives the full type name, which equals the class name only
				// for types outside any namespace; these two types get the raw reply with no
				// result-code check and no progress change here.
				if (GetType ().ToString () == "Http_LoadVersion")
				{
					ReceiveData (tempData);
					yield break;
				}
				else if (GetType ().ToString () == "Http_InappValidate")
				{
					ReceiveData (tempData);
					yield break;
				}
		
				int nResult = HttpMgr.GetConvertInt (tempData , "result");
				// A result of 0 marks success; progress is already Successed when ReceiveData
				// runs.
				if (nResult == 0)
				{
					Debug.Log (GetType ().ToString () + " - 성공");
					httpProgress = HttpProgress.Successed;
					ReceiveData (tempData);
				}
				else if (nResult == 5)
				{
					Debug.Log (GetType () + " - 로그인 세션이 다르다.");
					TanksMP.NetworkManagerCustom.GetInstance().ExitGameByDoubleLogin();
				}
				else if(GetType().ToString() == "Http_Login" || GetType().ToString() == "Http_NicknameCheck")
				{
					ReceiveData(tempData);
				}
				else
				{
					Debug.Log (GetType () + " - 실패 또는 기타, result code : " + nResult);
					httpProgress = HttpProgress.failed;
				}
			}
			else 
			{
				Debug.LogError (GetType ().ToString () + "WWW Error: " + www.error);
				httpProgress = HttpProgress.failed;
			}
		}
		else
		{
			Debug.LogError (GetType ().ToString () + "WWW is null");
		}
	}
}
