using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 상점 상태(dmAccountDataManager.shopState, dmShopScript 가 쓴 JSON)를 게임 서버에 저장한다.
/// </summary>
public class Http_SaveShopState : HttpBase
{
	protected override WWW GetWWW()
	{
		JSONObject js = dmAccountDataManager.instance.SessionPacket();
		js.AddField("data", dmAccountDataManager.instance.shopState);
		m_httpWWW = new HttpWWW_form(dmAccountDataManager.ServerUrl("save_shop"));
		m_httpWWW.SetJson(js);
		return base.GetWWW();
	}

	protected override void ReceiveData(Dictionary<string, object> _data) { }
}
