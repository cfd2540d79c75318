using System.Collections.Generic;
using UnityEngine;
using TanksMP;

/// <summary>
/// 게임 서버의 최신 버전을 받아 앱 버전과 비교한다. 같으면 로그인 화면으로, 다르면 업데이트 안내.
/// </summary>
public class Http_LoadVersion : HttpPost
{
	protected override WWW GetWWW()
	{
		return Post("version", new JSONObject());
	}

	protected override void ReceiveData(Dictionary<string, object> _data)
	{
		UIMain ui = UIMain.GetInstance();
		string latest = HttpMgr.GetConvertString(_data, "version");

		if (latest == Application.version)
		{
			ui.hasVersionChecked = true;
			ui.ChangeWindow(Windows.Login);
		}
		else
		{
			ui.updateNeededText.text = "업데이트가 필요합니다. (현재 버전 " + Application.version + ", 최신 버전 " + latest + ")";
		}
	}
}
