using System.Collections.Generic;
using UnityEngine;
using TanksMP;

/// <summary>
/// id / pw 로 게임 서버에 로그인. 성공하면 닉네임과 세션을 받고 계정 데이터를 불러온다.
/// 계정이 없으면(result 1) 닉네임 설정 창을 띄워 가입시킨다.
/// </summary>
public class Http_Login : HttpPost
{
	protected override WWW GetWWW()
	{
		JSONObject js = new JSONObject();
		js.AddField("id", (string)dmAccountDataManager.instance.id);
		js.AddField("pw", (string)dmAccountDataManager.instance.pw);
		return Post("login", js);
	}

	protected override void ReceiveData(Dictionary<string, object> _data)
	{
		int result = HttpMgr.GetConvertInt(_data, "result");
		UIMain ui = UIMain.GetInstance();

		if (result == 0)
		{
			dmAccountDataManager.instance.nickname = HttpMgr.GetConvertString(_data, "nickname");
			dmAccountDataManager.instance.session = HttpMgr.GetConvertString(_data, "session");

			ui.ChangeWindow(Windows.Main);
			ui.SetTitleNickName();

			LoadAccountData();
		}
		else if (result == 1)
		{
			// 가입되지 않은 계정 : 닉네임을 정해서 가입
			ui.ShowNicknameSetting();
		}
		else
		{
			httpProgress = HttpProgress.failed;
			dmMessageBoxManager.instance.AddMessage("로그인에 실패했습니다.");
		}
	}

	/// <summary> 로그인(가입) 직후 계정 데이터를 모두 불러온다. </summary>
	public static void LoadAccountData()
	{
		HttpMgr.instance.loadGameData.Perform();
		HttpMgr.instance.loadCurrSel.Perform();
		HttpMgr.instance.loadCoinCash.Perform();
		HttpMgr.instance.loadShopState.Perform();
	}
}
