using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 상점 상태(dmAccountDataManager.shopState, dmShopScript 가 쓴 JSON)를 게임 서버에 저장한다.
/// </summary>
public class Http_SaveShopState : HttpPost
{
	protected override WWW GetWWW()
	{
		JSONObject js = SessionPacket();
		js.AddField("data", dmAccountDataManager.instance.shopState);
		return Post("save_shop", js);
	}

	protected override void ReceiveData(Dictionary<string, object> _data) { }
}
