using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 현재 선택을 게임 서버에 저장한다.
/// </summary>
public class Http_SaveCurrSel : HttpBase
{
	protected override WWW GetWWW()
	{
		JSONObject js = dmAccountDataManager.instance.SessionPacket();
		js.AddField("data", dmAccountDataManager.instance.SaveCurrSelectedToJson());
		m_httpWWW = new HttpWWW_form(dmAccountDataManager.ServerUrl("save_cursel"));
		m_httpWWW.SetJson(js);
		return base.GetWWW();
	}

	protected override void ReceiveData(Dictionary<string, object> _data) { }
}
