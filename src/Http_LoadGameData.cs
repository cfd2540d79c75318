/*
 * Posts the session packet to load_gamedata, copies experience and the kill, death, assist and
 * match totals onto the account, then derives the level from experience and writes it to the main
 * UI's label as "Lv. n".
 */
using System.Collections.Generic;
using UnityEngine;
using TanksMP;

/// <summary>
/// 경험치와 전적(킬/데스/어시스트/판수)을 불러온다.
/// </summary>
public class Http_LoadGameData : HttpPost
{
	protected override WWW GetWWW()
	{
		return Post("load_gamedata", SessionPacket());
	}

	protected override void ReceiveData(Dictionary<string, object> _data)
	{
		dmAccountDataManager acc = dmAccountDataManager.instance;
		acc.exp = HttpMgr.GetConvertInt(_data, "exp");
		acc.totalkill = HttpMgr.GetConvertInt(_data, "totalkill");
		acc.totaldeath = HttpMgr.GetConvertInt(_data, "totaldeath");
		acc.totalassi = HttpMgr.GetConvertInt(_data, "totalassi");
		acc.totalrecord = HttpMgr.GetConvertInt(_data, "totalrecord");
		acc.SetLevelWithExp();
		UIMain.GetInstance().LevelText.text = "Lv. " + acc.GetOnlyLevelWithExp().ToString();
	}
}
