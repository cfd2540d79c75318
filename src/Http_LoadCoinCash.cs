using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 코인과 캐시를 불러온다.
/// </summary>
public class Http_LoadCoinCash : HttpBase
{
	protected override WWW GetWWW()
	{
		m_httpWWW = new HttpWWW_form(dmAccountDataManager.ServerUrl("load_coincash"));
		m_httpWWW.SetJson(dmAccountDataManager.instance.SessionPacket());
		return base.GetWWW();
	}

	protected override void ReceiveData(Dictionary<string, object> _data)
	{
		dmAccountDataManager.instance.coin = HttpMgr.GetConvertInt(_data, "coin");
		dmAccountDataManager.instance.cash = HttpMgr.GetConvertInt(_data, "cash");
	}
}
