/*
 * Posts the stored id, password and nickname to the server's signup endpoint; the reply's session
 * then lets the account-loading requests run as the new user.
 */
using System.Collections.Generic;
using UnityEngine;
using TanksMP;

/// <summary>
/// id / pw / 닉네임으로 계정을 만든다. 받은 세션으로 새 계정의 데이터를 불러온다.
/// </summary>
public class Http_SignUp : HttpPost
{
	protected override WWW GetWWW()
	{
		JSONObject js = new JSONObject();
		js.AddField("id", (string)dmAccountDataManager.instance.id);
		js.AddField("pw", (string)dmAccountDataManager.instance.pw);
		js.AddField("nickname", (string)dmAccountDataManager.instance.nickname);
		return Post("signup", js);
	}

	protected override void ReceiveData(Dictionary<string, object> _data)
	{
		// Set before LoadAccountData, because Http_LoadCurrSel and Http_LoadShopState put this
		// session into their packets through SessionPacket.
		dmAccountDataManager.instance.session = HttpMgr.GetConvertString(_data, "session");
		UIMain.GetInstance().SetTitleNickName();
		Http_Login.LoadAccountData();
	}
}
