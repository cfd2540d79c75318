using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 게임 서버가 살아있는지 확인 (방 만들기, 빠른 시작 전에 _ConnectionCheckRoutine 으로).
/// </summary>
public class Http_ConCheck : HttpPost
{
	protected override WWW GetWWW()
	{
		return Post("concheck", SessionPacket());
	}

	protected override void ReceiveData(Dictionary<string, object> _data) { }
}
