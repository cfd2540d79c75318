using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 상점 상태(잠금, 기간제 만료일 JSON)를 불러와 dmAccountDataManager.shopState 에 두고 상점에 적용한다.
/// </summary>
public class Http_LoadShopState : HttpPost
{
	protected override WWW GetWWW()
	{
		return Post("load_shop", SessionPacket());
	}

	protected override void ReceiveData(Dictionary<string, object> _data)
	{
		string state = HttpMgr.GetConvertString(_data, "data");
		dmAccountDataManager.instance.shopState = state;
		dmShopScript.instance.LoadShopStateFromJson(state);
	}
}
