/*
 * Posts the current selections, serialized to JSON by the account data manager, with the session
 * packet to save_cursel, ignoring the reply.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 현재 선택을 게임 서버에 저장한다.
/// </summary>
public class Http_SaveCurrSel : HttpPost
{
	protected override WWW GetWWW()
	{
		JSONObject js = SessionPacket();
		js.AddField("data", dmAccountDataManager.instance.SaveCurrSelectedToJson());
		return Post("save_cursel", js);
	}

	protected override void ReceiveData(Dictionary<string, object> _data) { }
}
