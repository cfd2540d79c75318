/*
 * Sends the account's current coin and cash, cast to int, with the session id to save_coincash;
 * the server's reply is ignored.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 코인과 캐시를 게임 서버에 저장한다.
/// </summary>
public class Http_SaveCoinCash : HttpPost
{
	protected override WWW GetWWW()
	{
		JSONObject js = SessionPacket();
		js.AddField("coin", (int)dmAccountDataManager.instance.coin);
		js.AddField("cash", (int)dmAccountDataManager.instance.cash);
		return Post("save_coincash", js);
	}

	protected override void ReceiveData(Dictionary<string, object> _data) { }
}
