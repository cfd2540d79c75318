using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 게임 서버의 로그인 세션을 끝낸다.
/// </summary>
public class Http_Logout : HttpBase
{
	protected override WWW GetWWW()
	{
		m_httpWWW = new HttpWWW_form(dmAccountDataManager.ServerUrl("logout"));
		m_httpWWW.SetJson(dmAccountDataManager.instance.SessionPacket());
		return base.GetWWW();
	}

	protected override void ReceiveData(Dictionary<string, object> _data) { }
}
