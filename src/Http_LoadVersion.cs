using System.Collections.Generic;
using UnityEngine;
using TanksMP;

/// <summary>
/// 게임 서버의 최신 버전을 받아 앱 버전과 비교한다. 같으면 로그인 화면으로, 다르면 업데이트 안내.
/// </summary>
public class Http_LoadVersion : HttpBase
{
	protected override WWW GetWWW()
	{
		JSONObject js = new JSONObject();
		js.AddField("version", Application.version);
		m_httpWWW = new HttpWWW_form(dmAccountDataManager.ServerUrl("version"));
		m_httpWWW.SetJson(js);
		return base.GetWWW();
	}

	protected override void ReceiveData(Dictionary<string, object> _data)
	{
		UIMain ui = UIMain.GetInstance();
		string latest = HttpMgr.GetConvertString(_data, "version");

		if (HttpMgr.GetConvertInt(_data, "result") == 0 && latest == Application.version)
		{
			httpProgress = HttpProgress.Successed;
			ui.hasVersionChecked = true;
			ui.ChangeWindow(Windows.Login);
		}
		else
		{
			httpProgress = HttpProgress.failed;
			ui.hasShowDoUpdate = true;
			ui.updateNeededText.text = "업데이트가 필요합니다. (현재 버전 " + Application.version + ", 최신 버전 " + latest + ")";
			ui.updateNeededText.gameObject.SetActive(true);
			Debug.Log("버전 불일치 : " + Application.version + " / " + latest);
		}
	}
}
