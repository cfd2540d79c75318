using UnityEngine;

/// <summary>
/// Http_* 공용: 게임 서버의 endpoint 로 JSON 패킷을 보낸다.
/// </summary>
public abstract class HttpPost : HttpBase
{
	protected WWW Post(string endpoint, JSONObject js)
	{
		m_httpWWW = new HttpWWW_form(HttpMgr.instance.ip + "/" + endpoint);
		m_httpWWW.SetJson(js);
		return base.GetWWW();
	}

	// 로그인한 계정의 id 와 세션
	protected static JSONObject SessionPacket()
	{
		JSONObject js = new JSONObject();
		js.AddField("id", (string)dmAccountDataManager.instance.id);
		js.AddField("session", dmAccountDataManager.instance.session);
		return js;
	}
}
