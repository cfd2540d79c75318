/*
 * Asks the game server for the logged-in account's coin and cash using the session packet, then
 * stores both integers on the account data.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 코인과 캐시를 불러온다.
/// </summary>
public class Http_LoadCoinCash : HttpPost
{
	protected override WWW GetWWW()
	{
		return Post("load_coincash", SessionPacket());
	}

	protected override void ReceiveData(Dictionary<string, object> _data)
	{
		dmAccountDataManager.instance.coin = HttpMgr.GetConvertInt(_data, "coin");
		dmAccountDataManager.instance.cash = HttpMgr.GetConvertInt(_data, "cash");
	}
}
