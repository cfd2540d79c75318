using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 경험치, 코인과 전적을 게임 서버에 저장한다 (게임 종료 시, 콘솔 SetExp).
/// </summary>
public class Http_SaveGameData : HttpPost
{
	protected override WWW GetWWW()
	{
		dmAccountDataManager acc = dmAccountDataManager.instance;
		JSONObject js = SessionPacket();
		js.AddField("exp", (int)acc.exp);
		js.AddField("coin", (int)acc.coin);
		js.AddField("totalkill", (int)acc.totalkill);
		js.AddField("totaldeath", (int)acc.totaldeath);
		js.AddField("totalassi", (int)acc.totalassi);
		js.AddField("totalrecord", (int)acc.totalrecord);
		return Post("save_gamedata", js);
	}

	protected override void ReceiveData(Dictionary<string, object> _data) { }
}
