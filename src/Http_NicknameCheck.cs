/*
 * Sends the nickname already stored on the account to nickname_check; result 0 goes on to
 * UIMain.SetNickName with that name, while any other result clears the stored nickname and queues
 * an already-in-use message.
 */
using System.Collections.Generic;
using UnityEngine;
using TanksMP;

/// <summary>
/// 닉네임 중복 확인. 사용 가능하면 그 닉네임으로 가입(UIMain.SetNickName), 이미 있으면 안내.
/// </summary>
public class Http_NicknameCheck : HttpPost
{
	protected override WWW GetWWW()
	{
		JSONObject js = new JSONObject();
		js.AddField("nickname", (string)dmAccountDataManager.instance.nickname);
		return Post("nickname_check", js);
	}

	protected override void ReceiveData(Dictionary<string, object> _data)
	{
		if (HttpMgr.GetConvertInt(_data, "result") == 0)
		{
			UIMain.GetInstance().SetNickName(dmAccountDataManager.instance.nickname);
		}
		else
		{
			dmAccountDataManager.instance.nickname = string.Empty;
			dmMessageBoxManager.instance.AddMessage("이미 사용중인 닉네임입니다.");
		}
	}
}
