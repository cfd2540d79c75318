using System.Collections.Generic;
using UnityEngine;
using TanksMP;

/// <summary>
/// 현재 선택(캐릭터, 라이플, 권총, 저격총, SM, 기관총)을 불러온다.
/// </summary>
public class Http_LoadCurrSel : HttpPost
{
	protected override WWW GetWWW()
	{
		return Post("load_cursel", SessionPacket());
	}

	protected override void ReceiveData(Dictionary<string, object> _data)
	{
		dmAccountDataManager.instance.LoadCurrSelectedFromJson(HttpMgr.GetConvertString(_data, "data"));
		UIMain.GetInstance().characterManager.UpdateCharacter(-1, -1, false);
	}
}
