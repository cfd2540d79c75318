using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 코인과 캐시를 게임 서버에 저장한다.
/// </summary>
public class Http_SaveCoinCash : HttpBase
{
	protected override WWW GetWWW()
	{
		JSONObject js = dmAccountDataManager.instance.SessionPacket();
		js.AddField("coin", (int)dmAccountDataManager.instance.coin);
		js.AddField("cash", (int)dmAccountDataManager.instance.cash);
		m_httpWWW = new HttpWWW_form(dmAccountDataManager.ServerUrl("save_coincash"));
		m_httpWWW.SetJson(js);
		return base.GetWWW();
	}

	protected override void ReceiveData(Dictionary<string, object> _data) { }
}
