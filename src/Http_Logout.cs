using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 게임 서버의 로그인 세션을 끝낸다.
/// </summary>
public class Http_Logout : HttpPost
{
	protected override WWW GetWWW()
	{
		return Post("logout", SessionPacket());
	}

	protected override void ReceiveData(Dictionary<string, object> _data) { }
}
